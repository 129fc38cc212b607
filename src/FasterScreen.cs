using UnityEngine;

// The "Faster!" screen between minigames: its animation's FasterFinished event closes it and hands on to the next minigame.
public class FasterScreen : GameStateObject
{
	[SerializeField] private Animator animator;
	[SerializeField] private AnimEventRelay relay;

	private void Awake()
	{
		relay.RegisterCallback(Close, AnimationRelayEvents.FasterFinished);
	}

	public override void Show(System.Action _finishedCallback)
	{
		base.Show(_finishedCallback);
		animator.Play("Faster", 0, 0);
		AudioController.Play("UI_Faster");
	}

	public override void Close()
	{
		gameObject.SetActive(false);
		base.Close();
	}
}
