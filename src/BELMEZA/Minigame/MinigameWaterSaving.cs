/*
 * Sets up swimmers with difficulty-scaled speeds and start offsets, alternating their directions.
 * A swimmer reports a loss through GameFailed(character), and its index picks the defeat animation
 * and the sound. Surviving until time runs out wins.
 */
using UnityEngine;
using UnityEngine.UI;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    //rules:
    //get over flag before hitting the shark
    // i've vastly simplified what to do with this, so swiping is really never necessary, maybe tune speed up if it's too easy
    public class MinigameWaterSaving : MiniGame
    {
        [Header("Water Saving - Hierarchy")]
		[SerializeField] private WaterSavingCharacter[] characters;

		[SerializeField] private float leftFlagPosX = -2;
		[SerializeField] private float rightFlagPosX = 2;

		[Header("Water Saving - Tuning")]
        [SerializeField] private ScaledFloat swimMinOffset = new ScaledFloat(-0.2f, 0.45f, 0.3f);
		[SerializeField] private ScaledFloat swimMaxOffset = new ScaledFloat(-0.45f, 0.5f, 0.45f);
		[SerializeField] private ScaledFloat swimSpeed = new ScaledFloat(0.05f, 0.175f, 0.175f);

        private int defeatAnim;

        protected override void InitGame()
        {
            base.InitGame();
            swimMinOffset.UpdateScaling(GameStateManager.Instance.Difficulty);
			swimMaxOffset.UpdateScaling(GameStateManager.Instance.Difficulty);
			swimSpeed.UpdateScaling(GameStateManager.Instance.Difficulty);
            for (int c = 0; c < characters.Length; ++c)
            {
                // Direction alternates with the parity of frameCount + c, so neighbours swim
                // opposite ways; at frame 10, characters 0, 1 and 2 get +1, -1 and +1.
                float dir = ((Time.frameCount + c) & 0x01) == 0 ? 1 : -1;
                // The offset lies between min and max, because t is in [0, 1], and takes the sign
                // of dir; with min 0.3, max 0.45 and t 0.5 it is 0.375, negated when dir is -1.
                Vector3 startOffset = new Vector3(Mathf.LerpUnclamped(swimMinOffset.CurrentVal, swimMaxOffset.CurrentVal, Random.Range(0.0f, 1.0f)), 0, 0);
                characters[c].Init(this, swimSpeed.CurrentVal * dir, startOffset * dir, leftFlagPosX, rightFlagPosX);
            }
        }

        /// <summary>
        /// The character must be in the array; otherwise an exception is thrown before the base is
        /// called, and the game is not failed.
        /// </summary>
        public void GameFailed(WaterSavingCharacter _character)
        {
            defeatAnim = -1;
            for (int c = 0; c < characters.Length; ++c)
            {
                if (_character == characters[c])
                {
                    defeatAnim = c;
                    break;
                }
            }

            if (defeatAnim < 0)
                throw new UnityException("Couldn't set defeat anim for character matching '" + _character.name + "'");

            base.GameFailed();
        }

        protected override void ShowOutroDefeat()
        {
            base.ShowOutroDefeat();

            // Indices 0 to 2 each play a sound; any other index plays none.
            switch (defeatAnim)
            {
                case 0:
                    AudioController.Play("LifeSaving_Fail_Bird");
                break;
                case 1:
                    AudioController.Play("LifeSaving_Fail");
                break;
                case 2:
                    AudioController.Play("LifeSaving_Fail_Shark");
                break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The same index selects the base defeat animation.
        /// </summary>
        protected override int SelectDefeatAnim() => defeatAnim;

        protected override bool TimeUpWasGameWon( ) => true;

        public override int GetScore() => bIsVictory ? GetDefaultScore( ) : 0;

    }
}
