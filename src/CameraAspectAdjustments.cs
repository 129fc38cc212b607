/*
 * When the object wakes, picks an orthographic size for childCamera from the screen's aspect
 * ratio: below 1.35 it uses orthoSize43, above 2.1 it uses orthoSize189, and otherwise the camera
 * keeps its own size.
 */
using UnityEngine;

public class CameraAspectAdjustments : MonoBehaviour
{
    [Header("Hierarchy")]
    [SerializeField]
    private Camera childCamera;

    [Header("4:3 iPad (0 = ignored)")]
    [SerializeField]
    private float orthoSize43;

    [Header("18:9+ iPhoneX/S8 (0 = ignored)")]
    [SerializeField]
    private float orthoSize189;

    /// <summary>
    /// Static, so it is computed once and shared by every instance; 0 means not yet computed.
    /// </summary>
    private static float aspectRatio = 0;

    private void Awake()
    {
        // Calculate for aspect ratio
        if (aspectRatio == 0)
        {
            float realWidth, realHeight;

            // Calc the AR
            if (Screen.width > Screen.height)
            {
                realWidth = Screen.width;
                realHeight = Screen.height;
            }
            else
            {
                realHeight = Screen.width;
                realWidth = Screen.height;
            }

            // Long side over short side, so portrait and landscape give the same ratio.
            aspectRatio = realWidth / realHeight;
        }


        // Use the aspect ratio to actually set
        if (orthoSize43 != 0 && aspectRatio < 1.35f)
        {
            // 4:3 gives 1.33 and lands here; 16:9 gives 1.78 and matches neither branch; 19.5:9
            // gives about 2.17. A size of zero skips its branch.
            childCamera.orthographicSize = orthoSize43;
        }
        else if (orthoSize189 != 0 && aspectRatio > 2.1f)
        {
            childCamera.orthographicSize = orthoSize189;
        }
    }
}
