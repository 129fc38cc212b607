using BELMEZA.Utility;
using UnityEngine;

namespace BELMEZA.Minigame
{
	// Something in the parachute sky: a player who comes within PushRadius is knocked away at PushPower, which follows
	// the difficulty (the minigame reads it but does not scale it).
	public class ParachuteObstacle : MonoBehaviour
	{
		[SerializeField] private float pushRadius = 1f;
		[SerializeField] private ScaledFloat pushPower = new ScaledFloat(4f, 6f);

		public float PushRadius => pushRadius;
		public ScaledFloat PushPower => pushPower;

		private void Awake()
		{
			pushPower.UpdateScaling(GameStateManager.Instance.Difficulty);
		}
	}
}
