using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only holds the nested Tree and Node types and the static state they share.
/// </summary>
public class ChatFilter_Tree : MonoBehaviour {
	/// <summary>
	/// Tree is our way to store nodes.
	/// To avoid circular references, I don't directly add the root node.
	/// Instead I will have a quickly thrown together function to initialize the initNode after the tree is created.
	/// The tree will need to track all nodes for special formatting with special words like "s h i t", "s-h-i-t", and "fuck you. I'm offesnive!", where the nonaplhabetical or specified characters will be ignored.
	/// 
	/// For instance "jack,ass" will be filtered, but also "j-a-c-K" and "j a C k", though not yet "J a C K".
	/// So I'll have the full tree to take advantage of possible checkpoints.
	/// 
	/// I'll store the checkpoints in a simple way. First I need to know I have a checkpoint where I can go back to if a full word message is not filtered.
	/// So I store the last ending char, and if the following char isn't a letter or is a special character, then the word mask has apriori been determined.
	/// </summary>

	private static Tree activeTree;
	private static int staticCheckpoint;
	private static bool staticOnlyFindWholeWords;


	/// <summary>
	/// activeTree is set only during construction and AddFilter. That way every Node built in those
	/// calls registers itself in allNodes. Nodes linked later by AddNodeSpecifiedValues are not
	/// registered.
	/// </summary>
	public class Tree {
		public Node initNode;
		public Node activeNode;
		public List< Node > allNodes;

		public Tree() {
			// Initialize all the various variables.
			allNodes = new List<Node> ();
			// Set before creating initNode so the root is also in allNodes.
			activeTree = this;
			initNode = new Node ();
			activeNode = initNode;

			// Clear the temporary static reference.
			activeTree = null;
		}

		/// Function for adding objectionable words to filter.
		public void AddFilter(string newFilter) {
			// Simply calls the initNode.
			activeTree = this;
			// Every node created for the word, including its '\0' end marker, is added to
			// allNodes.
			initNode.AddString (newFilter);
			// Clear the temporary static reference.
			activeTree = null;
		}

		/// Function for searching down the tree.
		/// 
		/// So first remember that we're continuously traversing through the tree, but need to filter out some substrings based on the root word.
		/// So we take in the index of characters we're traversing down.
		/// We're also going to take into account two major contexts.
		/// First is whether we're going to filter out any substrings, which can be pretty easy to do. In this case we will store a checkpoint.
		/// Second is whether the dirty words could be substrings or not, which is more complex. In this case we won't store a checkpoint.
		/// 
		/// We then store the string to filter out.
		/// Then we check the character after the filter. We ask "isLetter()"  of the char.
		/// If it's a letter, then we just continue checking down the tree.
		/// If it's not a letter, then we also need to check to see if it's a valid ending tag (which would be '\0')
		/// Then we return out of this checking (keeping in mind "isLetter" to determine whether we check for substrings later on)
		/// </summary>
		/// <returns>The index of the final character in the string to filter out.</returns>
		/// <param name="inputString">Input string.</param>
		/// <param name="index">Index.</param>

		/// Default context is to find whole words.
		/// Instead a break in nonaplhabetical context must be made for a dirty word to be filtered out unless now context is specified with an optional parameter. 
		public int TraverseFromIndex(string inputString, int index, bool onlyFindWholeWords = true, bool filterBrokenApartWords = false) {
			// Returns the inclusive end of a dirty word starting at index, or -1 if there is none.
			// In whole-word mode only the character after the match is tested against IsLetter.
			// Nothing checks the character before index. When whole words are not required,
			// checkpoint holds the end of the longest complete word passed so far.
			int checkpoint = -1;

			// First, set the activeNode to the initNode.
			activeNode = initNode;

			// Then we start traversing.
			while (true) {
				// Check to see if we reached the end of the string.
				if (index >= inputString.Length) {
					// Check to see if we reached the end of a word.
					int wordEnd = CheckForWordCompletion( index );

					// If we only aren't filtering whole words, then 
					// There's no need to perform stranger checks.
					if (!onlyFindWholeWords && wordEnd == -1) {
						return checkpoint;
					}

					// We aren't in the middle of a word.
					return wordEnd;
				}

				// Get the next node in activeNode.
				Node nextNode = activeNode.FindNode  (inputString [index]);

				if (nextNode == null) {
					// The node was not found. Break off the parsing.

					// However, first check to see if we've hit a non-aplhabetical character.
					// Maybe your dirty word of "fuck" was actually "fucki###ng ______ ll$$u"?
					if (!char.IsLetter (inputString [index])) {
						// Hmm this was a possibility.
						// we may also think of ("hi, fuck you!")
						int wordEnd = CheckForWordCompletion (index);

						// Here the unmatched non-letter is skipped and the walk stays on the same
						// node, so "s-h-i-t" still reaches the end of "shit". Any word already
						// completed is kept in checkpoint.
						if (filterBrokenApartWords) {
							if (wordEnd != -1) {
								checkpoint = wordEnd;
							}
						}
						else {
							// If we only aren't filtering whole words, then 
							// There's no need to perform stranger checks.
							if (!onlyFindWholeWords && wordEnd == -1) {
								return checkpoint;
							}
							return wordEnd;
						}
					}
					else {
						// Maybe your dirty word of "fuck" was actually "fucki### ____ llu"?
						// Not a completed word here: return the end of a word completed before a
						// separator, or -1.
						return checkpoint;
					}
				}
				else {
					// The node was found. Set it as the active node and go deeper into the tree
					activeNode = nextNode;

					// We may wish to include filter filters within filters. 
					// Such as "FUCKER" would also filter "FUCK" if we weren't to specify only repeats..
					// We only want to do this if onlyFilteringWholeWords is not true.
					// The variable of checkpoint is what we should input into filterFilters to reset the substring's ending.
					//
					// ex. "FUCKERS" would not be a string that is whole, and it's also not contained
					//     in any other substring, but it should halt at "fuck" instead of "fucker".
					//	   So we want to reset token back to "fuck" if there is no help.
					if (!onlyFindWholeWords && activeNode.IfNode('\0')) {
						// The latest index where the current path completes a word.
						checkpoint = index;
					}
				}

				index++;
			}
		}

		/// <summary>
		/// index is one past the last consumed char, hence the -1.
		/// </summary>
		private int CheckForWordCompletion(int index) {
			if (activeNode.IfNode('\0')) {
				// Great, this was the end of a node.

				// Also don't forget the index offset based for the while loop using index++ each time.
				return index - 1;
			}

			return -1;
		}
	}

	/// <summary>
	/// children and paths are parallel arrays: paths[i] is the char that leads to children[i]. A
	/// '\0' path marks the end of a dirty word.
	/// </summary>
	public class Node {
		public char myChar;
		public Node[] children;
		public char[] paths;

		// Function the constructor of the object with the value of the object.
		public Node(char newChar = '\0') {
			myChar = newChar;
			children = new Node[0];
			paths = new char[0];

			// Just mostly used as a debug/backup measure.
			if (activeTree != null) {
				// Registers only while a Tree is being built.
				activeTree.allNodes.Add (this);
			}
		}

		public string GetString() {
			// Return a string based on all the chars in this node's paths.
			string stringValue = string.Empty;

			for (int i = 0; i < paths.Length; ++i) {
				stringValue += paths[i];
			}
			return stringValue;
		}

		public bool IfNode(char value) {
			if (FindNode (value) == null) {
				return false;
			}
			return true;
		}

		/// Find a node based off the char value. Find null if no node exists with that char.
		public Node FindNode(char value) {
			// First always convert to lowercase.
			value = char.ToLower(value);

			// Then search.
			for (int i = 0; i < paths.Length; ++i) {
				if (paths [i] == value) {
					return children [i];
				}
			}
			return null;
		}

		// Add a string to the tree. It will add each char to the tree and
		// then it will call AddNode on the childs node until all chars are used.
		public void AddString(string newString) {
			// An empty string would fail on newString[0]. GenerateTree skips empty entries for
			// this reason.
			if (newString.Length == 1) {
				// Add the final true '\0' node. We cannot pass to AddNode with the string reading "" because then we can't add the '\0', we would read it as the node.
				Node finalNode = AddNode (newString[0]);
				finalNode.AddNode ('\0');
				return;
			}

			// More string left, so continue adding nodes until the string is done.
			AddNode (newString [0]).AddString (newString.Substring (1));
		}

		// Return the node that was created.
		public Node AddNode(char newValue) {
			Node[] newNodes;
			char[] newPaths;
			newValue = char.ToLower(newValue);

			// Reusing an existing path lets words with a shared prefix share nodes. For example,
			// "ass" and "asshole" share a-s-s.
			Node tempNode = FindNode(newValue);
			if (tempNode != null) {
				// Node already exists!
				// Return the existing node.

				return tempNode;
			}
			else {
				// Node doesn't exist. Create it.
				// Copy parentNode onto itself and expand by 1 array in size. Then add child NOde to end of array.
				newNodes = new Node[children.Length + 1];
				newPaths = new char[paths.Length + 1];
				for (int i = 0; i < children.Length; ++i) {
					newNodes [i] = children [i];
					newPaths [i] = paths [i];
				}
				// Add in new entry to the array.
				newNodes [children.Length] = new Node( newValue );
				newPaths [paths.Length] = newValue;
				// Reset the localized array.
				children = newNodes;
				paths = newPaths;

				// Return the node that was created.
				return children [children.Length - 1];
			}
		}
		
		/// Add a node without needing to search to see if it already exists.
		/// Sometimes you want to add a node reference to a node, that requires just the node and the char it's going to.
		/// Most often used to extend the possiblities of a stretched string. So it would be used to make sure that
		/// "shiiiiiit" or even "shi-t" get filtered if "shit" were in the dirtyWords list.
		public void AddNodeSpecifiedValues(Node newPathNode, char newValue, Tree parentTree = null) {
			// When given, it is the target node that is added to allNodes, not this node.
			if (parentTree != null) {
				parentTree.allNodes.Add (newPathNode);
			}

			Node[] newNodes;
			char[] newPaths;
			// Copy parentNode onto itself and expand by 1 array in size. Then add in new nodes to the end of it.
			newNodes = new Node[children.Length + 1];
			newPaths = new char[paths.Length + 1];
			for (int i = 0; i < children.Length; ++i) {
				newNodes [i] = children [i];
				newPaths [i] = paths [i];
			}
			// Manually add in specified options to the array.
			newNodes [children.Length] = newPathNode;
			newPaths [paths.Length] = newValue;
			// Reset the localized array.
			children = newNodes;
			paths = newPaths;
		}
	}
}
