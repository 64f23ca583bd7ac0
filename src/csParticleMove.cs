/*
 * Each frame moves the object speed units backward along its local z axis.
 */
using UnityEngine;

public class csParticleMove : MonoBehaviour {
	public float speed = 0.1f;
	void Update() {
		transform.Translate(Vector3.back * this.speed);
	}
}
