/*
 * Pauses a particle system pauseTime seconds after the component is enabled and, when
 * pauseDuration is positive, resumes it pauseDuration seconds later, timed by Time.fixedTime.
 */
using UnityEngine;

public class PFXPauseResume : MonoBehaviour
{
    [SerializeField] private ParticleSystem pfxToPause;
    [SerializeField] private bool pauseChildren = true;
    [SerializeField] private float pauseTime = 1;
    [SerializeField] private float pauseDuration = 3;

    private float timeToPause;
	private float timeToUnpause;

    private void OnEnable()
    {
        timeToPause = Time.fixedTime + pauseTime;
    }

    private void Update()
    {
        // Zero marks a timer as spent; e.g. enabled at 2 with defaults, it pauses after 3 and
        // plays again after 6.
        if (timeToPause != 0 && Time.fixedTime > timeToPause)
        {
            pfxToPause.Pause(pauseChildren);
            timeToPause = 0;
            if (pauseDuration > 0)
            {
                timeToUnpause = Time.fixedTime + pauseDuration;
            }
		}
        else if (timeToUnpause != 0 && Time.fixedTime > timeToUnpause)
        {
            pfxToPause.Play(pauseChildren);
            timeToUnpause = 0;
        }
    }
}
