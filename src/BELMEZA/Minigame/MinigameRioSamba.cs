/*
 * Keeps a random subset of samba feathers, moves each by a small random offset and rotation, and
 * succeeds once every remaining feather reports complete. The number kept scales with difficulty,
 * and the extra feathers are removed from the list and hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using BELMEZA.Utility;

namespace BELMEZA.Minigame
{
    public class MinigameRioSamba : MiniGame
    {
        [SerializeField]
        private ScaledFloat numFeathers;
        [SerializeField]
        private List<SambaFeather> sambaFeathers;
        [SerializeField]
        private float randOffsetX;
        [SerializeField]
        private float randOffsetY;
        [SerializeField]
        private float randRotation;

        protected override void InitGame()
        {
            base.InitGame();

            numFeathers.UpdateScaling(GameStateManager.Instance.Difficulty);

            InitFeathers();
        }

        private void InitFeathers()
        {
            var originalCount = sambaFeathers.Count;
            // A fractional count is rounded up in removals. With 10 feathers and 6.5 wanted, i
            // runs 0 to 3, which removes 4 and keeps 6.
            for (int i = 0; i < originalCount - numFeathers.CurrentVal; ++i)
            {
                var toRemove = sambaFeathers.RemoveRandomInList();
                toRemove.gameObject.SetActive(false);
            }

            for (int i = 0; i < sambaFeathers.Count; ++i)
            {
                // Each offset is uniform within plus or minus half its range around the placed
                // position, and the rotation is about Z only.
                float randX = -(randOffsetX * 0.5f) + Random.Range(0, randOffsetX);
                float randY = -(randOffsetY * 0.5f) + Random.Range(0, randOffsetY);
                float randZ = -(randRotation * 0.5f) + Random.Range(0.0f, randRotation);

                sambaFeathers[i].transform.position += new Vector3(randX, randY, 0f);
                sambaFeathers[i].transform.rotation *= Quaternion.Euler(0f, 0f, randZ);
            }
        }

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            // With no feathers left, the loop is skipped and the game succeeds at once.
            foreach (var f in sambaFeathers)
            {
                if (!f.IsComplete()) return;
            }

            GameSucceeded();
        }
    }
}
