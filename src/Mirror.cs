/*
 * Each frame, copies the original's position flipped across y = 0 and sets a matching mirrored
 * rotation.
 */
using UnityEngine;

public class Mirror : MonoBehaviour {

	public Transform original;
	
	void Update () {
		transform.position = new Vector3(original.position.x, original.position.y * -1, original.position.z);
		transform.rotation = new Quaternion(original.rotation.x, original.rotation.y * -1, original.rotation.z, original.rotation.w * -1);
	}
}
