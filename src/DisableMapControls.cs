/*
 * While this object is enabled, the train is paused and overworld and pinch-zoom input are
 * blocked; disabling it undoes each step.
 */
using UnityEngine;

public class DisableMapControls : MonoBehaviour
{
	private void OnEnable()
	{
		OverworldLogic.PauseTrain();
		OverworldLogic.TryBlockInput();

		if (PinchZoom.Instance != null)
		{
			PinchZoom.Instance.BlockInput();
		}
	}

	private void OnDisable()
	{
		OverworldLogic.ResumeTrain();
		OverworldLogic.TryUnblockInput();

		if (PinchZoom.Instance != null)
		{
			PinchZoom.Instance.UnblockInput();
		}
	}
}
