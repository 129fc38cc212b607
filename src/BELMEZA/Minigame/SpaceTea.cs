using UnityEngine;

namespace BELMEZA.Minigame
{
	// The floating cup of tea: while a finger is down it flies toward the finger; left alone it drifts away from the
	// bean (its target). Its speed is capped and it stays inside the camera's view.
	public class SpaceTea : MonoBehaviour
	{
		private float acceleration, maxVelocity;
		private Transform target;
		private Camera cam;
		private Vector3 velocity;

		public void Init(float acceleration, float maxVelocity, Transform target, Camera cam)
		{
			this.acceleration = acceleration;
			this.maxVelocity = maxVelocity;
			this.target = target;
			this.cam = cam;
		}

		private void Update()
		{
			if (!cam)
				return;
			Vector3 p = transform.position, goal = cam.ScreenToWorldPoint(Input.mousePosition);
			Vector3 dir = Input.GetMouseButton(0) && !ExtensionMethods.IsOverUI() ? goal - p : p - target.position;
			dir.z = 0f;
			velocity = Vector3.ClampMagnitude(velocity + dir.normalized * acceleration * Time.deltaTime, maxVelocity);
			p += velocity * Time.deltaTime;
			float h = cam.orthographicSize - 0.5f, w = cam.orthographicSize * cam.aspect - 0.5f;
			Vector3 c = cam.transform.position;
			transform.position = new Vector3(Mathf.Clamp(p.x, c.x - w, c.x + w), Mathf.Clamp(p.y, c.y - h, c.y + h), p.z);
		}
	}
}
