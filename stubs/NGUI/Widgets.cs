// Replacement for the NGUI UI kit: widgets, labels, sprites, atlas and root (called members only).
using UnityEngine;

public abstract class UIRect : MonoBehaviour { }

public class UIWidget : UIRect
{
    Color widgetColor = Color.white;
    bool resizeCollider;

    public int width { get; set; } = 100;
    public int height { get; set; } = 100;

    public Color color
    {
        get { return widgetColor; }
        set { widgetColor = value; }
    }

    public float alpha
    {
        get { return widgetColor.a; }
        set { widgetColor.a = value; }
    }

    /// <summary>Turning it on fits the object's BoxCollider to the widget.</summary>
    public bool autoResizeBoxCollider
    {
        get { return resizeCollider; }
        set
        {
            if (value && !resizeCollider)
            {
                BoxCollider box = GetComponent<BoxCollider>();
                if (box != null) box.size = new Vector3(width, height, 0);
            }
            resizeCollider = value;
        }
    }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

public abstract class UIBasicSprite : UIWidget { }

public class UISprite : UIBasicSprite
{
    internal UIAtlas atlas;

    public string spriteName { get; set; } = "";
}

public class UITexture : UIBasicSprite { }

public class UIAtlas : MonoBehaviour { }

public class UIRoot : MonoBehaviour
{
    /// <summary>Pixel-perfect: the UI is as tall as the screen.</summary>
    public int activeHeight { get { return Screen.height; } }
}
