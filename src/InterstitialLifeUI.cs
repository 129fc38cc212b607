using UnityEngine;

// One life frame on the interstitial: alive, or killed (at once, or with its animation and sound).
public class InterstitialLifeUI : MonoBehaviour
{
	public InterstitialLifeDef def { get; private set; }

	[SerializeField] private Animator animator;

	public void Init(InterstitialLifeDef lifeDef)
	{
		def = lifeDef;
		animator.Play("Alive", 0, 0);
	}

	// Already lost before this interstitial.
	public void PlayKilled()
	{
		animator.Play("Killed", 0, 1);
	}

	// Lost in the minigame just played.
	public void Kill()
	{
		animator.Play("Kill", 0, 0);
	}
}
