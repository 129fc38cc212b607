// Stand-in for TextMesh Pro (TMPro): text components as data holders. ForceMeshUpdate lays the text out as a
// plain row of quads (one per character, fontSize tall, half as wide) so textInfo and bounds hold real values.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex, vertexIndex;
        public float baseLine;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0] } };
    }

    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public TMP_FontAsset font;
        public float fontSize = 36;
        public bool havePropertiesChanged;
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
        public Bounds bounds { get; private set; }

        public void ForceMeshUpdate()
        {
            string s = text ?? "";
            int n = s.Length;
            float w = fontSize * 0.5f, h = fontSize;
            var v = new Vector3[n * 4];
            var ci = new TMP_CharacterInfo[n];
            for (int i = 0; i < n; i++)
            {
                float x = i * w;
                // materialReferenceIndex and baseLine stay 0 here; TextMesh Pro fills them for
                // each character.
                ci[i] = new TMP_CharacterInfo { isVisible = !char.IsWhiteSpace(s[i]), vertexIndex = i * 4 };
                v[i * 4] = new Vector3(x, 0);
                v[i * 4 + 1] = new Vector3(x, h);
                v[i * 4 + 2] = new Vector3(x + w, h);
                v[i * 4 + 3] = new Vector3(x + w, 0);
            }
            textInfo.characterCount = n;
            textInfo.characterInfo = ci;
            textInfo.meshInfo[0].vertices = v;
            bounds = new Bounds(new Vector3(n * w / 2, h / 2), new Vector3(n * w, h));
            havePropertiesChanged = false;
        }

        /// <summary>
        /// An empty body, unlike TextMesh Pro, where this pushes edited textInfo vertices to the
        /// shown mesh.
        /// </summary>
        public void UpdateVertexData() { }
    }
}
