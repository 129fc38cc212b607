using UnityEngine;

namespace BELMEZA.Minigame
{
	// A bug on the victim. Pressed and pulled pullDistance away while the game is in play, it pops off: it tells the
	// game, then flies away along the pull, spinning and no longer touchable, until it leaves the view. Let go sooner,
	// it springs back.
	public class InsectoidMashBug : MonoBehaviour
	{
		[SerializeField] private float pullDistance = 1f;
		[SerializeField] private float stretch = 0.3f;
		[SerializeField] private float flySpeed = 12f;

		private MinigameInsectoidMash game;
		private Vector3 home;
		private Vector3 grabbedAt;
		private Vector3 flyDirection;
		private Vector3 spin;
		private bool held;

		public bool Popped { get; private set; }

		public void Init(MinigameInsectoidMash game, Transform parent, float x, float y)
		{
			this.game = game;
			transform.SetParent(parent, false);
			transform.localPosition = home = new Vector3(x, y, 0f);
			Popped = false;
		}

		private void OnMouseDown()
		{
			held = !Popped && game.state == MinigameStates.InPlay;
			grabbedAt = Pointer();
		}

		private void OnMouseDrag()
		{
			if (!held)
				return;
			Vector3 pull = Pointer() - grabbedAt;
			transform.localPosition = home + pull * stretch;
			if (pull.magnitude < pullDistance)
				return;
			held = false;
			Popped = true;
			GetComponent<Collider2D>().enabled = false;
			flyDirection = pull.normalized;
			spin = game.GetFlickedBugRotation();
			game.BugPulled(this);
		}

		private void OnMouseUp()
		{
			if (held)
				transform.localPosition = home;
			held = false;
		}

		private void Update()
		{
			if (!Popped)
				return;
			transform.position += flyDirection * flySpeed * Time.deltaTime;
			transform.Rotate(spin * Time.deltaTime);
			if (!Camera.main.CameraContainsPointOrthographic(Vector2.one, transform.position))
				gameObject.SetActive(false);
		}

		private Vector3 Pointer()
		{
			Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			p.z = 0f;
			return p;
		}
	}
}
