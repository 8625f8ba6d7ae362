using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * シェア選択子ボックス（chooseShareBtnプレハブ）
 * 押されたSNSをshareManagerに渡す
 */
public class shareChooseBox : MonoBehaviour
{
    public enum shareType
    {
        TWITTER,
        FACEBOOK,
        OTHER,
    }

    [SerializeField] Button twitterBtn;
    [SerializeField] Button facebookBtn;
    [SerializeField] Button otherBtn;
    [SerializeField] Button closeBtn;       //シェアしないで閉じる
    [SerializeField] GameObject loading;    //通信中

    public event Action<shareType> clickEvent;  //選択したSNS

    void Awake()
    {
        twitterBtn.onClick.AddListener(() => click(shareType.TWITTER));
        facebookBtn.onClick.AddListener(() => click(shareType.FACEBOOK));
        otherBtn.onClick.AddListener(() => click(shareType.OTHER));
        closeBtn.onClick.AddListener(destroyBox);
        loading.SetActive(false);
    }

    void click(shareType type)
    {
        if (clickEvent != null)
            clickEvent(type);
    }

    public void nowLoading(bool isShow)
    {
        loading.SetActive(isShow);
    }

    public void setAllBtnIntaractive(bool isInteractive)
    {
        twitterBtn.interactable = isInteractive;
        facebookBtn.interactable = isInteractive;
        otherBtn.interactable = isInteractive;
    }

    //箱を消して、shareManagerが表示したラップObjも閉じる
    public void destroyBox()
    {
        transform.parent.gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
