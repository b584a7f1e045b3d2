// Replacement for the NGUI UI kit: buttons, toggles, grids, the UI camera's last hit and NGUITools.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    Color? normal;
    internal State state = State.Normal;

    UIWidget Widget { get { return GetComponent<UIWidget>(); } }

    public Color defaultColor
    {
        get
        {
            if (normal == null) normal = Widget != null ? Widget.color : Color.white;
            return normal.Value;
        }
        set
        {
            normal = value;
            if (state == State.Normal && Widget != null) Widget.color = value;
        }
    }

    /// <summary>The widget takes the state's colour.</summary>
    public virtual void SetState(State state, bool instant)
    {
        // The instant argument is ignored and the colour changes at once, where NGUI tweens to the
        // new colour unless instant is true.
        Color start = defaultColor;
        this.state = state;
        if (Widget == null) return;
        switch (state)
        {
            case State.Hover: Widget.color = new Color(225 / 255f, 200 / 255f, 150 / 255f, 1); break;
            case State.Pressed: Widget.color = new Color(183 / 255f, 163 / 255f, 123 / 255f, 1); break;
            case State.Disabled: Widget.color = new Color(0.5f, 0.5f, 0.5f, 1); break;
            default: Widget.color = start; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>What the button was wired to call when it is clicked.</summary>
    internal List<Action> onClick = new List<Action>();

    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    void OnClick()
    {
        if (isEnabled) foreach (Action action in onClick.ToArray()) action();
    }
}

public class UIToggle : UIWidgetContainer
{
    /// <summary>What the toggle was wired to call when its value changes.</summary>
    internal List<Action> onChange = new List<Action>();
    bool state;

    public bool value
    {
        get { return state; }
        set { Set(value, true); }
    }

    public void Set(bool state, bool notify)
    {
        if (this.state == state) return;
        this.state = state;
        if (notify) foreach (Action action in onChange.ToArray()) action();
    }
}

public class UIGrid : UIWidgetContainer
{
    internal float cellWidth = 200;

    /// <summary>Lays the active children out in a row of cells.</summary>
    public virtual void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf) child.localPosition = new Vector3(cellWidth * i++, 0, 0);
    }

    void OnEnable()
    {
        Reposition();
    }
}

public class UIInput : MonoBehaviour { }

public class UIDragObject : MonoBehaviour { }

public class UICamera : MonoBehaviour
{
    public static RaycastHit lastHit;
}

public static class NGUITools
{
    /// <summary>Turns the object on or off; turning on also turns on its children when none of them is on.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (!state)
        {
            go.SetActive(false);
            return;
        }
        go.SetActive(true);
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) return;
        foreach (Transform child in go.transform) SetActive(child.gameObject, true);
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.name = prefab.name;
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The depth argument is ignored; NGUI gives the new sprite that depth.
    /// </summary>
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth)
    {
        GameObject child = new GameObject("Sprite");
        child.layer = go.layer;
        child.transform.parent = go.transform;
        child.transform.localPosition = Vector3.zero;
        UISprite sprite = child.AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }
}
