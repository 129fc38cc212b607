using TMPro;
using UnityEngine;

// A TextMeshPro label that LocManager.SetText fills, with the font it falls back to.
public class UILocTextMeshLabel : MonoBehaviour
{
	public TMP_Text TextMesh;
	public TMP_FontAsset DefaultFont;
}
