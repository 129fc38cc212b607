/*
 * Runs a round in which salmon leap at random x positions on configured heights. A salmon is taken
 * from a pool after an initial delay and then at a fixed interval. UpdateGamePlay spawns and
 * initializes each one, and the salmon report back through OnTapSalmon, RecycleSalmon and
 * SalmonEscaped. Any escape fails the game, and surviving to the time limit wins.
 */
namespace BELMEZA.Minigame
{
    using BELMEZA.Utility;
    using UnityEngine;

    public class MinigameOutdoorsSalmon : MiniGame
    {
        [HeaderAttribute("Salmon Minigame")]
        [SerializeField]
        private Transform gameplayParent;
        [SerializeField]
        private GameObject salmonPrefab;
        [SerializeField]
        private float salmonSpawnMinX = -2f;
        [SerializeField]
        private float salmonSpawnMaxX = 2f;
        public TouchCamera touchCamera;
        [SerializeField]
        private SpawnHeight[] salmonSpawnHeights;

        [HeaderAttribute("Salmon Game Balancing")]
        [SerializeField]
        private ScaledFloat initialDelay = new ScaledFloat(2.5f, 2f / 3f, 1f / 3f);
        [SerializeField]
        private ScaledFloat delayBetweenSalmon = new ScaledFloat(1.5f, 0.5f, 1f / 3f);
        [SerializeField]
        private ScaledFloat delayRandomRange = new ScaledFloat(0.5f, 4f / 15f, 1f / 6f);
        [SerializeField]
        private ScaledFloat jumpDuration = new ScaledFloat(1.5f, 5f / 6f, 2f / 5f);

        private RecycleStack recycleStackSalmon = new RecycleStack();

        public int numSalmonTaps { get; private set; }

        private float nextSpawnTime;
        private float totalGameTime;

        protected override void InitGame()
        {
            base.InitGame();

            jumpDuration.UpdateScaling(GameStateManager.Instance.Difficulty);

            initialDelay.UpdateScaling(GameStateManager.Instance.Difficulty);
            // UpdateGamePlay compares it with the time since play started.
            nextSpawnTime = initialDelay.CurrentVal;
            // There are at least 6 spawns: difficulty 8 gives 3 + 4 = 7, and difficulty 6 or less
            // gives 6. This count only sizes the time limit; the spawning itself is not limited by
            // it.
            float numSpawns = Mathf.Max(3f + GameStateManager.Instance.Difficulty * 0.5f, 6f);

            delayBetweenSalmon.UpdateScaling(GameStateManager.Instance.Difficulty);
            // The random part draws between delayRandomRange's fromVal and toVal, and that
            // ScaledFloat gets no UpdateScaling call.
            float totalSpawnDelay = numSpawns * delayBetweenSalmon.CurrentVal + Random.Range(delayRandomRange.fromVal, delayRandomRange.toVal);

            // initialDelay is not part of this sum.
            totalGameTime = totalSpawnDelay + 0.15f;
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            if (TimeSinceGameStarted > nextSpawnTime)
            {
                // An integer Random.Range excludes the length, so any index it returns is valid.
                SpawnHeight spawnHeight = salmonSpawnHeights[Random.Range(0, salmonSpawnHeights.Length)];

                // Spawns follow at the fixed scaled delay, with no random part here.
                nextSpawnTime = TimeSinceGameStarted + delayBetweenSalmon.CurrentVal;

                GameObject newSalmon = recycleStackSalmon.RetrieveOrCreate(salmonPrefab, autoEnable: true);
                Helpers.ParentAndResetTransform(newSalmon.transform, gameplayParent);
                newSalmon.transform.localPosition = new Vector3(Random.Range(salmonSpawnMinX, salmonSpawnMaxX), spawnHeight.yPos, 0f);

                Salmon newSalmonComp = newSalmon.GetComponent<Salmon>();

                if (newSalmonComp == null)
                {
                    // Every pooled object comes from salmonPrefab, so a prefab without a Salmon
                    // component throws on the first spawn.
                    throw new UnityException("Could not find Salmon component attached to '" + salmonPrefab.name + "'");
                }

                newSalmonComp.Init(this, jumpDuration.CurrentVal, spawnHeight.sortingLayer);

                AudioController.Play("Salmon_Leap");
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

        public override float GetGameTime()
        {
            return totalGameTime;
        }

        public void OnTapSalmon(GameObject _gameObj)
        {
            numSalmonTaps++;
        }

        public void RecycleSalmon(GameObject _gameObj)
        {
            // The leap sound stops whenever any salmon is recycled.
            AudioController.Stop("Salmon_Leap");
            recycleStackSalmon.Recycle(_gameObj);
        }

        public void SalmonEscaped(GameObject _gameObj)
        {
            RecycleSalmon(_gameObj);
            GameFailed();
        }

        [System.Serializable]
        public class SpawnHeight
        {
            public float yPos;
            public int sortingLayer;
        }
    }
}
