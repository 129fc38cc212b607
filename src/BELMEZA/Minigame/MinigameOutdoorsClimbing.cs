/*
 * Builds two randomly laid-out branch columns: the player climbs one by tapping indicator nodes,
 * and a monkey climbs the other on its own timer. The round's time limit comes from the length of
 * the player's path. InitGame picks branch prefabs, lays out both columns through GenerateWorld
 * and hooks each character's landing event. A tap sends the player to the next point, and each
 * landing shows the following node or, past the top, wins the game. UpdateGamePlay eases the
 * camera upward and times the monkey's jumps.
 */
namespace BELMEZA.Minigame
{
    using System.Collections.Generic;
    using UnityEngine;
    using BELMEZA.Utility;

    public class MinigameOutdoorsClimbing : MiniGame
    {
        // Tree Stuff
        [SerializeField]
        private Transform spawnRoot;

        [HeaderAttribute("Forground Tree")]
        [SerializeField]
        private ClimbingCharacter character;

        [SerializeField]
        private ScaledFloat warmupTime;

        [SerializeField]
        private ScaledFloat timeBufferPerBranch;

        [SerializeField]
        private float characterSpeed = 25f;

        [SerializeField]
        private float heightBetweenBranches;
        [SerializeField]
        private float spawnX;
        [SerializeField]
        private float nodeHeightOffset;

        [SerializeField]
        private float cameraMoveSpeed;
        [SerializeField]
        private float cameraHeightIncrement;

        // Monkey
        [HeaderAttribute("Monkey Tree")]
        [SerializeField]
        private ClimbingCharacter monkeyCharacter;

        [SerializeField]
        private float monkeyWarmup;     // Time to first jump
        [SerializeField]
        private float monkeyDelay;      // Time between jumps
        [SerializeField]
        private float monkeyHeightBetweenBranches;

        [SerializeField]
        private float monkeySpawnX;
        [SerializeField]
        private float monkeyNodeHeightOffset;

        // Shared Objects
        [HeaderAttribute("Prefabs")]
        [SerializeField]
        private ClimbingBranch[] branchPrefabs;
        [SerializeField]
        private ClimbingBranch[] monkeyBranchPrefabs;
        [SerializeField]
        private ClimbingIndicator climbingIndicatorPrefab;

        [SerializeField]
        private TouchCamera touchCamera;

        // Monkey Stuff
        private List<Vector3> monkeyTargetPoints;

        private int monkeyJumpHeight = -1;

        // Forground stuff
        private List<Vector3> targetPoints;
        private List<ClimbingIndicator> nodes;

        private float totalTime;
        private float totalDistance;

        private uint jumpCount;

        private float outroJumpDelay;

        private float cameraTargetHeight;

        private int currentJumpHeight;

        private Vector3 initialCameraPos = Vector3.zero;

        private float timeOfMonkeyJump;

        protected override void InitGame()
        {
            base.InitGame();

            // Jumps grow by one for every two difficulty levels from a base of 5, capped at 7:
            // difficulty 3 gives 5 + 1 = 6, and difficulty 4 or more gives 7.
            jumpCount = (uint)Mathf.Min(5f + Mathf.Floor(GameStateManager.Instance.Difficulty * 0.5f), 7f);

            ClimbingBranch[] normalizedPool = new ClimbingBranch[0];
            GetRandomBranches(ref normalizedPool, jumpCount, branchPrefabs);

            GenerateWorld(normalizedPool, heightBetweenBranches, spawnX, true, nodeHeightOffset, out targetPoints, out nodes);
            float playerDistance = totalDistance;


            ClimbingBranch[] monkeyBranchPool = new ClimbingBranch[0];
            GetRandomBranches(ref monkeyBranchPool, jumpCount + 2, monkeyBranchPrefabs);

            List<ClimbingIndicator> stupidMonkeysCantBeHere;
            // GenerateWorld resets totalDistance, so the player's path length was kept above for the
            // time budget below.
            GenerateWorld(monkeyBranchPool, monkeyHeightBetweenBranches, monkeySpawnX, false, monkeyNodeHeightOffset, out monkeyTargetPoints, out stupidMonkeysCantBeHere);

            timeBufferPerBranch.UpdateScaling(GameStateManager.Instance.Difficulty);
            warmupTime.UpdateScaling(GameStateManager.Instance.Difficulty);

            // Example: a 130 unit path at speed 25 gives floor(5.2) = 5 s. With 6 jumps, a 0.5 s
            // buffer over the 5 gaps and a 1 s warmup, the total is 5 + 2.5 + 1 = 8.5 s.
            float jumpDuration = Mathf.Floor(playerDistance / characterSpeed);
            float totalBufferTime = timeBufferPerBranch.CurrentVal * (jumpCount - 1);
            totalTime = jumpDuration + totalBufferTime + warmupTime.CurrentVal;

            // Both characters start on their column's first point, so node 0 is never shown or
            // tapped.
            character.transform.position = targetPoints[0];
            character.OnCharacterLandedDelegate += CharacterLanded;
            character.Init(this, characterSpeed, spawnX);

            monkeyCharacter.transform.position = monkeyTargetPoints[0];
            monkeyCharacter.OnCharacterLandedDelegate += MonkeyLanded;
            monkeyCharacter.Init(this, characterSpeed, monkeySpawnX);
            timeOfMonkeyJump = Time.fixedTime + monkeyWarmup;

            // Seeding the target with the current height keeps the camera still until a tap raises
            // it.
            cameraTargetHeight = touchCamera.transform.position.y;
            SetCharacterJumpHeight(0);

            // Both outros snap the camera back to this position.
            initialCameraPos = touchCamera.transform.position;
        }

        /// <summary>
        /// Each branch is placed at _spawnX and _heightBetweenBanches * i, and its target point,
        /// raised by _nodeHeightOffset, is added at the same index. When _spawnNodes is set, a
        /// hidden node is also added at that index; otherwise _outIndicators stays empty. The
        /// shared totalDistance is overwritten with the summed distance between consecutive points.
        /// </summary>
        private void GenerateWorld(ClimbingBranch[] _branches, float _heightBetweenBanches, float _spawnX, bool _spawnNodes, float _nodeHeightOffset, out List<Vector3> _outPoints, out List<ClimbingIndicator> _outIndicators)
        {
            _outPoints = new List<Vector3>();
            _outIndicators = new List<ClimbingIndicator>();

            totalDistance = 0f;

            Vector3 previousPoint = Vector3.zero;
            bool flipIt = ExtensionMethods.RandomBool();

            // There is one true among four entries, and only indexes 0 to 2 are read, so each
            // group of three branches holds at most one "sliced" branch.
            List<bool> slicedGroup = new List<bool> { true, false, false, false };
            slicedGroup.RandomizeList();


            for (int i = 0; i < _branches.Length; ++i)
            {
                if (i % 3 == 0)
                {
                    slicedGroup.RandomizeList();
                }


                ClimbingBranch branch = Instantiate(_branches[i], new Vector3(_spawnX, _heightBetweenBanches * i), Quaternion.identity, spawnRoot).GetComponent<ClimbingBranch>();


                // Unsliced branches alternate sides: they are mirrored when flipIt is set, and
                // flipIt then toggles. A sliced branch is mirrored only when flipIt is clear, and
                // flipIt stays as it is, so it lands on the same side as the branch below. Trace
                // from flipIt true: A is mirrored and flipIt clears; sliced B is mirrored; C is
                // not mirrored and flipIt sets.
                if (!slicedGroup[i % 3])
                {
                    if (flipIt)
                    {
                        branch.transform.localScale = new Vector3(-branch.transform.localScale.x, branch.transform.localScale.y, branch.transform.localScale.z);

                    }
                    flipIt = !flipIt;
                }
                else if (!flipIt)
                {
                    branch.transform.localScale = new Vector3(-branch.transform.localScale.x, branch.transform.localScale.y, branch.transform.localScale.z);
                }



                _outPoints.Add(branch.GetTargetLocation() + new Vector3(0f, _nodeHeightOffset, 0f));
                if (_spawnNodes)
                {
                    ClimbingIndicator node = Instantiate(climbingIndicatorPrefab, _outPoints[i], Quaternion.identity, spawnRoot).GetComponent<ClimbingIndicator>();
                    node.Hide();
                    // Every node calls the same NodeTapped, which moves to the next point
                    // whichever node was tapped.
                    node.OnClickedDelegate += NodeTapped;
                    node.touchCamera = touchCamera;
                    _outIndicators.Add(node);

                }
                // The first point is compared with itself and adds nothing; points at heights 0, 4
                // and 8 on one line sum to 8.
                if (previousPoint == Vector3.zero)
                    previousPoint = _outPoints[i];

                totalDistance += Vector3.Distance(previousPoint, _outPoints[i]);
                previousPoint = _outPoints[i];

            }
        }

        protected override void Update()
        {
            base.Update();

            // From 0.15 s after a win, the player is sent each frame toward a point
            // cameraHeightIncrement above the camera.
            if (state == MinigameStates.PostGameDelay && Time.fixedTime > outroJumpDelay)
                character.SetTargetLocation(new Vector3(spawnX, touchCamera.transform.position.y + cameraHeightIncrement, character.transform.position.z));
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            Vector3 cameraTarget = new Vector3(touchCamera.transform.position.x, cameraTargetHeight, touchCamera.transform.position.z);
            // The camera stops once it is within 0.3 units, so it can rest up to 0.3 short of the
            // target.
            if (Vector3.Distance(touchCamera.transform.position, cameraTarget) > 0.3f)
                touchCamera.transform.position = Vector3.MoveTowards(touchCamera.transform.position, cameraTarget, cameraMoveSpeed * Time.deltaTime);

            // monkeyJumpHeight starts at -1, so the first jump targets point 1.
            if (Time.fixedTime > timeOfMonkeyJump && monkeyCharacter.ClimbingState == ClimbingState.AtTarget)
                SetMonkeyJumpHeight(monkeyJumpHeight + 1);
        }

        private void NodeTapped()
        {
            Vector3 target = targetPoints[currentJumpHeight + 1];
            character.SetTargetLocation(target);

            float aspectRatio = (float)Screen.width / (float)Screen.height;
            float cameraHeight = touchCamera.GetComponent<Camera>().orthographicSize * 2;
            // Bounds takes a size, so the box's top is (cameraHeight - 10) / 2 above the camera.
            // An orthographic size of 20 gives a top 15 units up, and a target above that raises
            // the camera by one increment.
            Bounds cameraRect = new Bounds(touchCamera.transform.position, new Vector3(cameraHeight * aspectRatio, cameraHeight - 10f, 0));

            if (target.y > cameraRect.max.y)
                cameraTargetHeight += cameraHeightIncrement;
        }

        private void SetCharacterJumpHeight(int _height)
        {
            currentJumpHeight = _height;

            // With 6 nodes, landing on index 5 leaves index 6 invalid, which wins the game, but
            // only while still InPlay.
            if (nodes.IsValidIndex(currentJumpHeight + 1))
            {
                nodes[Mathf.Clamp(currentJumpHeight + 1, 0, nodes.Count - 1)].Show();
            }
            else
            {
                // _height should equal hieghest node index
                if (state == MinigameStates.InPlay)
                    GameSucceeded();
            }
        }

        private void SetMonkeyJumpHeight(int _height)
        {
            monkeyJumpHeight = _height;

            // Past the monkey's last point nothing is targeted, so the monkey stays put while
            // monkeyJumpHeight keeps rising.
            if (monkeyTargetPoints.IsValidIndex(monkeyJumpHeight + 1))
            {
                monkeyCharacter.SetTargetLocation(monkeyTargetPoints[Mathf.Clamp(monkeyJumpHeight + 1, 0, monkeyTargetPoints.Count - 1)]);
            }
        }

        public override float GetGameTime()
        {
            return totalTime;
        }

        private void GetRandomBranches(ref ClimbingBranch[] _outBranches, uint _number, ClimbingBranch[] _fromPrefabs)
        {
            _outBranches = new ClimbingBranch[_number];
            for (uint i = 0; i < _number; ++i)
            {
                _outBranches[i] = _fromPrefabs.GetRandomInArray();
            }
        }

        public void CharacterLanded()
        {
            SetCharacterJumpHeight(currentJumpHeight + 1);
        }

        public void MonkeyLanded()
        {
            // The next jump waits monkeyDelay plus 0 to 0.7 s from landing.
            timeOfMonkeyJump = Time.fixedTime + monkeyDelay + Random.Range(0f, 0.7f);
        }

        protected override void ShowOutroDefeat()
        {
            base.ShowOutroDefeat();

            touchCamera.transform.position = initialCameraPos;
        }

        protected override void ShowOutroVictory()
        {
            base.ShowOutroVictory();

            touchCamera.transform.position = initialCameraPos;
        }

        protected override void GameSucceeded()
        {
            base.GameSucceeded();
            outroJumpDelay = Time.fixedTime + 0.15f;
        }

        protected override void GameFailed()
        {
            // This is cleared before the base call, so the base failure handling sees no post-game
            // time.
            PostGameTime = 0;
            base.GameFailed();
        }
    }
}
