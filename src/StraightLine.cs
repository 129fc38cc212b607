using UnityEngine;

public class StraightLine : MonoBehaviour
{
    public Transform pointContainer; // The GameObject that is a container for all the required points for the line.
    public bool autoUpdate; // If the line should automatically draw every frame. Can lead to poor performance if point container has many children.
    public bool loop; // Whether the line renderer should connect from the end point back to the origin point.

    public Vector3 offset;

    private LineRenderer lineRenderer;
    private Vector3[] points;

    private void OnEnable()
    {
        UpdatePosition();
    }

    private void Update()
    {
        if (autoUpdate)
            UpdatePosition();
    }

    /// <summary>
    /// Falls back to this object's own transform and LineRenderer when none is assigned.
    /// </summary>
    public void UpdatePosition()
    {
        if (!pointContainer)
            pointContainer = transform;
        if (!lineRenderer)
            lineRenderer = GetComponent<LineRenderer>();

        // Index 0 is the container itself; nested grandchildren are included too, in hierarchy
        // order.
        var allPointsIncludingThis = pointContainer.GetComponentsInChildren<Transform>();
        if (allPointsIncludingThis.Length <= 1) return;

        // Example: a container with 3 child points and loop on gives 4 transforms, so 3 + 1 = 4
        // positions.
        points = new Vector3[(allPointsIncludingThis.Length - 1) + (loop ? 1 : 0)]; //minus is for the first transform parent object which is excluded. and conditional is to either add an extra vector3 if 'loop' is enabled.

        lineRenderer.positionCount = points.Length;

        for (int i = 1; i < allPointsIncludingThis.Length; i++)
        {
            points[i - 1] = allPointsIncludingThis[i].position;
            points[i - 1] += offset;
        }

        if (loop)
        {
            // Closing the loop reuses the first child point, index 1, because index 0 is the
            // container.
            points[points.Length - 1] = allPointsIncludingThis[1].position;
            points[points.Length - 1] += offset;
        }
        lineRenderer.SetPositions(points);
    }
}
