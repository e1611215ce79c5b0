// Stand-in for Unity's UI, not Unity itself: the widgets the game's scripts use, a scroll view whose
// content glides with its velocity, and a horizontal layout.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI;

public class GraphicRaycaster : Behaviour {
}

public class Text : Behaviour {
    public string text;
}

public class Image : Behaviour {
    public Sprite sprite;
    public float fillAmount = 1;
}

public class Button : Behaviour {
    public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

    public class ButtonClickedEvent {
        private readonly List<Action> _listeners = new List<Action>();

        public void AddListener(Action call) => _listeners.Add(call);

        public void Invoke() => _listeners.ToList().ForEach(call => call());
    }
}

public class RectOffset {
    public int left, right;
}

public class HorizontalLayoutGroup : Behaviour {
    public RectOffset padding = new RectOffset();
    public float spacing;
}

/// <summary>After a drag the content keeps its velocity, which decays as Unity's inertia does.</summary>
public class ScrollRect : Behaviour {
    public RectTransform content;
    public Vector2 velocity;
    public float decelerationRate = 0.135f;

    private void LateUpdate() {
        content.localPosition += (Vector3)(velocity * Time.unscaledDeltaTime);
        velocity *= (float)Math.Pow(decelerationRate, Time.unscaledDeltaTime);
        if (velocity.magnitude < 1) {
            velocity = Vector2.zero;
        }
    }
}

public static class LayoutRebuilder {
    /// <summary>Lays the active children out left to right, centred on the content's pivot.</summary>
    public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {
        HorizontalLayoutGroup group = layoutRoot.GetComponent<HorizontalLayoutGroup>();
        RectTransform[] items = layoutRoot.children.OfType<RectTransform>().Where(item => item.gameObject.activeSelf).ToArray();
        float width = group.padding.left + group.padding.right + items.Sum(item => item.sizeDelta.x) + group.spacing * Math.Max(0, items.Length - 1);
        float x = group.padding.left - width / 2;
        foreach (RectTransform item in items) {
            item.localPosition = new Vector3(x + item.sizeDelta.x / 2, item.localPosition.y);
            x += item.sizeDelta.x + group.spacing;
        }
        layoutRoot.sizeDelta = new Vector2(width, layoutRoot.sizeDelta.y);
    }
}
