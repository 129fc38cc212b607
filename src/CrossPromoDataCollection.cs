/*
 * Filters a list of promoted games down to the ones usable on the running app and platform, and
 * opens the right store or tracking link for one of them. Data rebuilds the filtered list on every
 * access, so DataAmount and each index read filter again, and each result is a fresh list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Video;

[CreateAssetMenu(fileName = "CrossPromoData", menuName = "CrossPromoData")]
public class CrossPromoDataCollection : ScriptableObject
{
    [SerializeField]
    List<CrossPromoData> promoDatas;
    public List<CrossPromoData> Data { get { return CurrentDataPool(); } }

    public int DataAmount { get { return Data.Count; } }

    /// <summary>
    /// An entry is dropped when the device is Android and the entry is not flagged for Android,
    /// when either of its bundle IDs equals this app's identifier, or when its URL for the current
    /// platform is empty.
    /// </summary>
    private List<CrossPromoData> CurrentDataPool()
    {
        List<CrossPromoData> currentData = new List<CrossPromoData>();

        // Entries are removed from this copy while the loop walks promoDatas, so the loop indices
        // stay valid.
        currentData = promoDatas.GetRange(0, promoDatas.Count);

        for (int i = 0; i < promoDatas.Count; i++)
        {
            if(isAndroid(promoDatas[i]) && !promoDatas[i].isAndroid)
            {
                currentData.Remove(promoDatas[i]);
            }

            else if (Application.identifier == promoDatas[i].bundleID || Application.identifier == promoDatas[i].bundleIDAndroid )
            {
                currentData.Remove(promoDatas[i]);
            }

            else if (string.IsNullOrEmpty(isAndroid(promoDatas[i]) ? promoDatas[i].gameUrlAndroid : promoDatas[i].gameUrl))
            {
                currentData.Remove(promoDatas[i]);
            }
        }

        // Returns null rather than an empty list when every entry is filtered out.
        if(currentData.Count < 1)
        {
            Debug.LogError("No Games Available for cross promo");
            return null;
        }

        return currentData;
    }

    /// <summary>
    /// A tracking link whose bundle ID matches this app wins; otherwise the platform's plain game
    /// URL is opened.
    /// </summary>
    public void OpenURL(CrossPromoData _data)
    {
        if(_data.tenjinLinks.Length > 0)
        {
            for (int i = 0; i < _data.tenjinLinks.Length; i++)
            {
                if(Application.identifier == _data.tenjinLinks[i].bundleID || Application.identifier == _data.tenjinLinks[i].bundleIDAndroid)
                {
                    Application.OpenURL(_data.tenjinLinks[i].tenjinURL);
                    return;
                }
            }
        }

        if (!isAndroid(_data))
        {
            Application.OpenURL(_data.gameUrl);
        }
        else
        {
            Application.OpenURL(_data.gameUrlAndroid);
        }
    }

    /// <summary>
    /// Checks only the running platform; the entry passed in is not read.
    /// </summary>
    public bool isAndroid(CrossPromoData _data)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return true;
        }

        return false;
    }
}

[System.Serializable]
public class CrossPromoData
{
    public string bundleID;

    public string gameUrl;

    public VideoClip iconClip;

    public Sprite panelImage;

    [Header("Android Settings")]
    public bool isAndroid;
    public string gameUrlAndroid;
    public string bundleIDAndroid;

    [Header("Tenjin Settings")]
    public TenjinLink[] tenjinLinks;

    [System.Serializable]
    public struct TenjinLink
    {
        public string bundleID;
        public string bundleIDAndroid;
        public string tenjinURL;
    }
}
