/*
 * Shakes the transform's local position along a given direction for shakeDuration seconds. Init
 * records the rest position and starts the timer; LateUpdate offsets the position each frame and
 * restores it when time is up.
 */
using UnityEngine;

public class DirectionalCameraShake : MonoBehaviour
{
    [SerializeField]
    private float shakeDuration = 0.1f;
    [SerializeField]
    private float shakeSpeed = 10.0f;
    [SerializeField]
    private float numberOfShakes = 8.0f;

    private float shakeAmountHorizontal;
    private float shakeAmountVertical;

    private Vector3 shakeOffset = Vector3.zero;
    private Vector3 startPosition = Vector3.zero;
    /// <summary>
    /// -1 means idle; 0 or more is the number of seconds into the current shake.
    /// </summary>
    private float shakeTimeTracker = -1;

    private Transform cachedTransform;

    /// <summary>
    /// Looks up the transform on first access and reuses it afterwards.
    /// </summary>
    private Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }

    }

    public void Init(Vector3 _dir)
    {
        // A call made while a shake is running is ignored rather than restarting it.
        if (shakeTimeTracker != -1) { return; }
        startPosition = CachedTransform.localPosition;

        shakeAmountHorizontal = _dir.x;
        shakeAmountVertical = _dir.y;

        shakeTimeTracker = 0;
    }

    private void LateUpdate()
    {
        if (shakeTimeTracker != -1)
        {
            shakeTimeTracker += Time.deltaTime;

            // Done shaking, reset camera to it's original position
            if (shakeTimeTracker > shakeDuration)
            {
                shakeTimeTracker = -1;
                shakeOffset = Vector3.zero;
                // Restoring startPosition removes the last offset.
                CachedTransform.localPosition = startPosition;
            }
            else
            {
                if (shakeAmountHorizontal != 0)
                {
                    // PingPong swings between 0 and duration/numberOfShakes. With the defaults
                    // that is 0.1/8 = 0.0125, so dir.x 1 and speed 10 peak at 0.125 units, for
                    // four back-and-forth cycles on the positive side of the direction.
                    shakeOffset.x = Mathf.PingPong(shakeTimeTracker, shakeDuration / numberOfShakes) * shakeAmountHorizontal * shakeSpeed;
                }

                if (shakeAmountVertical != 0)
                {
                    shakeOffset.y = Mathf.PingPong(shakeTimeTracker, shakeDuration / numberOfShakes) * shakeAmountVertical * shakeSpeed;
                }

                CachedTransform.localPosition = startPosition + shakeOffset;
            }
        }
    }
}
