using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

// Small helpers the game calls on collections, cameras and the pointer.
public static class ExtensionMethods
{
	// False for a null collection too.
	public static bool IsValidIndex<T>(this IList<T> list, int index) => list != null && index >= 0 && index < list.Count;

	// Shuffles in place (Fisher-Yates).
	public static void Randomize<T>(this T[] array)
	{
		for (int i = array.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T item = array[i];
			array[i] = array[j];
			array[j] = item;
		}
	}

	// True while the touch (or the mouse, without touches) is over an active UI element.
	public static bool IsOverUI()
	{
		EventSystem events = EventSystem.current;
		if (events == null)
			return false;
		return Input.touchCount > 0 ? events.IsPointerOverGameObject(Input.GetTouch(0).fingerId) : events.IsPointerOverGameObject();
	}

	// Whether an orthographic camera's view, grown by buffer (shrunk when negative), holds the point.
	public static bool CameraContainsPointOrthographic(this Camera camera, Vector2 buffer, Vector3 point)
	{
		Vector3 centre = camera.transform.position;
		return Mathf.Abs(point.x - centre.x) <= camera.orthographicSize * camera.aspect + buffer.x
			&& Mathf.Abs(point.y - centre.y) <= camera.orthographicSize + buffer.y;
	}

	// Clamps x and y into an orthographic camera's view (the main camera's by default) shrunk by margin.
	public static Vector3 ClampVectorToScreen2D(this Vector3 point, Vector2 margin, Camera camera = null)
	{
		if (camera == null)
			camera = Camera.main;
		Vector3 centre = camera.transform.position;
		float halfWidth = camera.orthographicSize * camera.aspect - margin.x, halfHeight = camera.orthographicSize - margin.y;
		point.x = Mathf.Clamp(point.x, centre.x - halfWidth, centre.x + halfWidth);
		point.y = Mathf.Clamp(point.y, centre.y - halfHeight, centre.y + halfHeight);
		return point;
	}

	// Removes a random element and returns it.
	public static T RemoveRandomInList<T>(this List<T> list)
	{
		int index = Random.Range(0, list.Count);
		T item = list[index];
		list.RemoveAt(index);
		return item;
	}

	// The signed z angle from b to a in degrees, in (-180, 180].
	public static float DeltaZRotation(this Quaternion a, Quaternion b) => Mathf.DeltaAngle(b.eulerAngles.z, a.eulerAngles.z);

	public static bool RandomBool() => Random.Range(0, 2) == 1;

	// Unclamped: t outside 0..1 goes past a or b.
	public static float ExtendedLerp(float a, float b, float t) => a + (b - a) * t;

	// A random item; default (null) for an empty list.
	public static T GetRandomInList<T>(this List<T> list) => list.Count > 0 ? list[Random.Range(0, list.Count)] : default(T);

	public static T GetRandomInArray<T>(this T[] array) => array[Random.Range(0, array.Length)];

	// Shuffles in place (Fisher-Yates).
	public static void RandomizeList<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
