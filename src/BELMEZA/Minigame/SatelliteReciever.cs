using UnityEngine;

namespace BELMEZA.Minigame
{
	// A receiver in the chain, with the dish it owns (OwningSatellite): while powered and its dish points (its right,
	// within aimTolerance degrees) at the next receiver, it powers that one; a hidden dish passes nothing on. The player
	// turns a dish by dragging it (through TouchCamera and the dish's DragEventListener): it points at the finger.
	public class SatelliteReciever : MonoBehaviour, IDWDraggable, IDWDragConditionCanDrag
	{
		[SerializeField] private Transform owningSatellite;
		[SerializeField] private SatelliteReciever next;
		[SerializeField] private GameObject poweredLight;
		[SerializeField] private float aimTolerance = 10f;

		public Transform OwningSatellite => owningSatellite;
		public bool Powered { get; set; }

		public bool IsComplete() => Powered && (next == null || Aimed());

		private bool Aimed()
		{
			Vector3 to = next.transform.position - owningSatellite.position;
			return Vector3.Angle(owningSatellite.right, new Vector3(to.x, to.y, 0f)) <= aimTolerance;
		}

		private void Awake()
		{
			if (owningSatellite)
				owningSatellite.GetComponent<DragEventListener>().RegisterDragEventRedirect(gameObject);
		}

		private void LateUpdate()
		{
			if (next && owningSatellite && owningSatellite.gameObject.activeInHierarchy)
				next.Powered = Powered && Aimed();
			poweredLight.SetActive(Powered);
		}

		public bool CanDrag() => owningSatellite.gameObject.activeInHierarchy;
		public void OnDragBegin(Vector3 startPos, TouchCamera dragCamera) => OnDragUpdate(startPos);

		public void OnDragUpdate(Vector3 pos)
		{
			Vector3 d = pos - owningSatellite.position;
			if (d.x * d.x + d.y * d.y > 0.09f)
				owningSatellite.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
		}

		public void OnDragEnd(Vector3 pos) { }
		public bool AutoMove() => false;
		public bool IsSlippy() => false;
	}
}
