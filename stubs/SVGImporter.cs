// Stand-in for SVG Importer (namespace SVGImporter): SVGRenderer as a plain data holder for what the game sets.
using UnityEngine;

namespace SVGImporter
{
    public class SVGRenderer : MonoBehaviour
    {
        public Color color = Color.white;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}
