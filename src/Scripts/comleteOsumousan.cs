/*
 * Shows the completion screen. Awake pauses game time and chains the button through three messages
 * and then a yes/no question; each handler swaps itself out for the next, so one click advances
 * one step. Start hides the ad icon and banner and plays a sound, and closeMe undoes both,
 * notifies commentManager and destroys the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class comleteOsumousan : MonoBehaviour
{
    [SerializeField]
    Button btn;

    void Awake()
    {
        btn.onClick.AddListener(msg1);
        gameManager.instance.stopTime(true);
    }

    void msg1()
    {
        // Removing before adding keeps one click from firing two steps.
        btn.onClick.RemoveListener(msg1);
        btn.onClick.AddListener(msg2);
        yesNobox.instance.setText_autoCentering("コンプリートおめでとうございます。最後まで遊んでいただきありがとうございました。", "次へ", null);
        yesNobox.instance.setActive(true);
    }
    void msg2()
    {
        btn.onClick.RemoveListener(msg2);
        btn.onClick.AddListener(msg3);
        yesNobox.instance.setText_autoCentering("このアプリは１年かけて愛情を込めて制作しました。またどこかでハラペコのゲームを遊んでいただければ幸いです。\n<size=25><b>ごっつあんでした！</b></size>", "閉じる", null);
        yesNobox.instance.setActive(true);
    }
    void msg3()
    {
        btn.onClick.RemoveListener(msg3);
        btn.onClick.AddListener(msg4);
        yesNobox.instance.setText_autoCentering("この画像を保存する場合はスクショでカシャと保存してください。", "OK", null);
        yesNobox.instance.setActive(true);
    }
    /// <summary>
    /// No next handler is added here, so later clicks keep calling msg4; only the yes choice
    /// reaches closeMe.
    /// </summary>
    void msg4()
    {
        yesNobox.instance.setText_autoCentering("閉じてもいいですか？", "はい" ,"いいえ");
        yesNobox.instance.setEvent(closeMe, null);
        yesNobox.instance.setActive(true);
    }

    void Start()
    {
        bannerAndIconSetActive(false);
        if (soundManager.instance != null)
            soundManager.instance.PlaySe("complete_goal", soundManger_clipState.SE);
    }

    void closeMe()
    {
        gameManager.instance.stopTime(false);
        commentManager.instance.completeAllCHARA();
        bannerAndIconSetActive(true);
        Destroy(gameObject);
    }

    void bannerAndIconSetActive(bool isShow)
    {
        if (adsManager.instance != null)
        {
            adsManager.instance.iconSetActive(isShow);
            admobManager.instance.bannerSetActive(isShow);
        }
    }

}
