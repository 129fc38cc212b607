using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
	// The heat bar: a yellow zone SafeWidth wide centred on the value, and the pointer. Its label draws the bar
	// ('=' the zone, '|' the pointer).
	public class MarshmallowIndicator : MonoBehaviour
	{
		[SerializeField] private float safeWidth = 0.3f;
		[SerializeField] private Text bar;

		private float zone = 0.5f, pointer = 0.5f;

		public float SafeWidth => safeWidth;
		public bool IsIndicatorInYellow => Mathf.Abs(pointer - zone) <= safeWidth / 2f;

		public void SetValue(float v)
		{
			zone = v;
			Draw();
		}

		public void SetIndicator(float v)
		{
			pointer = v;
			Draw();
		}

		private void Draw()
		{
			var c = new char[21];
			for (int i = 0; i < c.Length; i++)
				c[i] = Mathf.Abs(i / 20f - zone) <= safeWidth / 2f ? '=' : '-';
			c[Mathf.RoundToInt(Mathf.Clamp01(pointer) * 20f)] = '|';
			bar.text = new string(c);
		}
	}
}
