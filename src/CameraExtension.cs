/*
 * Finds the camera on the object tagged UICamera and caches it in a static field, falling back to
 * Camera.main with a warning when none is found.
 */
using UnityEngine;

public static class CameraExtension
{
    public static Camera uiCamera = null;
    
    public static Camera GetUICamera(this Camera camera)
    {
        // The camera this is called on is not read; Unity's null check also treats a destroyed
        // cached camera as missing and searches again.
        if (uiCamera != null)
        {
            return uiCamera;
        }

        GameObject uiCameraGo = GameObject.FindWithTag("UICamera");
        
        if (uiCameraGo != null)
        {
            uiCamera = uiCameraGo.GetComponent<Camera>();

            if (uiCamera != null)
            {
                return uiCamera;
            }
        }

        Debug.LogWarning("Camera tagged 'UICamera' does not exist, tag UI Camera correctly. Returning Main Camera instead.");
        
        return Camera.main;
    }
}
