// Stand-in for Unity's rendering side (UnityEngine): renderers, materials, textures, sprites, fonts, the camera
// (its screen/viewport/world mapping computed for real), ParticleSystem play state, Gizmos and the bits of IMGUI
// the game calls. Everything else here is a plain data holder; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        Texture2D tex;
        /// <summary>
        /// Gives a new empty Texture2D named after the sprite, made on first read and then kept;
        /// Unity returns the texture the sprite was created from.
        /// </summary>
        public Texture2D texture => tex ?? (tex = new Texture2D { name = name });
    }

    public class Font : Object { }

    public class Material : Object
    {
        internal Renderer user; // the renderer that owns this per-renderer instance
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;

        public Material() { }
        public Material(Material source)
        {
            name = source.name + " (Instance)";
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class Renderer : Component
    {
        Material mat;
        /// <summary>
        /// Settable here and true until something sets it; in Unity isVisible is read-only and
        /// follows whether any camera renders the object.
        /// </summary>
        public bool isVisible { get; set; } = true;

        // Like Unity: reading .material gives this renderer its own copy of the material it was given.
        public Material material
        {
            get
            {
                if (mat == null || mat.user != this) { mat = mat == null ? new Material() : new Material(mat); mat.user = this; }
                return mat;
            }
            set => mat = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPositions(Vector3[] p) => Array.Copy(p, positions, Mathf.Min(p.Length, positions.Length));
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        /// <summary>
        /// Always the screen's width over its height and read-only; Unity's Camera.aspect can also
        /// be set.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Half the view height at distance d in front of the camera.
        float HalfHeight(float d) => orthographic ? orthographicSize : d * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            var local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = HalfHeight(l.z);
            return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), transform.rotation * Vector3.forward);
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position);
        }
    }

    // A Component in Unity; a Behaviour here so the frame loop advances its time while it plays.
    public class ParticleSystem : Behaviour
    {
        public bool playOnAwake = true;
        bool set, playing, paused;
        public float time { get; set; }
        public bool isPlaying => (set ? playing : playOnAwake) && !paused;
        public bool isPaused => paused;

        public void Play(bool withChildren = true) => Each(withChildren, p => { p.set = p.playing = true; p.paused = false; });
        public void Pause(bool withChildren = true) => Each(withChildren, p => { if (p.isPlaying) { p.set = true; p.playing = false; p.paused = true; } });
        void Each(bool withChildren, Action<ParticleSystem> a)
        {
            if (!withChildren) { a(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
        }
        protected internal override void StandInTick(float dt) { if (isPlaying) time += dt; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Does nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        // A plain estimate: 7 px a character, 18 px a line, wrapped to the width.
        public float CalcHeight(GUIContent content, float width)
        {
            int lines = 0;
            foreach (string line in (content.text ?? "").Split('\n'))
                lines += Mathf.Max(1, Mathf.CeilToInt(line.Length * 7f / Mathf.Max(width, 7f)));
            return lines * 18f;
        }
    }

    public class GUISkin { public GUIStyle label = new GUIStyle(); }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing; Unity draws the label during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }
}
