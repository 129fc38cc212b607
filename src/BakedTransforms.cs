using UnityEngine;

// The transforms of a baked rig (bones sampled into plain transforms), found by name; FollowTransform follows one of them.
public class BakedTransforms : MonoBehaviour
{
	public Transform[] transforms;

	public Transform Get(string childName)
	{
		return System.Array.Find(transforms, t => t.name == childName);
	}
}
