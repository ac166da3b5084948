/*
 * Keeps the object's world rotation at identity, reset each frame.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour 
{
	void Update () {
		transform.rotation = Quaternion.Euler (Vector3.zero);
	}

}
