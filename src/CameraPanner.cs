/*
 * Pans the camera across the ground plane by dragging with the primary mouse button, clamping the
 * goal position to a box captured at Start and easing toward it every frame.
 */
using UnityEngine;

public class CameraPanner : MonoBehaviour
{
    [SerializeField] private float panSpeed;
    [SerializeField] private float smoothSpeed;
    [SerializeField] private BoxCollider cameraBounds;

    private Vector3 targetPos;
    private Vector3 lastMousePos;
    private Bounds restrictBounds;

    private void Start()
    {
        targetPos = transform.localPosition;
        restrictBounds = cameraBounds.bounds;
    }

    private void Update()
    {
        // The press frame is skipped because lastMousePos still holds the position from before the
        // press, which would make the camera jump.
        if(Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && !ExtensionMethods.IsOverUI())
        {
            Vector3 mousePos = Input.mousePosition;
            if(mousePos != lastMousePos)
            {
                // Screen motion maps to X and Z inverted: moving the mouse 10 pixels right with
                // panSpeed 0.1 moves the target 1 unit toward negative X.
                targetPos += new Vector3(lastMousePos.x - mousePos.x, 0f, lastMousePos.y - mousePos.y) * panSpeed;
                Debug.Log(targetPos);
                RestrictToBox();
            }
        }

        // smoothSpeed is the share of the remaining distance covered each frame; 0.1 closes 10%
        // per frame.
        transform.position = Vector3.Lerp(transform.position, targetPos, smoothSpeed);
        // The bounds box is put back at the centre captured in Start.
        cameraBounds.transform.position = restrictBounds.center;

        lastMousePos = Input.mousePosition;
    }

    private void RestrictToBox()
    {
        float xMin = restrictBounds.min.x;
        float xMax = restrictBounds.max.x;
        float zMin = restrictBounds.min.z;
        float zMax = restrictBounds.max.z;

        targetPos.x = Mathf.Clamp(targetPos.x, xMin, xMax);
        targetPos.z = Mathf.Clamp(targetPos.z, zMin, zMax);
    }
}
