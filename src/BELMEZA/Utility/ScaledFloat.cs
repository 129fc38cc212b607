using System;
using UnityEngine;

namespace BELMEZA.Utility
{
	// A tuning value that follows the difficulty: fromVal at difficulty 0, toVal at difficulty 4 (GameStateManager's
	// curve), kept between fromVal and limitVal beyond that. It reads fromVal until it is first scaled.
	[Serializable]
	public class ScaledFloat
	{
		public float fromVal;
		public float toVal;
		public float limitVal;
		[NonSerialized] private float current;
		[NonSerialized] private bool scaled;

		public ScaledFloat() { }
		public ScaledFloat(float from, float to) : this(from, to, to) { }
		public ScaledFloat(float from, float to, float limit)
		{
			fromVal = from;
			toVal = to;
			limitVal = limit;
		}

		public float CurrentVal => scaled ? current : fromVal;

		public void UpdateScaling(float difficulty)
		{
			float value = GameStateManager.ScaleDifficulty(fromVal, toVal, difficulty);
			current = Mathf.Clamp(value, Mathf.Min(fromVal, limitVal), Mathf.Max(fromVal, limitVal));
			scaled = true;
		}
	}
}
