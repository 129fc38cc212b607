/*
 * Runs a chase minigame. InitGame places the tea and the character at one randomly chosen spawn
 * pair, scales the tea's speed by difficulty, and gives each object the other's transform. Every
 * gameplay frame the game is won once the two are within captureDist, and running out of time is
 * not a win.
 */
using UnityEngine;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MinigameSpaceTea : MiniGame
    {

        [Header("Space Tea Minigame")]
        [SerializeField]
        private SpaceTea spaceTea;
        [SerializeField]
        private SpaceTeaCharacter spaceTeaCharacter;

        [SerializeField]
        private float beanAcceleration;
        [SerializeField]
        private float beanMaxVelocity;
        
        [SerializeField]
        private ScaledFloat teaAcceleration;
        [SerializeField]
        private ScaledFloat teaMaxVelocity;
        [SerializeField]
        private float captureDist;

        [SerializeField]
        private TouchCamera touchCamera;

        /// <summary>
        /// One paired set of start positions, so each layout fixes where both objects begin
        /// relative to each other.
        /// </summary>
        [System.Serializable]
        private class SpawnLocation
        {
            public Vector3 beanPos = Vector3.zero;
            public Vector3 teaPos = Vector3.zero;
        }

        [SerializeField]
        private SpawnLocation[] spawnLocs;

        protected override void InitGame()
        {
            base.InitGame();

            // Positions are set before either Init call, so both objects start from the chosen
            // spawn.
            SpawnLocation spawnLoc = spawnLocs.GetRandomInArray();
            spaceTeaCharacter.transform.position = spawnLoc.beanPos;
            spaceTea.transform.position = spawnLoc.teaPos;

            // UpdateScaling must run before CurrentVal is read below. Only the tea's values scale;
            // the character gets fixed values.
            teaAcceleration.UpdateScaling(GameStateManager.Instance.Difficulty);
            teaMaxVelocity.UpdateScaling(GameStateManager.Instance.Difficulty);

            spaceTea.Init(teaAcceleration.CurrentVal, teaMaxVelocity.CurrentVal, spaceTeaCharacter.transform, touchCamera.GetComponent<Camera>());
            spaceTeaCharacter.Init(beanAcceleration, beanMaxVelocity, spaceTea.transform);
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            if (Vector3.Distance(spaceTea.transform.position, spaceTeaCharacter.transform.position) <= captureDist)
            {
                GameSucceeded();
            }
        }

        /// <summary>
        /// Returns false, so reaching the time limit without a capture does not count as a win.
        /// </summary>
        protected override bool TimeUpWasGameWon()
        {
            return false;
        }
    }
}
