/*
 * Each frame, in edit mode too, turns the object toward Camera.main's position and adds
 * eulerOffset to the resulting angles.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FaceCamera : MonoBehaviour {

    public Vector3 eulerOffset;

	// Update is called once per frame
	private void Update () {
        Vector3 v = (Camera.main.transform.position - transform.position).normalized;
        transform.localEulerAngles = Quaternion.LookRotation(v).eulerAngles + eulerOffset;
    }
}
