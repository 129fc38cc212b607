/*
 * Unity component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class vertexcurve : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
