using UnityEngine;
using UnityEngine.UI;

namespace BELMEZA.Minigame
{
	// A limb's progress bar on the rack: full at 1.
	public class RackFillVisual : MonoBehaviour
	{
		[SerializeField] private Slider fill;

		public void SetFillAmount(float amount)
		{
			fill.value = Mathf.Clamp01(amount);
		}
	}
}
