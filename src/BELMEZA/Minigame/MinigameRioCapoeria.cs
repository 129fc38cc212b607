/*
 * Runs a timed ring-tap round. The music track and animation speed are chosen by difficulty, then
 * a single indicator is shown up to jumpCount times, each after ringDelay. A successful tap plays
 * the jump and schedules the next ring. A fail or timeout sets a flag that UpdateGamePlay turns
 * into a lost game on its next call. Reaching the time limit counts as a win.
 */
namespace BELMEZA.Minigame
{
    using UnityEngine;
    using BELMEZA.Utility;

    public class MinigameRioCapoeria : MiniGame
    {
        [SerializeField]
        private Animator gameAnim;
        [SerializeField]
        private KumbayaIndicator indicator;

        [SerializeField]
        private ScaledFloat ringDelay;
        [SerializeField]
        private ScaledFloat ringTime;

        [SerializeField]
        private string[] musicArray;
        [SerializeField]
        private TouchCamera touchCamera;

        private int trackIndex;
        private float clickTime;
        private float extraTime;
        private float playbackSpeedFactor;


        float timeOfNextRing;
        float jumpCount;
        float currentCount;
        bool failed;

        protected override void InitGame()
        {
            base.InitGame();

            ringDelay.UpdateScaling(GameStateManager.Instance.Difficulty);
            ringTime.UpdateScaling(GameStateManager.Instance.Difficulty);

            // Difficulty 8 or below gives 2/15 s, 12 gives 1/15 s and 16 gives 0.
            clickTime = (4f - Mathf.Max(GameStateManager.Instance.Difficulty / 4f, 2f)) / 15f;
            // Difficulty 0 gives 4/15 s, 1 gives 2/15 s and 2 or more gives 0.
            extraTime = (4f - Mathf.Min(GameStateManager.Instance.Difficulty * 2f, 4f)) / 15f;

            int musicLength = musicArray.Length;
            trackIndex = Mathf.Min((int)GameStateManager.Instance.Difficulty, musicLength - 1);
            AudioController.Play(musicArray[trackIndex]);
            // trackIndex stays below musicLength, so the factor never reaches its upper value:
            // with 4 tracks at difficulty 2 it lerps at 0.5, about 1.28.
            playbackSpeedFactor = Mathf.Lerp(1f, 1.55555555f, (float)trackIndex / musicLength);

            gameAnim.speed = playbackSpeedFactor;

            // This gives 2 rings below difficulty 2, 3 below difficulty 4 and 4 from difficulty 4
            // up.
            jumpCount = 2 + Mathf.Min(Mathf.FloorToInt(GameStateManager.Instance.Difficulty / 2), 2);




            indicator.touchCamera = touchCamera;
            indicator.OnSuccessDelegate += OnSuccessTap;
            indicator.OnFailDelegate += OnFailTap;
            indicator.OnTimedOutDelegate += OnFailTap;
        }

        public override float GetGameTime()
        {
            return (ringDelay.CurrentVal + ringTime.CurrentVal + clickTime + extraTime + 17f / 30f) * jumpCount;
        }



        protected override void StartGame()
        {
            base.StartGame();

            gameAnim.Play("Idle", 0, 0.1f);

            timeOfNextRing = Time.fixedTime + ringDelay.CurrentVal;
        }



        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // failed is never cleared, so this branch repeats on every later call.
            if (failed)
            {
                gameAnim.SetBool("Failed", true);
                GameFailed();
                return;
            }

            // A ring shows only when the previous one has ended, its delay has passed and rings
            // remain. timeOfNextRing only moves at start and on success.
            if (!indicator.IsCountingDown && Time.fixedTime > timeOfNextRing && currentCount < jumpCount)
            {
                ShowIndicator();
            }
        }

        private void OnDestroy()
        {
            AudioController.Stop(musicArray[trackIndex]);
        }

        public void ShowIndicator()
        {
            currentCount++;

            indicator.Show(ringTime.CurrentVal, clickTime, extraTime);
        }

        protected override bool TimeUpWasGameWon()
        {
            return true;
        }

        private void OnSuccessTap(KumbayaIndicator indicator)
        {
            gameAnim.SetTrigger("Jump");
            AudioController.Play("Capoeira_Jump");
            AudioController.Play("Capoeira_Attack");
            AudioController.Play("UI_Select");

            timeOfNextRing = Time.fixedTime + ringDelay.CurrentVal;
        }

        private void OnFailTap(KumbayaIndicator indicator)
        {
            failed = true;
        }

        public override int GetScore()
        {
            return bIsVictory ? GetDefaultScore() : 0;
        }
    }
}
