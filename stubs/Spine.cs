// Stand-in for Spine's Unity runtime (namespace Spine.Unity): only SkeletonAnimator, whose pose refresh the game calls.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimator : MonoBehaviour
    {
        public void Update() { }
    }
}
