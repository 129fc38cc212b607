/*
 * Runs a tilt-steered slalom. InitGame lays out rows of obstacles on a ten-column grid under
 * spawnTrans, and StartGame sets each obstacle's ConstantMove speed, so they only travel once play
 * begins. Each frame device tilt slides the character along x, and a 2D trigger enter fails the
 * round, whether it arrives on this object or is relayed to PlayerTriggerEvent. GetGameTime is the
 * time the farthest row needs to cover its spawn distance, plus one second. On a win, OutroUpdate
 * slides the character back to its start and then shows the success animation.
 */
using BELMEZA.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace BELMEZA.Minigame
{

    public class MinigameWinterSlalem : MiniGame
    {

        [SerializeField]
        private ScaledFloat moveSpeed = new ScaledFloat(7, 10);

        [SerializeField]
        private ScaledFloat characterMoveSpeed = new ScaledFloat(13, 20);

        [SerializeField]
        private float outroVictoryLerpTime = 1;

        [Header("Spawning")]
        [SerializeField]
        private float minSpawnX = -10;
        [SerializeField]
        private float maxSpawnX = 10;
        [SerializeField]
        private bool drawColumns = false;

        [Header("Obstacles")]
        [SerializeField]
        private ObstacleData[] skiObstacles;

        /// <summary>
        /// Number of columns a row must fill before CreateObstacles moves on; it is compared as a
        /// float.
        /// </summary>
        [SerializeField]
        private ScaledFloat occupiedColumns = new ScaledFloat(1, 4, 5);

        [Header("Character")]
        [SerializeField]
        private Animator characterAnim;
        [SerializeField]
        private Transform spawnTrans;

        [SerializeField]
        private ScaledFloat spawnInterval = new ScaledFloat(1, 0.5f, 1f/6);
        /// <summary>
        /// Reset to 10 in InitGame; OnDrawGizmos also reads this field.
        /// </summary>
        private int numColumns = 10;
        /// <summary>
        /// Set in InitGame: 2 rows at difficulty 0 or 1, rising to 4 from difficulty 4.
        /// </summary>
        private int numRows = 0;
        private float columnWidth = 0;

        private bool showingVictoryAnim = false;

        private float timeGameEnded = 0;
        private Vector3 endPos = Vector3.zero;
        private Vector3 startPos = Vector3.zero;

        [System.Serializable]
        private class ObstacleData
        {
            public int NumOccupiedColumns;
            public GameObject Prefab;
        }

        private List<ConstantMove> spawnedObstacles;

        protected override void InitGame()
        {
            base.InitGame();
            spawnedObstacles = new List<ConstantMove>();

            characterMoveSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
            moveSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
            occupiedColumns.UpdateScaling(GameStateManager.Instance.Difficulty);
            spawnInterval.UpdateScaling(GameStateManager.Instance.Difficulty);

            numColumns = 10;
            numRows = (int)Mathf.Min(2 + Mathf.Floor(GameStateManager.Instance.Difficulty / 2f), 4);

            // A spawn range of -10 to 10 gives columns 2 units wide.
            columnWidth = (maxSpawnX - minSpawnX) / numColumns;

            // Runs after the scaling above, because obstacle rows are spaced using spawnInterval
            // and moveSpeed.
            CreateObstacles();
            // The point the character slides back to in the victory outro.
            startPos = characterAnim.transform.position;
        }

        protected override void StartGame()
        {
            base.StartGame();

            for (int i = 0; i < spawnedObstacles.Count; ++i)
            {
                // Obstacles stay still until this point.
                spawnedObstacles[i].MoveSpeed = moveSpeed.CurrentVal;
            }
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // Move character based on accelerometer
            Vector3 characterMove = Vector3.zero;
            characterMove = Vector3.right * Input.acceleration.x * (characterMoveSpeed.CurrentVal) * Time.deltaTime;
            characterMove.z = 0;
            characterAnim.transform.position += characterMove;
            // Clamped by ClampVectorToScreen2D with a margin of Vector2.one * 2.
            characterAnim.transform.position = characterAnim.transform.position.ClampVectorToScreen2D(Vector2.one * 2);
        }

        /// <summary>
        /// Matches the signature of CollisionEventRelay.TriggerEvent2D, so it can be bound there;
        /// Stay and Exit are ignored.
        /// </summary>
        public void PlayerTriggerEvent(Collider2D _collider, CollisionOverlapType _type)
        {
            if (_type == CollisionOverlapType.Enter)
            {
                GameFailed();
            }
        }

        public override float GetGameTime()
        {
            // The last row spawns numRows × interval × moveSpeed away, so at moveSpeed it needs
            // numRows × interval seconds; with 0.5 s and 3 rows the game lasts 2.5 s.
            return spawnInterval.CurrentVal * numRows + 1;
        }

        public override void OutroUpdate()
        {
            base.OutroUpdate();

            // Move the character forward
            if (bIsVictory && !showingVictoryAnim)
            {
                // Normalized slide progress. Vector3.Lerp clamps it, and the branch below ends the
                // slide once it reaches 1.
                float timeSinceStart = (Time.fixedTime - timeGameEnded) / outroVictoryLerpTime;
                characterAnim.transform.position = Vector3.Lerp(endPos, startPos, timeSinceStart);

                if (timeSinceStart >= 1)
                {
                    successAnims[0].SetActive(true);
                    characterAnim.gameObject.SetActive(false);
                    // Guards the block, so the success animation and BindUpNotifies run only once.
                    showingVictoryAnim = true;

                    BindUpNotifies();
                }
            }
        }

        protected override void ShowOutroVictory()
        {
            // Records when and where the slide back starts, for OutroUpdate.
            timeGameEnded = Time.fixedTime;
            endPos = characterAnim.transform.position;
        }

        protected override void ShowOutroDefeat()
        {
            characterAnim.SetTrigger("Fail");
        }

        private void CreateObstacles()
        {
            bool playedSkiDown = false;
            // The middle column, 5 of 10.
            int skiDownColumn = numColumns / 2;

            // Rows start at 1, so no obstacle is placed on spawnTrans's own row.
            for (int i = 1; i < numRows + 1; ++i)
            {
                int currentColumnsSpawned = 0;

                // Each row gets a fresh column list, so obstacles in one row never block another
                // row.
                List<bool> columns = new List<bool>();
                for (int c = 0; c < numColumns; ++c)
                {
                    columns.Add(true);
                }

                // Loop until we reach the desired number of occupied columns
                while (currentColumnsSpawned < occupiedColumns.CurrentVal)
                {
                    // Reshuffled on every attempt, so a different obstacle may be tried first.
                    skiObstacles.Randomize();
                    int randomColumn = Random.Range(0, columns.Count);

                    // Force an obstacle to be placed in the skiDown spot if it's the last row
                    if (i == numRows && !playedSkiDown)
                    {
                        // Only forced if no earlier row has already filled the middle column.
                        randomColumn = skiDownColumn;
                    }

                    // Loop through selecting an obstacle until we find one that can be placed
                    for (int j = 0; j < skiObstacles.Length; ++j)
                    {
                        // The first obstacle in shuffled order that fits is placed and its width
                        // is added to the count, so a wide obstacle can meet the target alone. If
                        // none fits, the while loop picks another random column.
                        GameObject skiObstacle = PlaceObstacle(skiObstacles[j], randomColumn, i, ref columns);
                        if (skiObstacle)
                        {
                            ConstantMove constantMove = skiObstacle.GetComponent<ConstantMove>();
                            spawnedObstacles.Add(constantMove);

                            // Set by any row that fills the middle column.
                            if (!columns[skiDownColumn])
                            {
                                playedSkiDown = true;
                            }

                            // Tick up our counter by however many columns our obstacle took up
                            currentColumnsSpawned += skiObstacles[j].NumOccupiedColumns;

                            // Break out once we spawn something in a row so we don't get multiple obstacles per row
                            break;
                        }
                    }
                }
            }
        }

        private GameObject PlaceObstacle(ObstacleData _obstacle, int _inColumn, int _inRow, ref List<bool> _columns)
        {
            if (!CanObstacleFit(_obstacle, _inColumn, ref _columns))
            {
                return null;
            }

            // Left edge of the column: column 3, with 2-unit columns starting at -10, gives x =
            // -4.
            float xPos = minSpawnX + (columnWidth * _inColumn);
            // Row 2 with interval 0.5 and speed 8 gives y = -8.
            float yPos = -_inRow * (spawnInterval.CurrentVal * moveSpeed.CurrentVal);
            GameObject skiObstacle = Instantiate(_obstacle.Prefab, new Vector3(xPos, yPos, 0), Quaternion.identity, spawnTrans);

            // Marks every column the obstacle spans as taken.
            for (int i = 0; i < _obstacle.NumOccupiedColumns; ++i)
            {
                _columns[_inColumn + i] = false;
            }

            return skiObstacle;
        }

        private bool CanObstacleFit(ObstacleData _obstacle, int _inColumn, ref List<bool> _columns)
        {
            // Not a valid column index
            if (_obstacle.NumOccupiedColumns > _columns.Count - _inColumn)
            {
                // Rejects obstacles that would run past the last column: a 3-wide obstacle at
                // column 8 of 10 needs 3 columns but only 2 remain.
                return false;
            }

            // Check for obstruction in the occupied columns
            for (int i = _inColumn; i < _inColumn + _obstacle.NumOccupiedColumns; ++i)
            {
                if (!_columns[i])
                {
                    return false;
                }
            }

            return true;
        }

        private void OnDrawGizmos()
        {
            if (!drawColumns) { return; }

            // Computed locally, so the lines can be drawn in the editor before InitGame sets the
            // field.
            float columnWidth = (maxSpawnX - minSpawnX) / numColumns;

            // numColumns + 1 lines, so both outer edges are drawn.
            for (int i = 0; i < numColumns + 1; ++i)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(new Vector3(minSpawnX + (columnWidth * i), 10, 0), new Vector3(minSpawnX + (columnWidth * i), -10, 0));
            }
        }

        protected override bool TimeUpWasGameWon()
        {
            return true;
        }

        public override int GetScore()
        {
            return bIsVictory ? GetDefaultScore() : 0;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Any trigger entering this object's own collider also fails the round.
            GameFailed();
        }
    }
}
