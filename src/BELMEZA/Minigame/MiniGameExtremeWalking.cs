/*
 * Runs a balance game on a plane that eases toward a random tilt and switches side every
 * timeBetweenTilts. The plane's current angle becomes a sideways force on the character, which the
 * player counters by tilting the phone. Each frame UpdatePlane runs before UpdateCharacter, so the
 * character moves with this frame's plane force. Leaving the ±killZoneDist band calls GameFailed
 * and records the side, which later picks the defeat animation index and which outro objects are
 * placed. Surviving to time-up counts as a win, and the victory outro mirrors a success animation
 * when the character ends right of centre.
 */
using BELMEZA;
using BELMEZA.Utility;
using UnityEngine;
namespace BELMEZA.Minigame
{
    public class MiniGameExtremeWalking : MiniGame
    {
        [Header("Extreme Walking")]
        [SerializeField] Animator characterAnim;
        /// <summary>
        /// Per-frame Quaternion.Lerp factor; 1 snaps the plane to its target at once.
        /// </summary>
        [SerializeField] float planeLerpSpeed = 0.1f;
        /// <summary>
        /// Per-frame lerp factor pulling currentSpeed toward the tilt speed; at 0 the speed never
        /// changes.
        /// </summary>
        [SerializeField] float characterLerpSpeed;
        [SerializeField] ScaledFloat playerMoveSpeed;
        [SerializeField] GameObject planeObject;
        [SerializeField] ScaledFloat planeForce;

        // Outro
        [Header("Outro")]
        [SerializeField] float killZoneDist = 3f;
        [SerializeField] GameObject outroFailCharacterLeft;
        [SerializeField] GameObject outroFailCharacterRight;
        [SerializeField] GameObject outroParachuterLeft;
        [SerializeField] GameObject outroParachuterRight;
        [SerializeField] GameObject outroVictoryCharacter;

        float desiredSpeed;
        float currentSpeed;
        /// <summary>
        /// Sideways push derived from the plane angle in UpdatePlane and added to the character's
        /// speed.
        /// </summary>
        float currentPlaneForce;

        [SerializeField] ScaledFloat timeBetweenTilts;
        [SerializeField] ScaledFloat minTiltAmount;
        [SerializeField] ScaledFloat maxTiltAmount;

        /// <summary>
        /// Side of the fall, read later by SelectDefeatAnim and ShowOutroDefeat.
        /// </summary>
        bool diedOnLeft;

        /// <summary>
        /// Starts at 0, so the first UpdatePlane call retilts immediately.
        /// </summary>
        float timeOfNextTilt;

        protected override void InitGame()
        {
            base.InitGame();

            playerMoveSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
            planeForce.UpdateScaling(GameStateManager.Instance.Difficulty);
            timeBetweenTilts.UpdateScaling(GameStateManager.Instance.Difficulty);
            minTiltAmount.UpdateScaling(GameStateManager.Instance.Difficulty);
            maxTiltAmount.UpdateScaling(GameStateManager.Instance.Difficulty);
        }

        protected override void StartGame()
        {
            base.StartGame();
        }

        /// <summary>
        /// Target the plane eases toward; only RetiltPlane replaces it.
        /// </summary>
        Quaternion desiredPlaneRotation;

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            UpdatePlane();
            UpdateCharacter();
        }

        void UpdateCharacter()
        {
            // Example: move speed 3 and tilt x 0.4 give a desired speed of 1.2.
            desiredSpeed = playerMoveSpeed.CurrentVal * Input.acceleration.x;
            currentSpeed = Mathf.Lerp(currentSpeed, desiredSpeed, characterLerpSpeed);
            // The plane force is added on top of the player's speed, so even with no tilt the
            // character slides downhill.
            characterAnim.transform.localPosition += new Vector3(currentSpeed + currentPlaneForce, 0, 0) * Time.deltaTime;
            // The animator gets the signed combined speed times 1.2, so direction shows in its
            // sign.
            characterAnim.SetFloat("MoveSpeed", (currentSpeed + currentPlaneForce) * 1.2f);

            CheckForDeath();
        }

        void CheckForDeath()
        {
            // Exactly reaching the limit already counts as a fall; the left side is tested first.
            if (characterAnim.transform.localPosition.x <= -killZoneDist)
            {
                diedOnLeft = true;
                GameFailed();
                return;
            }

            if (characterAnim.transform.localPosition.x >= killZoneDist)
            {
                diedOnLeft = false;
                GameFailed();
                return;
            }
        }

        void UpdatePlane()
        {
            planeObject.transform.rotation = Quaternion.Lerp(planeObject.transform.rotation, desiredPlaneRotation, planeLerpSpeed);
            // eulerAngles.z is in 0–360, so values above 180 are negative tilts.
            float zAngle = planeObject.transform.rotation.eulerAngles.z;

            if (zAngle > 180)
            {
                // Example with maxTilt 20 and planeForce 2: z 350 gives (10/20)*2 = +1, and z 10
                // gives -1, so the push sign is opposite to the angle's sign.
                currentPlaneForce = ((360 - zAngle) / maxTiltAmount.CurrentVal) * planeForce.CurrentVal;
            }
            else
            {
                currentPlaneForce = -(zAngle / maxTiltAmount.CurrentVal) * planeForce.CurrentVal;
            }

            // Uses Time.fixedTime, the same clock RetiltPlane schedules against.
            if (Time.fixedTime > timeOfNextTilt)
            {
                RetiltPlane();
            }
        }

        void RetiltPlane()
        {
            // Alternates sides: a target at a negative angle (above 180) is replaced by a positive
            // one in [min, max], otherwise by a negative one, whose eulerAngles read above 180 on
            // the next call.
            if (desiredPlaneRotation.eulerAngles.z > 180)
            {
                desiredPlaneRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(minTiltAmount.CurrentVal, maxTiltAmount.CurrentVal));
            }
            else
            {
                desiredPlaneRotation = Quaternion.Euler(0, 0, -UnityEngine.Random.Range(minTiltAmount.CurrentVal, maxTiltAmount.CurrentVal));
            }

            timeOfNextTilt = Time.fixedTime + timeBetweenTilts.CurrentVal;
        }

        protected override bool TimeUpWasGameWon()
        {
            return true;
        }

        public override int GetScore()
        {
            // Only a victory scores; failure gives 0.
            return this.bIsVictory ? this.GetDefaultScore() : 0;
        }

        // Outro
        protected override void GameSucceeded()
        {
            base.GameSucceeded();
        }

        protected override void GameFailed()
        {
            base.GameFailed();
        }

        protected override int SelectDefeatAnim()
        {
            // 0 for a fall on the left, 1 on the right.
            if (diedOnLeft)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        protected override void ShowOutroDefeat()
        {
            // Places the fall-side fail character and parachuter at the character's current pose
            // before the base outro runs.
            if (diedOnLeft)
            {
                outroFailCharacterLeft.transform.position = characterAnim.transform.position;
                outroFailCharacterLeft.transform.rotation = characterAnim.transform.rotation;
                outroParachuterLeft.transform.position = characterAnim.transform.position;
                outroParachuterLeft.transform.rotation = characterAnim.transform.rotation;
            }
            else
            {
                outroFailCharacterRight.transform.position = characterAnim.transform.position;
                outroFailCharacterRight.transform.rotation = characterAnim.transform.rotation;
                outroParachuterRight.transform.position = characterAnim.transform.position;
                outroParachuterRight.transform.rotation = characterAnim.transform.rotation;
            }

            base.ShowOutroDefeat();
        }

        protected override void ShowOutroVictory()
        {
            // Ending right of centre flips the x scale of the first success animation object.
            if (characterAnim.transform.localPosition.x > 0)
            {
                Vector3 scale = successAnims[0].transform.localScale;
                successAnims[0].transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
            }

            outroVictoryCharacter.transform.position = characterAnim.transform.position;
            outroVictoryCharacter.transform.rotation = characterAnim.transform.rotation;

            base.ShowOutroVictory();
        }
    }
}
