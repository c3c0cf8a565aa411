using UnityEngine;

using UnityEngine.SceneManagement;
public class DeleteAllGameobjects : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Destroys, at once and with their children, every root object in the active scene whose name
	/// does not contain "Cavern".
	/// </summary>
	[ContextMenu("DeleteAll")]
	public void DeleteAll()
	{
		GameObject[] all = SceneManager.GetActiveScene().GetRootGameObjects();

		for (int i = 0; i < all.Length; i ++)
		{
			if (all[i].name.IndexOf ("Cavern") == -1)
				DestroyImmediate(all[i].gameObject);
		}

	}
}
