// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem.current and IsPointerOverGameObject.
// UI is treated as Screen Space Overlay: a Graphic's screen rect is its RectTransform's world (x,y) with sizeDelta and pivot.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            set
            {
                int i = systems.IndexOf(value);
                if (i > 0) { systems.RemoveAt(i); systems.Insert(0, value); }
            }
        }

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() => systems.Remove(this);

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        // -1 (and any id without a touch) is the mouse; otherwise the touch with that fingerId.
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 p = Input.mousePosition;
            if (pointerId >= 0)
                foreach (Touch t in Input.touches)
                    if (t.fingerId == pointerId) p = t.position;
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt)) continue;
                if (g.GetComponentInParent<Canvas>() == null) continue;
                Vector3 pos = rt.position;
                Vector2 size = rt.sizeDelta, pivot = rt.pivot;
                if (new Rect(pos.x - pivot.x * size.x, pos.y - pivot.y * size.y, size.x, size.y).Contains(p)) return true;
            }
            return false;
        }
    }
}
