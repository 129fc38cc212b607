/*
 * Plays its sound each time the object enters the main camera's view (widened by visibleBuffer)
 * and, if stopWhenOffScreen is set, stops it on leaving. It also stops the sound when disabled or
 * destroyed, provided AudioController still exists.
 */
using UnityEngine;

public class PlaySoundOnAppear : MonoBehaviour
{
    [SerializeField]
    private string sound;

    [SerializeField]
    private Vector2 visibleBuffer;

    [SerializeField]
    private bool stopWhenOffScreen;

    private bool wasOnScreenLastFrame;

    void OnDisable()
    {
        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            AudioController.Stop(sound);
    }

    void Update()
    {
        bool onScreen = Camera.main.CameraContainsPointOrthographic(visibleBuffer, transform.position);
        // wasOnScreenLastFrame starts false, so an object that is already visible plays on its
        // first Update.
        if (onScreen && !wasOnScreenLastFrame)
        {
            AudioController.Play(sound);
        }
        if (stopWhenOffScreen && !onScreen && wasOnScreenLastFrame)
        {
            AudioController.Stop(sound);
        }
        wasOnScreenLastFrame = onScreen;
    }

    void OnDestroy()
    {
        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            AudioController.Stop(sound);
    }
}
