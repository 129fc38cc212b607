/*
 * Lays out a river crossing with one obstacle per row, each given an x position, an arrival time
 * and a signed speed. The character reports its own death or victory. InitGame picks five obstacle
 * prefabs by difficulty, shuffles and instantiates them, and LayoutObstacles chains the rows. Each
 * row arrives one jump interval after the row below, at its own step of a geometric speed series.
 * The last arrival sets the round length, and the row accessors expose obstacles and row heights.
 */
namespace BELMEZA.Minigame
{
    using System.Collections.Generic;
    using UnityEngine;
    using BELMEZA.Utility;

    public class MinigameOutdoorsRiver : MiniGame
    {
        [HeaderAttribute("River Minigame")]
        [SerializeField]
        private int numSpawns = 5;

        [SerializeField]
        private RiverObstacle crocPrefab;
        [SerializeField]
        private RiverObstacle longLogPrefab;
        [SerializeField]
        private RiverObstacle medLogPrefab;
        [SerializeField]
        private RiverObstacle shortLogPrefab;

        [SerializeField]
        private Transform spawnedObjectRoot;

        [SerializeField]
        private float minSpawnY;
        [SerializeField]
        private float maxSpawnY;

        [SerializeField]
        private float minCrossX;
        [SerializeField]
        private float maxCrossX;

        [SerializeField]
        private RiverPlayer character;

        private RiverObstacle[] riverObstacles;

        // How long it takes to go up by one and accross by one
        [SerializeField]
        private ScaledFloat startSpeed;

        // Time between obstacle jumps (x and y)
        [SerializeField]
        private ScaledFloat jumpIntervalBase;
        [SerializeField]
        private int jumpIntervalRange;

        private float lastObstacleTime;

        public int NumSpawns { get { return numSpawns; } }
        public float HeightPerColumn { get; set; }

        protected override void InitGame()
        {
            base.InitGame();

            character.CharacterDiedDelegate += GameFailed;
            character.CharacterWonDelegate += GameSucceeded;

            startSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
            jumpIntervalBase.UpdateScaling(GameStateManager.Instance.Difficulty);

            // A span from 0 to 10 with 5 spawns gives 2 per row.
            HeightPerColumn = (maxSpawnY - minSpawnY) / NumSpawns;

            riverObstacles = new RiverObstacle[NumSpawns];
            List<RiverObstacle> riverObs = new List<RiverObstacle>();
            GetObstaclesForGame(ref riverObs);
            riverObs.RandomizeList();

            // Only as many obstacles as both the list and NumSpawns allow are created, in shuffled
            // order, so which type sits in which row changes each round.
            for (int i = 0; i < Mathf.Min(riverObs.Count, NumSpawns); ++i)
            {
                riverObstacles[i] = Instantiate(riverObs[i], spawnedObjectRoot);
            }

            LayoutObstacles();
        }

        private void LayoutObstacles()
        {
            if (!riverObstacles.IsValidIndex(0))
                return;

            // Speeds grow by 1.5 per row, so a start of 2 gives 2, 3, 4.5, 6.75 and 10.125. Each
            // step is removed when used, so every row gets a different one.
            List<float> speedSteps = new List<float>(NumSpawns);
            speedSteps.Add(startSpeed.CurrentVal);
            for (int i = 1; i < NumSpawns; ++i)
            {
                speedSteps.Add(speedSteps[i - 1] * 1.5f);
            }

            float previousLoc = 0;
            float prevTime = 3f;

            float speed;
            // Row 0 sits at x 0, arrives at 3 s and uses the slowest speed; these seed previousLoc
            // and prevTime.
            riverObstacles[0].SetTargetAtTime(this, 0, 0f, 3f, speedSteps[0]);
            speedSteps.RemoveAt(0);

            for (int i = 1; i < riverObstacles.Length; ++i)
            {
                float direction = ExtensionMethods.RandomBool() ? 1 : -1;

                // This is integer division: a base of 3.7 with a range of 2 gives a segment of 1.
                // Random.Range(0, 2) returns 0 or 1, so the interval is 3.7 or 4.7. A range of
                // zero makes the division throw.
                int intervalSegment = ((int)jumpIntervalBase.CurrentVal) / jumpIntervalRange;
                float yInterval = jumpIntervalBase.CurrentVal + (Random.Range(0, jumpIntervalRange) * intervalSegment);
                float xInterval = yInterval;

                float arriveTime = prevTime + xInterval;

                // Row 1 always takes the slowest remaining step, and later rows take any remaining
                // one.
                int speedStepIndex = i < 2 ? 0 : Random.Range(0, speedSteps.Count);
                speed = speedSteps[speedStepIndex];
                speedSteps.RemoveAt(speedStepIndex);
                float travelSpeed = speed * direction;

                float travelDistance = xInterval * travelSpeed;

                float colArriveLocation = previousLoc + travelDistance;

                // Example: from x 0 with an interval of 4 and a speed of 3 the row would arrive at
                // 12. If maxCrossX is 10, the direction reverses and it arrives at -12 instead.
                // The reversed value is not checked again.
                if (colArriveLocation > maxCrossX || colArriveLocation < minCrossX)
                {
                    direction *= -1;
                    travelSpeed = speed * direction;
                    travelDistance = xInterval * travelSpeed;
                    colArriveLocation = previousLoc + travelDistance;
                }

                riverObstacles[i].SetTargetAtTime(this, i, colArriveLocation, arriveTime, travelSpeed);

                previousLoc = colArriveLocation;
                prevTime = arriveTime;
                lastObstacleTime = prevTime;
            }
        }

        public override float GetGameTime()
        {
            // This is one second after the last arrival; with a single obstacle the loop never
            // runs and the result is 1.
            return lastObstacleTime + 1;
        }

        public RiverObstacle GetObstacleInRow(int row)
        {
            if (riverObstacles.IsValidIndex(row))
            {
                return riverObstacles[row];
            }

            return null;
        }

        public float GetRowHeight(int row)
        {
            // The fraction is row / NumSpawns, so row 2 of 5 lerps at 0.4.
            return ExtensionMethods.ExtendedLerp(minSpawnY, maxSpawnY, (float)row / (float)NumSpawns);
        }

        public float GetRowHeightFromBottom(int row)
        {
            return ExtensionMethods.ExtendedLerp(minSpawnY, maxSpawnY, (float)row / (float)NumSpawns) - minSpawnY;
        }

        private void GetObstaclesForGame(ref List<RiverObstacle> riverObs)
        {
            float difficulty = GameStateManager.Instance.Difficulty;

            // Every band holds one croc and five obstacles in all, and higher bands trade long
            // logs for medium and short ones. Entries are appended without clearing the list.
            if (difficulty < 2f)
            {
                riverObs.Add(crocPrefab);
                riverObs.Add(longLogPrefab);
                riverObs.Add(longLogPrefab);
                riverObs.Add(longLogPrefab);
                riverObs.Add(medLogPrefab);
            }
            else if (difficulty < 4f)
            {
                riverObs.Add(crocPrefab);
                riverObs.Add(longLogPrefab);
                riverObs.Add(longLogPrefab);
                riverObs.Add(medLogPrefab);
                riverObs.Add(shortLogPrefab);
            }
            else if (difficulty < 6f)
            {
                riverObs.Add(crocPrefab);
                riverObs.Add(longLogPrefab);
                riverObs.Add(medLogPrefab);
                riverObs.Add(shortLogPrefab);
                riverObs.Add(shortLogPrefab);
            }
            else if (difficulty < 8f)
            {
                riverObs.Add(crocPrefab);
                riverObs.Add(medLogPrefab);
                riverObs.Add(medLogPrefab);
                riverObs.Add(shortLogPrefab);
                riverObs.Add(shortLogPrefab);
            }
            else
            {
                riverObs.Add(crocPrefab);
                riverObs.Add(medLogPrefab);
                riverObs.Add(shortLogPrefab);
                riverObs.Add(shortLogPrefab);
                riverObs.Add(shortLogPrefab);
            }
        }
    }
}
