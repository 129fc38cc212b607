/*
 * Moves the attached transform around random points near targetingCenter once the minigame-start
 * delegate it hands out is invoked. Each frame Update accelerates velocity toward cameraTarget,
 * caps it at maxVelocity and moves the transform by it. A new target is picked when the transform
 * comes within retargetRadius, or when the retargetTime timer set in SetNewTarget runs out if
 * retargetTime is positive. Awake stores the position that Play returns to, and Stop moves the
 * transform to the x/y origin and disables the component so Update no longer runs.
 */
using System;
using UnityEngine;

namespace BELMEZA.Minigame
{
    public class CameraRandomTargeting : MinigameEventListener
    {
        [SerializeField] private Vector3 targetingCenter;
        [SerializeField] private float randomXRange;
        [SerializeField] private float randomYRange;
        
        [SerializeField] private float acceleration;
        [SerializeField] private float maxVelocity;
        [SerializeField] private float retargetRadius; // Range of how close we need to get to the target
        [SerializeField] private float retargetTime;

        // If retargeting radius is too small, and we get stuck in too small a radius, we'll retarget using this
        private float timeForNewTarget;

        /// <summary>
        /// Stays false until MinigameStarted runs, so Update does nothing before then.
        /// </summary>
        private bool move = false;
        private Vector3 cameraTarget = Vector3.zero;
        /// <summary>
        /// Captured in Start and only read by SetNewTarget, to pick which side of targetingCenter
        /// to aim at.
        /// </summary>
        private Vector3 lerpStartPos = Vector3.zero;
        private Vector3 startPos = Vector3.zero;
        private Vector3 velocity = Vector3.zero;

        private void MinigameStarted()
        {
            move = true;
            SetNewTarget();
        }

        protected override void Awake()
        {
            base.Awake();
            startPos = transform.position;
        }

        // Use this for initialization
        void Start()
        {
            lerpStartPos = transform.position;
        }

        // Update is called once per frame
        void Update()
        {
            if (!move) { return; }

            // A retargetTime of zero or less turns the timed retarget off and leaves only the
            // radius check.
            if (retargetTime > 0)
            {
                if (Time.fixedTime > timeForNewTarget)
                {
                    SetNewTarget();
                }
            }

            // Position moves by last frame's velocity before steering, so a change in velocity
            // shows up one frame later.
            transform.position += (velocity * Time.deltaTime);
            Vector3 dir = cameraTarget - transform.position;
            dir.Normalize();
            // With acceleration 2 and a 0.5 s frame, velocity gains 1 unit toward the target, then
            // the next line clamps it to maxVelocity.
            velocity += dir * acceleration * Time.deltaTime;
            velocity = Vector3.ClampMagnitude(velocity, maxVelocity);

            if (Vector3.Distance(transform.position, cameraTarget) < retargetRadius)
            {
                SetNewTarget();
            }
        }

        void SetNewTarget()
        {
            float xPos = 0;
            float yPos = 0;

            // Aims at the half of the x range opposite the starting side: a start x of 3 gives
            // targets in [-randomXRange, 0], a start x of 0 or less gives [0, randomXRange].
            if (lerpStartPos.x > 0)
            {
                xPos = UnityEngine.Random.Range(-randomXRange, 0);
            }
            else
            {
                xPos = UnityEngine.Random.Range(0, randomXRange);
            }
            yPos = UnityEngine.Random.Range(-randomYRange, randomYRange);

            // The target's z is targetingCenter.z plus the transform's current z.
            cameraTarget = targetingCenter + new Vector3(xPos, yPos, transform.position.z);

            if (retargetTime > 0)
            {
                this.timeForNewTarget = Time.fixedTime + retargetTime;
            }
        }

        public override Action GetMinigameStarted()
        {
            return MinigameStarted;
        }

        public void Play()
        {
            // Only the position is reset here; move and velocity keep their values.
            transform.position = startPos;
            enabled = true;
        }

        public void Stop()
        {
            transform.position = new Vector3(0, 0, transform.position.z);
            enabled = false;
        }
    }
}
