/*
 * Each time the component is enabled, colors its SVG renderer with the first tint entry whose
 * minigame matches the current one. The current minigame comes from the map popup when a
 * MapController exists, and otherwise from MinigameManager.
 */
using UnityEngine;
using BELMEZA.Minigame;


public class BannerTint : MonoBehaviour
{
    [System.Serializable]
    public class TintInfo
    {
        public MinigameType minigame;
        public Color color = Color.white;
    }

    [SerializeField]
    private TintInfo[] tintColors;

    void OnEnable()
    {
        for (int i = 0; i < tintColors.Length; i++)
        {
            TintInfo info = tintColors[i];
            bool shouldSet = false;
            if (MapController.Instance != null)
            {
                shouldSet = info.minigame == MapController.Instance.minigamePopup.minigameType;
            }
            else
            {
                shouldSet = info.minigame == MinigameManager.Instance.minigameType;
            }

            if (shouldSet)
            {
                // The renderer is looked up only after a match is found. With no match the
                // existing color stays unchanged.
                SVGImporter.SVGRenderer rend = GetComponent<SVGImporter.SVGRenderer>();
                rend.color = info.color;
                break;
            }
        }
    }
}
