using UnityEngine;

// One car of the map train, placed on the train's path spline at currentDist (0..1 of its length). The leader
// advances at the train's speed; a follower keeps its separation (world units) behind the car it follows.
public class TrainSegment : MonoBehaviour
{
	public GameObject TrainArt;
	public float currentDist;

	[SerializeField] private Spline path;

	private TrainSegment follow;
	private float separation;

	public void SetFollowSegment(TrainSegment _follow, float _separation)
	{
		follow = _follow;
		separation = _separation;
	}

	public void SetDistance(float _dist)
	{
		currentDist = Mathf.Clamp01(_dist);
		Place();
	}

	public void UpdateDistance(float _speed)
	{
		float length = path.Length;
		if (length <= 0f)
			return;
		if (follow == null)
			currentDist = Mathf.Min(currentDist + _speed * Time.deltaTime / length, 1f);
		else
			currentDist = Mathf.Max(follow.currentDist - separation / length, 0f);
		Place();
	}

	private void Place()
	{
		transform.position = path.GetPositionOnSpline(currentDist);
		Vector3 tangent = path.GetTangentToSpline(currentDist);
		if (tangent != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(tangent, Vector3.up);
	}
}
