/*
 * Handles the videos button: it opens a video channel page and dispatches a VisitVideos game
 * event.
 */
using System.Collections.Generic;
using UnityEngine;

// this is just the video button now
public class MapSettings : MonoBehaviour
{


    /// <summary>
    /// With this returning false, the press always takes the else branch and opens the web page.
    /// </summary>
    private bool CanOpenVideosBillboard()
    {
	    return false;
    }

    public void SettingsVideosPressed()
    {
	    Dictionary<string, object> parms = new Dictionary<string, object>();
	    if (CanOpenVideosBillboard())
	    {
		    // open billboard
		    parms.Add("billboard", true);
	    }
	    else
	    {
		    parms.Add("billboard", false);
		    Application.OpenURL("https://www.youtube.com/user/ExampleChannel/videos");
	    }

	    Observers.game.Dispatch<GameObserver.VisitVideos>(new GameObserver.VisitVideos());
    }
}
