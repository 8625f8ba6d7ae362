/*
 * Image button that opens a stored URL when clicked; setSprite and setUrl fill in its picture and
 * target.
 */
using UnityEngine;
using UnityEngine.UI;


public class menuPanelAdIcon : MonoBehaviour
{
    [SerializeField] private Button btn;
    [SerializeField] private Image render;

    private string url = string.Empty;

    private void Awake ()
    {
        btn.onClick.AddListener (clickBtn);
    }

    public void setSprite(Sprite sprite) {
        render.sprite = sprite;
    }

    public void setUrl(string url) {
        this.url = url;
    }

    public void clickBtn() {
        // Until setUrl supplies a non-empty value, clicks do nothing.
        if(string.IsNullOrEmpty(url))return;
        Application.OpenURL(url);
    }
}
