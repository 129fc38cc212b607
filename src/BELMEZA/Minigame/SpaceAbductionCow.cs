using UnityEngine;

namespace BELMEZA.Minigame
{
	// A cow: abducted, it rises in its beam and is lost when it reaches the saucer. The player drags it (through
	// TouchCamera, the finger carries it); let go outside the beam it drops back to the ground, saved. The beam keeps
	// pulling while the cow is held inside it.
	public class SpaceAbductionCow : MonoBehaviour, IDWDraggable, IDWDragConditionCanDrag
	{
		public enum Status
		{
			Freerange,
			Abducted,
			Saved,
			Dead,
		}

		private MinigameSpaceCowAbduction game;
		private SpaceAbductionBeam beam;
		private float groundY, time;
		private bool held;

		public Status State { get; private set; }

		public void Abduct(MinigameSpaceCowAbduction game, SpaceAbductionBeam beam)
		{
			this.game = game;
			this.beam = beam;
			groundY = transform.position.y;
			State = Status.Abducted;
		}

		private void Update()
		{
			if (State != Status.Abducted || held && !beam.Holds(transform.position))
				return;
			time += Time.deltaTime;
			if (!held)
				transform.position = new Vector3(beam.transform.position.x, Mathf.Lerp(groundY, beam.transform.position.y, time / beam.BeamTime), transform.position.z);
			if (time < beam.BeamTime)
				return;
			State = Status.Dead;
			gameObject.SetActive(false);
			game.CowDied(this);
		}

		public bool CanDrag() => State == Status.Abducted;
		public void OnDragBegin(Vector3 startPos, TouchCamera dragCamera) => held = true;
		public void OnDragUpdate(Vector3 pos) { }

		public void OnDragEnd(Vector3 pos)
		{
			held = false;
			if (State != Status.Abducted || beam.Holds(transform.position))
				return;
			State = Status.Saved;
			transform.position = new Vector3(transform.position.x, groundY, transform.position.z);
			game.CowFinished(this);
		}

		public bool AutoMove() => true;
		public bool IsSlippy() => false;
	}
}
