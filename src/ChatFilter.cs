using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a character tree from dirtyWordList and masks every matched span of a message according
/// to filterMode.
/// </summary>
public class ChatFilter : MonoBehaviour {
	public enum FilterMode {
		Asterisk,
		BleepSymbols,
		SingleChar,
		StretchWord
	}

	[HideInInspector]
	public FilterMode filterMode;
	[HideInInspector]
	public bool keepFirstLetter;
	[HideInInspector]
	public bool keepLastLetter;
	[HideInInspector]
	public bool onlyFilterWholeWords;
	[HideInInspector]
	public bool filterBrokenApartWords;

	/// List of dirty words that should be filtered out.
	public List<string> dirtyWordList;

	// Stretch Word
	private	string	bleepString;
	private	bool	bleepStringInit;
	private	string	recordedStretchWord;
	private	string	stretchHead;
	private	string	stretchTail;
	private	char	stretchChar;
	private	string	stretchConcat;

	[HideInInspector]
	public static ChatFilter _globalReference;

	private ChatFilter_Tree.Tree myFilterTree;
	private bool dirtyWordFound;

	public bool StaticAndPersistentFilter = true;

	[HideInInspector]
	public char replacementChar = '*';
	[HideInInspector]
	public string stretchWord = "blee*p";


	#region Options for Properly filtering European languages with extended characters.
	// For instance, consider how the Russian language has the following letters:
	//	А,а,Б,б,В,в,Г,г,Д,д,Е,е,Ё,ё,Ж,ж,З,з,И,и,Й,й,К,к,Л,л,М,м,Н,н,О,о,П,п,Р,р,С,с,Т,т,У,у,Ф,ф,Х,х,Ц,ц,Ч,ч,Ш,ш,Щ,щ,Ъ,ъ,Ы,ы,Ь,ь,Э,э,Ю,ю,Я,я.
	// You would need to add each of those letters as possible characters in your dirty words list.
	[HideInInspector]
	public bool stretchedLanguage = true;
	[HideInInspector]
	public bool leetSpeak = true;
	#endregion


	/// <summary>
	/// For each entry, wherever a node has a child on one of the trailing chars, the first char is
	/// added as an extra path to that child. For example, "4a" lets '4' stand for 'a'.
	/// </summary>
	private string[] leetSpeakDictionary = {
		// Start with the character that you want replaced, then put the characters you want to replace it with immediately after.
		// It is possible to have more than two replacement characters. For instance, "a@4" replaces a with either @ or 4.
		"@a", "0o", "1l", "2z", "3e", "4a", "5s", "6b", "7t", "8b", "9g", "!i", "#h", "$s",	"%x",	"&g",	"(c",	")d",
		"*x",	"?d",	"[c",	"]j",	"^a",	"{c",	"|l",	"¡i",	"¿j",	"¢c",	"£l",	"¥y",	"€e",	"+t",
		"<c",	"§s",	"©c",	"®r",	"°o",	"µu",	"¶p",	"†t",	"ëe",	"ƒf",	"ßb",	"○o",	"àa",	"áa",
		"âa",	"ãa",	"äa",	"çc",	"èe",	"ée",	"êe",	"ëe",	"ìi",	"íi",	"îi",	"ïi",	"òo",	"óo",
		"ôo",	"õo",	"öo",	"šs",	"ùu",	"úu",	"ûu",	"üu",	"ýy",	"žz", 	"_ " };

	#region ChatFilter Components
	/// ChatFilter is new and improved, based on a function called traversing down a tree to find specific words.
	/// Unlike the previous ChatFilter, ChatFilter will instantly know whether a string is dirty or not.
	/// Before you would have to pass a string in the Filter function that would then return an empty string if the string was dirty.
	///
	/// To get the preferred behavior of the Filter function from the original Chat Filter, use FilterResult.toString().
	/// FilterResult is an object that can implicitly return a string, a bool, or the full Filter Result object.
	/// If you use the Filter Result object if not typecast at all, you will be able to check both the string and bool results of the filtering.
	#endregion

	/// Use this textAreaInput to set your own inputField text value to the Filter.
	[HideInInspector]
	public string textAreaInput = string.Empty;

	/// <summary>
	/// The bleep string is built before the singleton check. A duplicate destroys its GameObject
	/// and returns before GenerateTree, so only the kept instance ever has a tree.
	/// </summary>
	private void Awake() {
		InitializeBleepString();

		if (StaticAndPersistentFilter ) {
			if (_globalReference) {
				Destroy(gameObject);
				Debug.Log("Static ChatFilter already exists, destroying new one.");
				return;
			}
			else {
				_globalReference = this;
				DontDestroyOnLoad(gameObject);
			}
		}

		GenerateTree();
	}

	/// <summary>
	/// The implicit conversions let a result be used as the masked text (string) or as whether
	/// anything was masked (bool).
	/// </summary>
	public class FilterResult {
		public string output;
		public bool dirty;

		public FilterResult(string newOutput = "", bool newDirty = false)
		{
			output = newOutput;
			dirty = newDirty;
		}

		public static implicit operator string(FilterResult a)
		{
			return a.output;
		}

		public static implicit operator bool(FilterResult a)
		{
			return a.dirty;
		}
	}

	///////////////
	// Functions //
	///////////////

	/* Fully static Filter function.
	 * This is the obselete version of the function. This function still exists simply to filter with the static variables only.
	 * It is good practice however to move to using the new non static filter when possible.
	 */
	public static FilterResult Filter(string input) {
		if (_globalReference) {
			return _globalReference.FilterString(input);
		}
		else {
			Debug.LogError("No ChatFilter has been created.");
		}
		// With no global instance the result has empty output and dirty false, not the input text.
		return new FilterResult();
	}

	/// <summary>
	/// Filters the string.
	/// </summary>
	/// <returns>The filtered string.</returns>
	/// <param name="input">Dirty string input.</param>
	public FilterResult FilterString(string input) {
		if (myFilterTree == null) {
			// No tree exists.
			Debug.LogError("The ChatFilter tree has not been generated yet.");
		}

		FilterResult output = new FilterResult();
		dirtyWordFound = false;

		// Traverse the string to find any dirty substrings.
		for (int i = 0; i < input.Length; ++i) {
			// end is the inclusive index of the last matched char, or negative when no dirty word
			// starts at i.
			int end = myFilterTree.TraverseFromIndex(input, index:i, onlyFindWholeWords:onlyFilterWholeWords, filterBrokenApartWords:filterBrokenApartWords);
			if (end < 0) {
				continue;
			}

			input = ApplyFilterDirtySubstring(input, i, end);
		}

		output.output = input;
		output.dirty = dirtyWordFound;

		return output;
	}

	///<summary>
	/// Masks the substring with the appropriate string.
	/// When overwriting to add new FilterModes, use ApplyFilterDirtyString instead, which this function calls by default.
	///</summary>
	///<returns>
	/// The masked string.
	///</returns>
	///<param name="input">Full filter string.</param>
	///<param name="start">Start to find a dirty substring.</param>
	///<param name="end">Place to end the substring.</param>
	public string ApplyFilterDirtySubstring(string input, int start = 0, int end = -1) {
		// -1 means the span runs to the last char of input. end is inclusive throughout.
		if (end == -1) {
			end = input.Length - 1;
		}
		// Don't erase the first letter if keepFirstLetter is true.
		if (keepFirstLetter) {
			start++;
		}

		// Stop erasing the string if we're going to keep the last letter.
		if (keepLastLetter) {
			end--;
		}

		// The keep flags can consume the whole match. For example, a two-letter match at 0..1 with
		// both flags becomes start 1, end 0. It is then left unmasked and dirty is not set.
		if (end - start < 0) {
			Debug.LogWarning("Whole dirty word kept likely because of keepFirstLetter, keepLastLetter, and a really short dirty word?");
			return input;
		}

		dirtyWordFound = true;

		// Example: input "a shit b", start 2, end 5 gives "a " + mask("shit") + " b".
		if (end != input.Length - 1) {
			return input.Substring(0, start) + ApplyFilterDirtyString(input.Substring(start, end - start + 1)) + input.Substring(end + 1);
		}
		else {
			return input.Substring(0, start) + ApplyFilterDirtyString(input.Substring(start));
		}
	}

	///<summary>
	/// (Default) Masks the dirty string based on the appropriate ChatFilter.filterMode.
	/// When overwriting to add new FilterModes, use this function to apply your context for the added FilterModes.
	/// When inheriting from ChatFilter, use this function to overwrite with the needed context.
	///</summary>
	///<returns>
	/// (Default) Dirty string filtered by the ChatFilter.filterMode.
	///</returns>
	///<param name="input">Dirty string.</param>
	public string ApplyFilterDirtyString(string input) {
		dirtyWordFound = true;

		if (filterMode == FilterMode.StretchWord) {
			// Stretch values are computed only while recordedStretchWord is null, so a later
			// change to stretchWord is not picked up here.
			if (recordedStretchWord == null) {
				FindStretchVars();
			}

			// ex. "fuck" < "blee*p"?
			// Yes, so replace string with concat stretchWord.
			if (input.Length < stretchWord.Length) {
				return stretchConcat;
			}

			// No, so add the right amount of stretchChars to the string.
			return stretchHead + ExtendChar(stretchChar, input.Length - stretchConcat.Length) + stretchTail;
		}
		else {
			string output = string.Empty;

			if (filterMode == FilterMode.BleepSymbols) {
				// Make sure we initialized the bleepString. If not, do so.
				if (!bleepStringInit) {
					InitializeBleepString();
				}

				// Output a random set of characters from the bleepString that are the length of the input string.
				bool allLengthsAccounted = false;
				int remainingLength = input.Length;
				// The mask is built from pieces of at most 15 symbols taken at random offsets. For
				// example, a 20-char match takes a 15-char piece, then a 5-char piece.
				int pieceLength = 15;
				while (!allLengthsAccounted) {
					if (remainingLength < pieceLength) {
						pieceLength = remainingLength;
						allLengthsAccounted = true;
					}

					// Random.Range with ints excludes the maximum, so the piece always fits inside
					// bleepString.
					int randomIndex = Random.Range(0, bleepString.Length - pieceLength);
					output += bleepString.Substring(randomIndex, pieceLength);
					remainingLength -= pieceLength;
				}
				return output;
			}
			else {
				if (filterMode == FilterMode.Asterisk) {
					// Asterisk overwrites replacementChar, so a later switch to SingleChar keeps
					// '*' unless replacementChar is set again.
					replacementChar = '*';
				}
				// Output the replacementChar repeated based on the length of the input.
				output += ExtendChar(replacementChar, input.Length);
			}

			return output;
		}
	}

	/// <summary>
	/// Generates the ChatFilter tree. This is done automatically on initializing the game, but sometimes you might want to rewrite the tree.
	/// ChatFilter should be generated any time a dirtyWord value that can actually be input.
	/// </summary>
	public void GenerateTree() {
		// Replaces the whole tree. Call it again after editing dirtyWordList, stretchedLanguage or
		// leetSpeak. Empty entries are skipped.
		myFilterTree = new ChatFilter_Tree.Tree();

		// For each dirtyWord string to filter, add it to the filterTree.
		for (int i = 0; i < dirtyWordList.Count; ++i) {
			if (dirtyWordList[i] != string.Empty) {
				myFilterTree.AddFilter(dirtyWordList[i]);
			}
		}

		#region Extended Character Special Options
		// Add repeated characters that are allowed to be inserted into dirty words.
		// For instance, "shittttted" would be filtered using this.
		// For instance, "sh!ti@td" to "shittted" would be filtered using this.
		if (stretchedLanguage) {
			// For each node we've made, 
			int tempSize = myFilterTree.allNodes.Count;
			// Both the root and the end-of-word nodes have myChar '\0', so neither gets a loop. A
			// loop on the root would let any char repeat before a word starts.
			for (int i = 0; i < tempSize; ++i) {
				if (myFilterTree.allNodes[i].myChar != '\0') {
					// We're only interested in nodes with actual dirty letters,
					// so we don't want to blindly repeat this action on the '\0' or stub nodes.

					// Here we add a node who's path traces back to itself (or in other words, a loop).
					myFilterTree.allNodes[i].AddNodeSpecifiedValues(myFilterTree.allNodes[i], myFilterTree.allNodes[i].myChar);
				}
			}
		}

		// Setup the leetSpeakDictionary. 
		if (leetSpeak) {
			// Iterate through all nodes we've made.
			for (int i = 0; i < myFilterTree.allNodes.Count; ++i) {
				for (int j = 0; j < leetSpeakDictionary.Length; ++j) {
					for (int k = 1; k < leetSpeakDictionary[j].Length; ++k) {
						// If we're found one of the nodes, then we're going to create a proxy node to map to the original node.
						ChatFilter_Tree.Node tempNode = myFilterTree.allNodes[i].FindNode( leetSpeakDictionary[j][k] );

						if( tempNode != null ) {
							// If the node is an actual thing, then we map a proxy node to the original node.
							myFilterTree.allNodes[i].AddNodeSpecifiedValues( tempNode, leetSpeakDictionary[j][0] );
						}
					}
				}
			}
		}
		else {
			for (int i = 0; i < myFilterTree.allNodes.Count; ++i) {
				// Without leetSpeak only this mapping is added: a space is accepted wherever a '_'
				// path exists.
				ChatFilter_Tree.Node tempNode = myFilterTree.allNodes[i].FindNode ('_');
				if (tempNode != null) {
					myFilterTree.allNodes[i].AddNodeSpecifiedValues (tempNode, ' ');
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// A string expander that takes an input char and a length it needs to be. Outputs a string with that single char.
	/// </summary>
	///<returns>
	/// The expanded string.
	///</returns>
	/// <param name="input">Char to be expanded.</param>
	/// <param name="length">Length to expand char to.</param>
	private string ExtendChar(char input, int length) {
		// Zero or negative lengths give an empty string rather than an exception from the array
		// allocation.
		if( length < 1 ) {
			// You can't have a negative length.
			return string.Empty;
		}

		char[] returnedChar = new char[length];

		for (int i = 0; i < returnedChar.Length; i++) {
			returnedChar[i] = input;
		}

		return new string(returnedChar);
	}

	/// <summary>
	/// Splits stretchWord at its last '*'. The char before it is repeated, the part before it is
	/// the head, and the part after it is the tail. Missing or leading carets fall back to
	/// "blee*p", which is well formed, so the recursion stops after one call. In other modes this
	/// returns at once and the values stay unset.
	/// </summary>
	private void FindStretchVars() {
		if ( filterMode != FilterMode.StretchWord || recordedStretchWord == stretchWord) {
			return;
		}

		// Find the carat position '*'.
		int caratPos = stretchWord.LastIndexOf('*');

		// No carat found. We can't do anything.
		if (caratPos == -1) {
			Debug.LogWarning("ChatFilter using FilterMode.StretchWord found no carat '*'. Reverting to using 'blee*p'.");
			stretchWord = "blee*p";
			FindStretchVars();
		}
		// Badly formatted carat: no char preceding the carat position.
		// We can't do anything.
		else if (caratPos == 0) {
			Debug.LogWarning("ChatFilter using badly formatted FilterMode.StretchWord. A char must precede the carat '*'. Reverting to using 'blee*p'.");
			stretchWord = "blee*p";
			FindStretchVars();
		}
		else {
			recordedStretchWord = stretchWord;
			stretchChar = stretchWord[caratPos - 1];
			stretchHead = stretchWord.Substring(0, caratPos);
			stretchTail = stretchWord.Substring(caratPos + 1);
			stretchConcat = stretchHead + stretchTail;
		}
	}

	// New function for generating the bleep string.
	private void InitializeBleepString() {
		// Build a random string of bleep symbols in which no symbol follows itself.
		int desiredLength = 100;
		bleepString = string.Empty;
		char[] arrayToUse = { '!', '@', '#', '$', '%', '*' };
		bleepString = arrayToUse [Random.Range (0, arrayToUse.Length)].ToString();
		for (int i = 1; i < desiredLength; ++i) {
			bleepString = bleepString + arrayToUse[Random.Range(0, arrayToUse.Length)].ToString();
			if (bleepString [i] == bleepString [i - 1]) {
				// Repeated symbol, so drop it and pick again.
				bleepString = bleepString.Substring (0, i);
				i--;
				continue;
			}
		}

		bleepStringInit = true;
	}
}
