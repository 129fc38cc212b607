/*
 * Runs a win-only rack round in which each limb has its own rotatable circle. Rotation in either
 * direction fills that limb's progress, shown on its fill visual and on its own animator layer.
 * The number of required turns scales with difficulty. A limb that reaches full progress completes
 * and locks its rotator, and the game succeeds once every limb is full.
 */
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    [System.Serializable]
    public class LimbAndRotatorData
    {
        public string AnimLayerName;
        public RotatableCircle Rotator;
        public RackFillVisual FillVisual;

        private float requiredTurns;

        public float Progress { get; private set; }

        /// <summary>
        /// Subscribes to the rotator, so it should run once per limb, because a second call would
        /// add a second handler.
        /// </summary>
        internal void Init(float reqTurns, TouchCamera camera)
        {
            requiredTurns = reqTurns;
            Progress = 0f;
            Rotator.OnRotatedDelegate += OnRotated;
        }

        internal void UpdateAnim(Animator anim)
        {
            int layerIndex = anim.GetLayerIndex(AnimLayerName);
            // Progress is used as the normalised time of the Stretch state on this limb's layer.
            anim.Play("Stretch", layerIndex, Progress);
        }

        private void OnRotated(float amount)
        {
            // Either direction counts. With 2 required turns, 180 degrees adds 0.25.
            Progress += Mathf.Abs(amount) / (360 * requiredTurns);
            FillVisual.SetFillAmount(Progress);
            // Reaching 1 completes the rotator and locks it in the Stuck direction.
            if (Progress >= 1f)
            {
                Rotator.Complete();
                Rotator.RotationDir = RotatableCircle.RotateDirection.Stuck;
            }
        }
    }

    public class MinigameMedievalRack : MiniGame
    {
        [Header("Rack Minigame")]
		    [SerializeField]
		    private TouchCamera touchCamera;
		    [SerializeField]
        private Animator characterAnim;
        [SerializeField]
        private ScaledFloat requiredTurns;

        [Header("Body Data")]
        [SerializeField]
        private LimbAndRotatorData[] bodyData;

        protected override void InitGame()
        {
            base.InitGame();

            requiredTurns.UpdateScaling(GameStateManager.Instance.Difficulty);

            foreach (var limb in bodyData)
            {
    			limb.Init(requiredTurns.CurrentVal, touchCamera);
            }
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            bool gameWon = true;

            foreach(var limb in bodyData)
            {
                // Finished limbs are skipped, so their animation is no longer replayed. The game
                // succeeds only when no limb is below 1.
                if (limb.Progress < 1f)
                {
                    gameWon = false;
                    limb.UpdateAnim(characterAnim);
                }
            }

            if(gameWon)
                GameSucceeded();
        }

        protected override bool TimeUpWasGameWon()
        {
            return false;
        }
    }
}
