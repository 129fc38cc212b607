/*
 * Runs a cow-abduction minigame. At init a difficulty-based number of cows is dealt at random
 * across beams, and each beam keeps a queue of its cows. After an intro delay, and then every
 * cowInterval seconds, the first beam whose head cow is free-range starts abducting it. Cows
 * report back through CowFinished, which removes them from their queue, or CowDied, which fails
 * the game. Beams are switched on in the first Update after the pre-game delay begins and switched
 * off when the post-game delay starts. Surviving until time runs out counts as a win.
 */
using System.Collections.Generic;
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MinigameSpaceCowAbduction : MiniGame
    {
        [SerializeField] private ScaledFloat beamTime;
        [SerializeField] private ScaledFloat cowInterval;
        [SerializeField] private ScaledFloat introTime;

        [SerializeField] private List<BeamCowQueue> beamQueue;
        [SerializeField] private TouchCamera touchCamera;

        private int numCows;
        private float timeToAbductNext;

        [SerializeField] private float beamDropTime = 1.0f;
        private bool turnOnBeams = false;

        protected override void InitGame()
        {
            base.InitGame();
            introTime.UpdateScaling(GameStateManager.Instance.Difficulty);

            // The count is 2 + difficulty/2, truncated and capped at 5; difficulty 3 gives 3.5,
            // which becomes 3, and difficulty 6 or more gives 5.
            numCows = (int)Mathf.Min(2f + (GameStateManager.Instance.Difficulty / 2f), 5f);
            InitCows(numCows);

            beamTime.UpdateScaling(GameStateManager.Instance.Difficulty);
            cowInterval.UpdateScaling(GameStateManager.Instance.Difficulty);
        }
        protected override void Update() {
            base.Update();

            // The flag is set in OnPreGameDelay and cleared after one pass, so each beam is turned
            // on and initialised with the beam and drop times only once per game.
            if (turnOnBeams) {
                for (int b = 0; b < beamQueue.Count; ++b) {
                    beamQueue[b].beam.TurnOn();
                    beamQueue[b].beam.Init(beamTime.CurrentVal, beamDropTime);
                }

                turnOnBeams = false;
            }
        }

        protected override void OnPreGameDelay()
        {
            base.OnPreGameDelay();
            turnOnBeams = true;
        }

        /// <summary>
        /// Hides every authored cow and builds an empty queue for each beam, then deals cows out.
        /// The index pool refills only when it is empty, so every beam gets one cow before any beam
        /// gets a second; 5 cows over 3 beams give 2, 2 and 1 in some order.
        /// </summary>
        private void InitCows(int _numCows)
        {
            //store references
            List<BeamCowQueue> newBeamQueue = new List<BeamCowQueue>();

            //add to cow store
            for (int b = 0; b < beamQueue.Count; ++b)
            {
                for (int c = 0; c < beamQueue[b].cows.Count; ++c)
                    beamQueue[b].cows[c].gameObject.SetActive(false);

                BeamCowQueue newCowQueue = new BeamCowQueue();
                newCowQueue.beam = beamQueue[b].beam;
                newCowQueue.cows = new List<SpaceAbductionCow>();
                newBeamQueue.Add(newCowQueue);
            }

            //add more cows at random
            List<int> avaliableIndices = new List<int>();
            for (int c = 0; c < _numCows; ++c)
            {
                if (avaliableIndices.Count <= 0)
                {
                    //refresh
                    for (int i = 0; i < newBeamQueue.Count; ++i)
                        avaliableIndices.Add(i);
                }

                //add
                int index = avaliableIndices.RemoveRandomInList();
                // The cow is drawn from the chosen beam's authored list and enabled, then added to
                // that beam's new queue, so cows stay with the beam they were authored under.
                SpaceAbductionCow cow = beamQueue[index].cows.RemoveRandomInList();
                cow.gameObject.SetActive(true);
                newBeamQueue[index].cows.Add(cow);
            }

            //replace store
            beamQueue = newBeamQueue;
        }

        protected override void StartGame()
        {
            base.StartGame();
            // The first abduction waits introTime after start; fixedTime is used here and in
            // UpdateGamePlay alike.
            timeToAbductNext = Time.fixedTime + introTime.CurrentVal;
        }

        public override float GetGameTime() {
            // Time is the intro, plus one interval between each pair of cows, plus one beam
            // duration, plus 2 seconds; intro 2, 3 cows, interval 1.5 and beam 3 give 2 + 3 + 3 +
            // 2 = 10.
            float totalTime = introTime.CurrentVal + (numCows - 1) * (cowInterval.CurrentVal) + beamTime.CurrentVal + 2.0f;
            return totalTime;
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // The next check is scheduled one interval later, even when no beam had an eligible
            // cow.
            if (Time.fixedTime > timeToAbductNext)
            {
                CheckToAbduct();
                timeToAbductNext = cowInterval.CurrentVal + Time.fixedTime;
            }

            // When the timer reaches zero, the post-game time is extended to cover the beam drop.
            if (miniGameTimeRemaining <= 0f)
                GameTimeRanOut();
        }

        private void CheckToAbduct()
        {
            // It stops at the first match, so at most one abduction starts per interval.
            for (int i = 0; i < beamQueue.Count; ++i)
            {
                if (beamQueue[i].cows.IsValidIndex(0) && beamQueue[i].cows[0].State == SpaceAbductionCow.Status.Freerange)
                {
                    beamQueue[i].cows[0].Abduct(this, beamQueue[i].beam);
                    return;
                }
            }
        }

        public void CowFinished(SpaceAbductionCow _cow)
        {
            for (int i = 0; i < beamQueue.Count; ++i)
            {
                // The head is removed only if it is the cow that reported; other queues are left
                // alone.
                if (beamQueue[i].cows.IsValidIndex(0) && beamQueue[i].cows[0] == _cow)
                    beamQueue[i].cows.RemoveAt(0);
            }
        }

        public void CowDied(SpaceAbductionCow _cow)
        {
            // The death of any cow loses the game.
            GameFailed();
        }

        private void GameTimeRanOut()
        {
            PostGameTime = beamDropTime + 1.0f;
        }

        protected override void OnPostGameDelay(bool success)
        {
            base.OnPostGameDelay(success);
            // Any drag in progress is ended and every beam is switched off as the post-game delay
            // starts.
            touchCamera.EndCurrentDrag();

            for (int b = 0; b < beamQueue.Count; ++b)
                beamQueue[b].beam.TurnOff();
        }

        protected override bool TimeUpWasGameWon()
        {
            // Surviving until time runs out is a win.
            return true;
        }

        public override int GetScore()
        {
            // Score is given only for a victory.
            return bIsVictory ? GetDefaultScore() : 0;
        }

        
        /// <summary>
        /// Pairs a beam with its ordered cows, where index 0 is the next cow to be abducted.
        /// </summary>
        [System.Serializable]
        private class BeamCowQueue {
            public SpaceAbductionBeam beam;
            public List<SpaceAbductionCow> cows;
        }
    }
}
