/*
 * Plays named sounds through AudioController on request, optionally only while the object is
 * inside the main camera's view widened by visibleBuffer. It remembers the last sound started so
 * OnDestroy can stop it.
 */
using UnityEngine;

public class PlaySoundNotify : MonoBehaviour {

    [SerializeField]
    private Vector2 visibleBuffer;

    [SerializeField]
    private bool onlyPlayWhenVisible = true;

    string playingSound = string.Empty;

    public void TriggerSound(string sound)
    {
        // Equivalent to !onlyPlayWhenVisible || visible; the camera test runs only when the flag
        // is set.
        if ((onlyPlayWhenVisible && Camera.main.CameraContainsPointOrthographic(visibleBuffer, transform.position)) || !onlyPlayWhenVisible)
        {
            AudioController.Play(sound);
            playingSound = sound;
        }
    }

    public void TriggerSoundStop(string sound)
    {
        AudioController.Stop(sound);
        if (sound == playingSound)
            playingSound = string.Empty;
    }

    void OnDestroy()
    {
        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            AudioController.Stop(playingSound);
    }
}
