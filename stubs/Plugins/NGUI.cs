// Stand-in for the NGUI widgets of the start screen: their state only, nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha { get; set; } = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
}

public class UISprite : UIWidget
{
}

public class UILabel : UIWidget
{
    public static UIFont refreshFont;

    public string text { get; set; }
}

public class UIFont : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
    public float value { get; set; }
}

public class UIButton : MonoBehaviour
{
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    // A click reaches the object as the OnClick message.
    void OnClick()
    {
        if (onClick != null)
            onClick(gameObject);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}
