/*
 * Turns a placeholder in a scene into a networked Bolt entity. On Awake, and only on the server,
 * it maps its BoltSceneObject value to a Bolt prefab and instantiates that prefab at the proxy's
 * own position and rotation. On clients the proxy spawns nothing.
 */
using UnityEngine;
using Bolt;

public class BoltProxy : MonoBehaviour {

	public BoltSceneObject sceneObject;

	public void Awake() {
		if (BoltNetwork.isServer) {
			// ToString on the enum gives the member's name for the log.
			DLog.Log("Adding scene object from proxy: " + sceneObject.ToString());
			BoltNetwork.Instantiate(GetBoltPrefab(sceneObject), transform.position, transform.rotation);
		}
	}

	void Start () {
	}

	void Update () {
	}

	/// <summary>
	/// Maps each listed scene object to one fixed prefab, for example Pizza_Box to PizzaBoxOpen_1_
	/// and Pizza_Box_Pizza to PizzaBoxOpen. Any unlisted value logs an error and falls through to
	/// Candy_1, so a PrefabId is returned in every case.
	/// </summary>
	public PrefabId GetBoltPrefab(BoltSceneObject s) {
		switch (s) {
			case BoltSceneObject.Wood_Chair:
			return BoltPrefabs.Prop_Chair_06;

			case BoltSceneObject.Wood_Table:
			return BoltPrefabs.Prop_Table_03;


			case BoltSceneObject.Couch:
			return BoltPrefabs.Prop_Couch_02;


			case BoltSceneObject.Blue_Chair:
			return BoltPrefabs.Prop_Big_Chair_01;


			case BoltSceneObject.Flowerpot:
			return BoltPrefabs.Prop_Flower_Pot_01;


			case BoltSceneObject.Computer_Chair:
			return BoltPrefabs.Prop_Desk_Chair;


			case BoltSceneObject.Padded_Chair:
			return BoltPrefabs.Prop_Chair_01;


			case BoltSceneObject.Round_Table:
			return BoltPrefabs.Prop_Small_Table_08;


			case BoltSceneObject.Television:
			return BoltPrefabs.Prop_Tv_06;


			case BoltSceneObject.Blue_Cushion:
			return BoltPrefabs.Prop_Cushion_02;


			case BoltSceneObject.Pink_Cushion:
			return BoltPrefabs.Prop_Cushion_01_1_;


			case BoltSceneObject.Speaker:
			return BoltPrefabs.Prop_Speaker_03;


			case BoltSceneObject.Coffee_Table:
			return BoltPrefabs.Prop_Small_Table_03;


			case BoltSceneObject.Bar_Stool:
			return BoltPrefabs.Prop_Bar_Stool;


			case BoltSceneObject.Pizza_Box:
			return BoltPrefabs.PizzaBoxOpen_1_;


			case BoltSceneObject.Pizza_Box_Pizza:
			return BoltPrefabs.PizzaBoxOpen;


			case BoltSceneObject.NES_Game_1:
			return BoltPrefabs.Prop_Game_01_1_;


			case BoltSceneObject.NES_Controller:
			return BoltPrefabs.Prop_Game_Pad;


			case BoltSceneObject.Door:
			return BoltPrefabs.Door_02_1_;


			case BoltSceneObject.Clock:
			return BoltPrefabs.Prop_Big_Clock;


			default:
			Debug.LogError("No BoltPrefab found");
			break;
		}

		return BoltPrefabs.Candy_1;
	}
}
