/*
 * Plays or skips the clear effect of a small goal on a level-up icon. An animation event calls
 * finishAnime, which fires finishEvent and plays a sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class levelUpMenuPanelIcon : MonoBehaviour {

    public GameObject inner;
    public Image ItemSprite;//render
    public Text whoTxt;//キャラ名
    public Text howCountTxt;//勝てばいい？負ければいい？
    public Text howTxt;
    public Text[] clearTxt; //Clear
    public Animator anim;//クリア演出に使います

    public GameObject footer;
    public GameObject completeObj;



    /// <summary>
    /// The trigger name is hashed once instead of on every call.
    /// </summary>
    private readonly int anim_showSmallClear = Animator.StringToHash("showSmallClear");

    public UnityEvent finishEvent;

    public void showClearSmallGoal()
    {
        anim.SetTrigger(anim_showSmallClear);
    }
    public void showSateClearSmallGoal()
    {
        // Once the Animator is destroyed this check makes later calls return.
        if (anim == null) { return; }
        Destroy(anim);
        completeObj.SetActive(true);
    }

    //アニメーションイベントにて呼び出し
    public void finishAnime()
    {
        finishEvent.Invoke();
        soundManager.instance.PlaySe("small_goal", soundManger_clipState.SE);
    }
}
