using UnityEngine;

// Makes the map camera (the PinchZoom on this object) follow a target: it pans over the target each frame and, for
// Both, zooms the child camera in to trackingZoom while the target moves, until StopTracking.
public class PinchZoomTracking : MonoBehaviour
{
	public enum TrackingType
	{
		PanOnly,
		Both,
	}

	[SerializeField] private float followRate = 4f;
	[SerializeField] private float trackingZoom = 40f;

	private PinchZoom pinchZoom;
	private Transform target;
	private TrackingType trackingType;
	private Vector3 lastTargetPosition;

	public bool IsTracking
	{
		get { return target != null; }
	}

	private void Awake()
	{
		pinchZoom = GetComponent<PinchZoom>();
	}

	public void TrackObject(Transform _target, TrackingType _type)
	{
		target = _target;
		trackingType = _type;
		lastTargetPosition = _target.position;
	}

	public void StopTracking()
	{
		target = null;
	}

	private void Update()
	{
		if (target == null)
			return;
		float t = 1f - Mathf.Exp(-followRate * Time.deltaTime);
		Vector3 p = transform.position;
		transform.position = Vector3.Lerp(p, new Vector3(target.position.x, p.y, target.position.z), t);
		bool moving = target.position != lastTargetPosition;
		lastTargetPosition = target.position;
		if (trackingType == TrackingType.Both && moving)
			pinchZoom.childCamera.fieldOfView = Mathf.Lerp(pinchZoom.childCamera.fieldOfView, trackingZoom, t);
	}
}
