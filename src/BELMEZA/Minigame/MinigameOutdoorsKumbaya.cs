/*
 * Runs a rhythm round in which tap indicators appear at fixed times after the start, each paired
 * by array index with an animator. InitGame hides every indicator, wires its success, fail and
 * timeout events, and builds the tap schedule from the difficulty. UpdateGamePlay takes times off
 * the schedule and shows a random hidden indicator. That indicator's events then drive the
 * matching animator's TapStart, Tap and Fail parameters. Misses only play sound and animation, and
 * reaching the time limit counts as a win.
 */
namespace BELMEZA.Minigame
{
    using System.Collections.Generic;
    using UnityEngine;
    using BELMEZA.Utility;

    public class MinigameOutdoorsKumbaya : MiniGame
    {
        [HeaderAttribute("Kumbaya Minigame")]
        [SerializeField]
        private Animator[] bunyipAnimators;
        [SerializeField]
        private KumbayaIndicator[] indicators;
        [SerializeField]
        private TouchCamera touchCamera;

        [SerializeField]
        private ScaledFloat totalIndicatorTime;
        [SerializeField]
        private ScaledFloat clickableTime;

        private List<float> tapTimes;

        protected override void InitGame()
        {
            base.InitGame();

            foreach (var indicator in indicators)
            {
                indicator.gameObject.SetActive(false);
                indicator.OnSuccessDelegate += OnIndicatorSuccess;
                indicator.OnFailDelegate += OnIndicatorFailed;
                indicator.OnTimedOutDelegate += OnIndicatorTimedOut;
                indicator.touchCamera = touchCamera;
            }

            tapTimes = new List<float>();
            // GetTapTimes clears and refills the list.
            GetTapTimes(ref tapTimes);

            totalIndicatorTime.UpdateScaling(GameStateManager.Instance.Difficulty);
            clickableTime.UpdateScaling(GameStateManager.Instance.Difficulty);
        }



        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // The times are in ascending order, so only the head is checked. At most one indicator
            // spawns per frame, so two times due in the same frame are spread over two frames.
            if (tapTimes.Count > 0 && TimeSinceGameStarted > tapTimes[0])
            {
                SpawnRandomIndicator();
                // The time is removed even when no indicator was shown, so that beat is skipped.
                tapTimes.RemoveAt(0);
            }
        }

        private void SpawnRandomIndicator()
        {
            List<KumbayaIndicator> deactivatedIndicators = new List<KumbayaIndicator>();
            foreach (var indicator in indicators)
            {
                if (!indicator.gameObject.activeInHierarchy)
                {
                    deactivatedIndicators.Add(indicator);
                }
            }

            KumbayaIndicator toShow = deactivatedIndicators.GetRandomInList();
            // Unity's object-to-bool check is false for a missing object, so nothing is shown when
            // no indicator comes back.
            if (toShow)
            {
                toShow.Show(totalIndicatorTime.CurrentVal, clickableTime.CurrentVal, 0.1f);
                OnIndicatorStarted(toShow);
            }
        }

        private void OnIndicatorStarted(KumbayaIndicator indicator)
        {
            int indx = System.Array.IndexOf(indicators, indicator);
            // IndexOf gives -1 for an indicator not in the array, and IsValidIndex rejects that as
            // well as indexes past the animator array.
            if (bunyipAnimators.IsValidIndex(indx))
            {
                bunyipAnimators[indx].SetBool("TapStart", true);
            }
        }

        private void OnIndicatorSuccess(KumbayaIndicator indicator)
        {
            int indx = System.Array.IndexOf(indicators, indicator);
            if (bunyipAnimators.IsValidIndex(indx))
            {
                bunyipAnimators[indx].SetTrigger("Tap");
                bunyipAnimators[indx].SetBool("TapStart", false);
            }
        }

        private void OnIndicatorFailed(KumbayaIndicator indicator)
        {
            int indx = System.Array.IndexOf(indicators, indicator);
            if (bunyipAnimators.IsValidIndex(indx))
            {
                // Indicator 0 plays the guitar sound and every other index plays the drum, exactly
                // as on timeout.
                if (indx == 0)
                {
                    AudioController.Play("Kumbaya_BadGuitar");
                }
                else
                {
                    AudioController.Play("Kumbaya_Drum");
                }
                bunyipAnimators[indx].SetBool("Fail", true);
                bunyipAnimators[indx].SetBool("TapStart", false);
            }
        }

        private void OnIndicatorTimedOut(KumbayaIndicator indicator)
        {
            int indx = System.Array.IndexOf(indicators, indicator);
            if (bunyipAnimators.IsValidIndex(indx))
            {
                if (indx == 0)
                {
                    AudioController.Play("Kumbaya_BadGuitar");
                }
                else
                {
                    AudioController.Play("Kumbaya_Drum");
                }
                bunyipAnimators[indx].SetBool("Fail", true);
                bunyipAnimators[indx].SetBool("TapStart", false);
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

        private void GetTapTimes(ref List<float> times)
        {
            times.Clear();

            // Difficulty up to 1 gives 4 taps, up to 3 gives 5, up to 5 gives 6 and above that 8,
            // all between 3 and 8 s after the start.
            if (GameStateManager.Instance.Difficulty <= 1f)
            {
                times.Add(3f);
                times.Add(4f);
                times.Add(7f);
                times.Add(8f);
            }
            else if (GameStateManager.Instance.Difficulty <= 3f)
            {
                times.Add(3f);
                times.Add(4f);
                times.Add(5f);
                times.Add(7f);
                times.Add(8f);
            }
            else if (GameStateManager.Instance.Difficulty <= 5f)
            {
                times.Add(3f);
                times.Add(3.5f);
                times.Add(4f);
                times.Add(7f);
                times.Add(7.5f);
                times.Add(8f);
            }
            else
            {
                times.Add(3f);
                times.Add(3.5f);
                times.Add(4f);
                times.Add(5f);
                times.Add(5.266667f);
                times.Add(7f);
                times.Add(7.5f);
                times.Add(8f);
            }
        }
    }
}
