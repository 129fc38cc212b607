/*
 * Minigame event hub and its two event structs, dispatched and heard like GameObserver's.
 */
using UnityEngine;

public class MinigameObserver : BaseObserver<IMinigameEvent>
{
	public struct PluckFeather : IMinigameEvent
	{
		public BELMEZA.Minigame.PluckableObject feather;
	}

	public struct SpinWheelOfMisfortune : IMinigameEvent
	{
		public BELMEZA.Minigame.MinigameWheelOfMisfortune.WOMPrizes prize;
		public bool success;
	}
}
