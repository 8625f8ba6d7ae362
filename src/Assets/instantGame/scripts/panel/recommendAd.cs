/*
 * Shows or hides an ad prompt through the animator's active bool and, on the first click after
 * each setAdActive call, hides it and asks admobManager for an interstitial.
 */
using UnityEngine;
using UnityEngine.UI;

public class recommendAd : MonoBehaviour
{
    [SerializeField] private Button btn;
    [SerializeField] private Animator anim;
    private bool isClick = false;

    private readonly int anim_active = Animator.StringToHash("active");

    private void Awake() {
        btn.onClick.AddListener(clickBtn);
    }

    public void setAdActive(bool active)
    {
        isClick = false;
        anim.SetBool(anim_active, active);
    }

    private void clickBtn() {
        if(isClick) return;

        isClick = true;
        anim.SetBool(anim_active, false);
        admobManager.instance.loadInterstitialJustShow();
    }
}
