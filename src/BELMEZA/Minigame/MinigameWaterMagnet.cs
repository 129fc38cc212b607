/*
 * Sets up a mine minigame. InitGame works out how many mines there are and how far apart they are
 * from the scaled speed, then places them. The character is initialised in the pre-game delay, and
 * the round is won by reaching the end of GetGameTime without PlayerHitMine being called. During
 * play the background's y moves from minBGY to maxBGY as time passes, and the outro methods fire
 * Success or Failed animator triggers.
 */
using BELMEZA.Utility;
using UnityEngine;

namespace BELMEZA.Minigame
{
    public class MinigameWaterMagnet : MiniGame
    {
        [Header("Spawning")]
        [SerializeField]
        private ScaledFloat speed;
        [SerializeField]
        private float mineDelayFromBottom;
        [SerializeField]
        private ScaledFloat firstMineDelay;
        [SerializeField]
        private float minX;
        [SerializeField]
        private float maxX;
        [SerializeField]
        private GameObject minePrefab;
        [SerializeField]
        private Transform spawnTrans;

        private float timeBetweenMines;
        private int numMines;

        [Header("GameObjects")]
        [SerializeField]
        private WaterMagnetCharacter character;
        [SerializeField]
        private Animator chestAnim = null;

        [Header("BackGround")]
        [SerializeField]
        private Transform backGround;
        [SerializeField]
        private float minBGY = 46;
        [SerializeField]
        private float maxBGY = 90;
        

        protected override void InitGame()
        {
            base.InitGame();
            speed.UpdateScaling(GameStateManager.Instance.Difficulty);
            firstMineDelay.UpdateScaling(GameStateManager.Instance.Difficulty);

            // Two mines at difficulty 0 or 1, three at 2 or 3, and four from difficulty 4 up.
            numMines = (int)Mathf.Min(2 + Mathf.Floor(GameStateManager.Instance.Difficulty / 2f), 4);

            // Dividing by speed keeps the vertical gap between mines at about 9.33 units; at speed
            // 2 they are 4.67 s apart.
            timeBetweenMines = (9f + (1 / 3f)) / speed.CurrentVal;
            PlaceMines();
        }

        protected override void OnPreGameDelay()
        {
            base.OnPreGameDelay();
            // Receives the speed scaled in InitGame and the same x bounds that the mine lanes use.
            character.Init(speed.CurrentVal, minX, maxX, this);
        }

        private void PlaceMines()
        {
            var lanes = new System.Collections.Generic.List<int>() { 0, 1, 2, 3 };
            // Four lanes spread over 0.99 of the x range: lane 3 sits at minX plus 0.99 × (maxX −
            // minX).
            float distBetweenPath = (maxX - minX) * 0.33f;

            Vector3 pos;
            for (int i = 0; i < numMines; i++)
            {
                // The lane pool is refilled once fewer than two lanes remain, so the first three
                // mines get distinct lanes and a fourth can use any lane.
                if (lanes.Count < 2)
                {
                    lanes = new System.Collections.Generic.List<int>() { 0, 1, 2, 3 };
                }

                pos = Vector3.zero;
                pos.x = (minX + (lanes.RemoveRandomInList() * distBetweenPath));
                // Mine i sits i gaps up, shifted by mineDelayFromBottom seconds of travel at the
                // current speed.
                pos.y = timeBetweenMines * speed.CurrentVal * i + mineDelayFromBottom * speed.CurrentVal;
                Instantiate(minePrefab, pos, Quaternion.identity, spawnTrans);
            }
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();
            // Elapsed fraction 0 to 1 moves y from minBGY to maxBGY, and z is pinned at 10.
            backGround.localPosition = new Vector3(backGround.position.x, Mathf.Lerp(minBGY, maxBGY, 1 - GetTimeRemainingRatio()), 10);
        }

        public override float GetGameTime()
        {
            // With three mines, speed 2, mineDelayFromBottom 1 and firstMineDelay 0.5, this gives
            // 14 + 1 + 0.5 = 15.5 s.
            return numMines * timeBetweenMines + mineDelayFromBottom + firstMineDelay.CurrentVal;
        }
        
        protected override bool TimeUpWasGameWon()
        {
            return true;
        }

        public override int GetScore()
        {
            return bIsVictory ? GetDefaultScore() : 0;
        }
        
        protected override void ShowOutroVictory()
        {
            chestAnim.SetTrigger("Success");
            character.GetComponent<Animator>().SetTrigger("Success");
        }

        protected override void ShowOutroDefeat()
        {
            character.GetComponent<Animator>().SetTrigger("Failed");
        }

        public void PlayerHitMine(GameObject _mine)
        {
            // The mine is destroyed before the loss is reported.
            Destroy(_mine);
            GameFailed();
        }
    }
}
