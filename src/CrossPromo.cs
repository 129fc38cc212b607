using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(VideoPlayer))]
public class CrossPromo : MonoBehaviour
{

    public static CrossPromo instance;

    [Header("Cross Promo Data")]
    [SerializeField]
    private CrossPromoDataCollection promoDataCollection;

    [Header("Icon Settings")]
    [SerializeField]
    private GameObject iconContainer;

    [SerializeField]
    private VideoPlayer videoPlayer;

    [Header("Panel Settings")]
    [SerializeField]
    private GameObject panelContainer;

    [SerializeField]
    private Image panelimage;

    //Store current data;
    CrossPromoData currentPromo;
    public CrossPromoData CurrentPromo { get { return currentPromo; } }

    bool canShowCrossPromo;
    public bool CanShowCrossPromo { get { return canShowCrossPromo; } }

    // Set instance
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        canShowCrossPromo = RemoteSettings.GetBool("CrossPromoEnabled", false);
    }

    /// <summary>
    /// Shows the icon on the menu pannel
    /// </summary>
    public void ShowIcon()
    {
        if (!CanShowCrossPromo || promoDataCollection.Data == null) { return; }

        ChangeCurrentPromo();
        
        iconContainer.SetActive(true);
        videoPlayer.clip = currentPromo.iconClip;
        videoPlayer.Play();
    }

    /// <summary>
    /// Hides the icon on the menu pannel
    /// </summary>
    public void HideIcon()
    {
        videoPlayer.Stop();
        iconContainer.SetActive(false);
    }

    /// <summary>
    /// Shows the panel on the main menu
    /// </summary>
    public void ShowPanel()
    {
        
        if (!CanShowCrossPromo || promoDataCollection.Data == null) { return; }

        panelimage.transform.localScale = (Application.platform == RuntimePlatform.Android) ? new Vector3(1, -1, 1) : Vector3.one;

        ChangeCurrentPromo();
        
        panelContainer.SetActive(true);

        panelimage.sprite = CurrentPromo.panelImage;
    }

    /// <summary>
    /// hides the panel on the main menu
    /// </summary>
    public void HidePanel()
    {
        panelContainer.SetActive(false);
    }

    /// <summary>
    /// open's the icon links
    /// </summary>
    public void OpenIconLink()
    {
        promoDataCollection.OpenURL(CurrentPromo);
        AnalyticsManager.SendGameAnalyticEvent("CrossPromo:IconClicked");
    }

    /// <summary>
    /// open's the panel links
    /// </summary>
    public void OpenPanelLink()
    {
        promoDataCollection.OpenURL(CurrentPromo);
        HidePanel();
        AnalyticsManager.SendGameAnalyticEvent("CrossPromo:PanelClicked");
    }

    /// <summary>
    /// Picks a random promo from the PromoDataCollection class as the current promo
    /// </summary>
    private void ChangeCurrentPromo()
    {
        currentPromo = promoDataCollection.Data[GetNewGameIndex()];
    }


    //Gets a new index for the next valrevo the promo collection for the promo banner.
    private int GetNewGameIndex()
    {
        return Random.Range(0, promoDataCollection.DataAmount);
    }
}
