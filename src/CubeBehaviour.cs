/*
 * Networked cube whose transform syncs through ICubeState; it starts at a random spawn, takes its
 * colour from state, and only its owner moves it with WASD.
 */
using UnityEngine;
using Bolt;

public class CubeBehaviour : EntityBehaviour<ICubeState> {

	public override void Attached () {
		base.Attached();

		state.SetTransforms(state.CubeTransform, transform);
		transform.position = GameManagerBase.instance.spawns[Random.Range(0, 4)].transform.position;
	}

	public void Start() {
		Debug.Log("Start() Color: " + state.color);

		UpdateColor();
	}

	public void UpdateColor() {
		GetComponent<Renderer>().material.color = state.color;
	}

	public override void SimulateOwner() {
		base.SimulateOwner();

		float speed = 4f;
		Vector3 moveDir = new Vector3();

		if (Input.GetKey(KeyCode.W)) {
			moveDir.z += 1;
		}
		if (Input.GetKey(KeyCode.S)) {
			moveDir.z -= 1;
		}
		if (Input.GetKey(KeyCode.A)) {
			moveDir.x -= 1;
		}
		if (Input.GetKey(KeyCode.D)) {
			moveDir.x += 1;
		}


		if (moveDir != Vector3.zero) {
			// Normalizing keeps diagonal speed at 4 units per second, for example W+D gives about
			// (0.71, 0, 0.71); opposite keys cancel to zero and skip the move.
			transform.position += (moveDir.normalized * speed * BoltNetwork.frameDeltaTime);
		}
	}
}
