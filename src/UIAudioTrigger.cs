/*
 * Plays a caller-named sound, or one of three fixed UI sound names, through AudioController.
 */
using UnityEngine;

public class UIAudioTrigger : MonoBehaviour {

    public void PlayCustom(string audioToPlay)
    {
        AudioController.Play(audioToPlay);
    }

    public void PlaySelect()
    {
        AudioController.Play("UI_Select");
    }

    public void PlayBack()
    {
        AudioController.Play("UI_Back");
    }

    public void PlayPopup()
    {
        AudioController.Play("UI_Popup");
    }
}
