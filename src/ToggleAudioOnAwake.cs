/*
 * On Awake, resets the audio mute setting to its default when a GameStateManager instance exists.
 */
using UnityEngine;

public class ToggleAudioOnAwake : MonoBehaviour
{
    void Awake()
    {
        if (GameStateManager.Instance != null)
        {
            GameStateManager.ResetAudioMutedToDefault();
        }
    }

    private void Start()
    {
    }

    void Update()
    {
    }
}
