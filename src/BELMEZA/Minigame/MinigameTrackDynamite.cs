/*
 * Wins as soon as the player's arm comes within batonPassDist of the other arm, measured in world
 * space; nothing here fails the game.
 */
using BELMEZA.Minigame;
using UnityEngine;

namespace BELMEZA.Minigame
{
    public class MinigameTrackDynamite: MiniGame
    {

        [SerializeField] private Transform playerArm;
        [SerializeField] private Transform otherArm;
        [SerializeField] private float batonPassDist;

        public override void UpdateGamePlay()
        {
            base.UpdateGamePlay();

            if (Vector3.Distance(playerArm.position, otherArm.position) <= batonPassDist)
            {
                GameSucceeded();
            }
        }
    }
}
