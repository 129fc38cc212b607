using UnityEngine;

// The map camera's mover: one finger drags the map, two fingers pinch the child camera's field of view between
// minZoom and maxZoom (most zoomed out). The camera is kept over the map: the ground it sees (y = 0) stays inside
// bounds (x/z), so fully zoomed out it shows the whole map.
public class PinchZoom : MonoBehaviour
{
	public static PinchZoom Instance;

	public Camera childCamera;
	public float minZoom = 30f;
	public float maxZoom = 60f;
	[SerializeField] private Rect bounds = new Rect(-10f, -10f, 20f, 20f);

	private int blockInputRef;
	private bool dragging;
	private Vector3 lastPointer;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void BlockInput()
	{
		++blockInputRef;
		dragging = false;
	}

	public void UnblockInput()
	{
		blockInputRef = Mathf.Max(blockInputRef - 1, 0);
	}

	// World units of ground per screen pixel at the current zoom.
	private float GroundPerPixel()
	{
		return 2f * childCamera.transform.position.y * Mathf.Tan(childCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) / Screen.height;
	}

	private void Update()
	{
		if (blockInputRef > 0)
			return;
		if (Input.touchCount >= 2)
		{
			Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
			float before = Vector2.Distance(a.position - a.deltaPosition, b.position - b.deltaPosition);
			float now = Vector2.Distance(a.position, b.position);
			if (now > 0f)
				childCamera.fieldOfView = Mathf.Clamp(childCamera.fieldOfView * before / now, minZoom, maxZoom);
			dragging = false;
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			dragging = !ExtensionMethods.IsOverUI();
			lastPointer = Input.mousePosition;
		}
		else if (dragging && Input.GetMouseButton(0))
		{
			Vector3 delta = Input.mousePosition - lastPointer;
			transform.position -= new Vector3(delta.x, 0f, delta.y) * GroundPerPixel();
			lastPointer = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0))
			dragging = false;
	}

	private void LateUpdate()
	{
		float halfHeight = GroundPerPixel() * Screen.height * 0.5f;
		float halfWidth = halfHeight * childCamera.aspect;
		Vector3 p = transform.position;
		p.x = ClampCentre(p.x, bounds.xMin + halfWidth, bounds.xMax - halfWidth);
		p.z = ClampCentre(p.z, bounds.yMin + halfHeight, bounds.yMax - halfHeight);
		transform.position = p;
	}

	// Clamped into [min, max], or the middle when the view is wider than the range.
	private static float ClampCentre(float v, float min, float max)
	{
		return min > max ? (min + max) * 0.5f : Mathf.Clamp(v, min, max);
	}
}
