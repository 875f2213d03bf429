// Stand-in for the Unity engine (UnityEngine.UI, EventSystems, Events, rendering and animation components): data only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        internal List<UnityAction> mCalls = new List<UnityAction>();

        public void AddListener(UnityAction call) { mCalls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in mCalls.ToArray())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; } = new EventSystem();

        // No layout here: the pointer is over a UI object while an active raycast-target graphic covers the screen
        // (anchors stretched from 0,0 to 1,1); a graphic with no RectTransform covers nothing.
        public bool IsPointerOverGameObject()
        {
            foreach (UI.Graphic g in FindObjectsOfType<UI.Graphic>())
            {
                RectTransform rt = g.transform as RectTransform;
                if (g.raycastTarget && rt != null && rt.anchorMin.x == 0 && rt.anchorMin.y == 0 && rt.anchorMax.x == 1 && rt.anchorMax.y == 1)
                    return true;
            }
            return false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        // No font here: 15 pixels per character.
        public float preferredWidth { get { return 15 * (text ?? "").Length; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>
        /// Does nothing in this stub, where Unity resizes the RectTransform to the sprite's pixel
        /// size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public bool interactable { get; set; } = true;
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        float mValue;

        /// <summary>
        /// Clamps to a fixed 0 to 1, where Unity clamps to minValue and maxValue.
        /// </summary>
        public float value { get { return mValue; } set { mValue = Mathf.Max(0, Mathf.Min(1, value)); } }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public bool vertical { get; set; } = true;
        public float verticalNormalizedPosition { get; set; }
    }
}

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    // No clips here: playing starts and stops nothing.
    public sealed class Animation : Component
    {
        public bool Play(string animation) { return true; }
        public void Stop() { }
    }

    public struct AnimatorStateInfo
    {
        internal string mName;

        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return name == mName; }
    }

    // Remembers the state last played (and the normalized time it was started at).
    public class Animator : Component
    {
        AnimatorStateInfo mState;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            mState = new AnimatorStateInfo { mName = stateName, normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime };
        }

        /// <summary>
        /// Switches state at once and ignores the transition duration, where Unity blends over it.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        /// <summary>
        /// The layer index is ignored, and normalizedTime stays at its start value, where Unity's
        /// advances while the state plays.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return mState; }
    }
}
