/*
 * Copies chosen axes of a target's world position onto this object every frame, optionally
 * retargeting at Start to a named child.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour
{
    public Transform target;

		public string targetChildName;

    public bool includeX = true;
    public bool includeY = true;
    public bool includeZ = true;

    private void Start()
		{
			// target must already be assigned here; when a BakedTransforms child holds an entry
			// for targetChildName, that transform replaces it.
			BakedTransforms bakedTransforms = target.GetComponentInChildren<BakedTransforms>();

			if (bakedTransforms != null)
			{
				Transform t = bakedTransforms.Get(targetChildName);

				if (t != null)
				{
					this.target = t;
				}
			}
		}

    private void Update()
    {
        // Axes that are left out keep this object's own current value.
        transform.position = new Vector3(
            includeX ? target.position.x : transform.position.x,
            includeY ? target.position.y : transform.position.y,
            includeZ ? target.position.z : transform.position.z);
    }
}
