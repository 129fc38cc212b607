/*
 * Runs a tilt-steered chase in which each gameplay frame the accelerometer pushes the player body,
 * a bag drifts toward randomly picked targets, and nearby obstacles shove the player. Reaching
 * within captureBagDistance of the bag calls GameSucceeded. The first bag target is picked in
 * InitGame, and the player and bag values are scaled by difficulty in StartGame. Player and bag
 * velocities are kept in fields across frames, so motion has inertia instead of following the tilt
 * directly.
 */
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MiniGameExtremeParachute : MiniGame
    {
        /// <summary>
        /// Distance at or below which the player counts as having caught the bag.
        /// </summary>
        [SerializeField] float captureBagDistance = 0.5f;

        [Header("Player Values")]
        [SerializeField]
        private ScaledFloat playerMoveForce;
        [SerializeField]
        private ScaledFloat playerMaxVelocity;
        [SerializeField]
        private ScaledFloat acceleration;
        [SerializeField]
        private Transform playerBody;

        [Header("Bag Values")]
        [SerializeField][Range(0.0f, 1.0f)]
        private float bagAvoidPlayerRatio;
        [SerializeField]
        private ScaledFloat bagMoveVelocity;
        /// <summary>
        /// Radius of the random circle offset added to every new bag target.
        /// </summary>
        [SerializeField]
        private float bagTargetingRadius;
        [SerializeField]
        private Transform bagBody;

        [Header("Other")]
        [SerializeField]
        private ParachuteObstacle[] obstacles;

        Vector3 playerVel;
        Vector3 bagTarget;
        Vector3 bagVel;

        protected override void InitGame()
        {
            base.InitGame();

            SetNewBagTarget();
        }

        protected override void StartGame()
        {
            base.StartGame();

            acceleration.UpdateScaling(GameStateManager.Instance.Difficulty);
            playerMoveForce.UpdateScaling(GameStateManager.Instance.Difficulty);
            playerMaxVelocity.UpdateScaling(GameStateManager.Instance.Difficulty);
            bagMoveVelocity.UpdateScaling(GameStateManager.Instance.Difficulty);
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            UpdatePlayer();
            UpdateBag();
            // BumpCheck runs after UpdatePlayer, so a push replaces playerVel only after this
            // frame's move and takes effect next frame; capture is then tested on positions
            // already moved.
            BumpCheck();

            if (Vector3.Distance(playerBody.transform.position, bagBody.position) <= captureBagDistance)
            {
                GameSucceeded();
            }
        }

        /// <summary>
        /// Constant false; in this class the only success path is the capture check in
        /// UpdateGamePlay.
        /// </summary>
        protected override bool TimeUpWasGameWon()
        {
            return false;
        }

        #region Player Update

        void UpdatePlayer()
        {
            if (!playerBody) return;

            Vector3 acc = Input.acceleration;
            // Depth tilt is dropped so only x/y tilt steers the body in the screen plane.
            acc.z = 0;

            // Velocity integrates tilt, then is capped; e.g. force 2, acceleration 1, tilt x 0.5
            // at 1/60 s adds about 0.017 per frame.
            playerVel += playerMoveForce.CurrentVal * acc * acceleration.CurrentVal * Time.deltaTime;
            playerVel = Vector3.ClampMagnitude(playerVel, playerMaxVelocity.CurrentVal);
            playerBody.position += playerVel * Time.deltaTime;

            // Taken after moving but before clamping: a difference over 0.01 on an axis means the
            // clamp pushed the body back, and that axis's velocity is zeroed so it does not keep
            // building against the edge.
            Vector3 oldPos = playerBody.position;

            playerBody.position = playerBody.position.ClampVectorToScreen2D(Vector2.zero, Camera.main);

            if (Mathf.Abs(playerBody.position.x - oldPos.x) > 0.01f) //Check if walking into hard wall
            {
                playerVel = new Vector3(0, playerVel.y, 0);
            }
            if (Mathf.Abs(playerBody.position.y - oldPos.y) > 0.01f) //Check if walking into hard wall
            {
                playerVel = new Vector3(playerVel.x, 0, 0);
            }
        }

        #endregion

        #region Obstacles

        void BumpCheck()
        {
            // Every obstacle in range bumps, and each overwrites playerVel, so with overlaps the
            // last one in array order wins.
            for (int i = 0; i < obstacles.Length; i++)
            {
                if (Vector3.Distance(obstacles[i].transform.position, playerBody.transform.position) < obstacles[i].PushRadius)
                {
                    BumpCharacter(obstacles[i].PushPower.CurrentVal);
                }
            }
        }

        void BumpCharacter(float power)
        {
            // The angle points from player to bag and adding PI reverses it, so the push is
            // directly away from the bag with length power. Example: bag at +x of the player gives
            // angle 0, then PI, so velocity (-power, 0). The obstacle's position plays no part.
            float angle = Mathf.Atan2(bagBody.position.y - playerBody.position.y, bagBody.transform.position.x - playerBody.position.x);
            angle += Mathf.PI;
            playerVel = new Vector3(Mathf.Cos(angle) * power, Mathf.Sin(angle) * power);
        }

        #endregion

        #region BagUpdate

        private void UpdateBag()
        {
            Vector3 diff = bagTarget - bagBody.position;

            Vector3 direction = diff.normalized;

            // Velocity moves 1% of the way toward the desired velocity each frame, so the bag
            // turns gradually.
            bagVel = Vector3.Lerp(bagVel, direction * bagMoveVelocity.CurrentVal, 0.01f);
            // Within 0.5 of its target the bag picks a new one; the new heading starts steering
            // from next frame.
            if (Vector3.Distance(bagBody.position, bagTarget) < 0.5f)
            {
                SetNewBagTarget();
            }
            bagBody.position += bagVel * Time.deltaTime;
        }

        private void SetNewBagTarget()
        {
            // Example: bag (0,0), player (-2,0), ratio 0.5, random offset (0.2,-0.1) gives target
            // (0.7,-0.1) before clamping, which uses a (1,1) argument where the player's clamp
            // uses zero.
            Vector3 idealPlayerDir = (bagBody.position - playerBody.position).normalized;
            Vector2 random = UnityEngine.Random.insideUnitCircle * bagTargetingRadius;
            Vector3 target = bagBody.position + (idealPlayerDir * bagAvoidPlayerRatio);
            bagTarget = target + new Vector3(random.x, random.y); ;
            bagTarget = bagTarget.ClampVectorToScreen2D(new Vector2(1, 1), Camera.main);
        }

        #endregion
    }
}
