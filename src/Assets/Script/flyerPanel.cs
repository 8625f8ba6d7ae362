/*
 * Runs the flyer panel, which starts a flyer in one of two ways. The free flyer is unlocked by a
 * rewarded video. The paid flyer spends a saved ticket or, when none are left, starts an in-app
 * purchase. Ad and IAP callbacks only set flags or refresh the button text. Update acts on the ad
 * flags and copies the saved free-flyer countdown into the timer text. Both paths can pass through
 * a yesNobox confirmation, and both end by closing the panel, starting the countdown on
 * clickAddCharaBtn, playing flyerAnime and posting a flyerStart comment event.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class flyerPanel : menuPanel
{
    /// <summary>
    /// While its isStartAutoSpown is set, both flyer buttons ignore taps; its startCountDown
    /// receives the chosen flyer type.
    /// </summary>
    [SerializeField] private clickAddChara clickAddCharaBtn;

    //無料フライヤー
    [SerializeField] private Button freeBtn;
    //購入フライヤー
    [SerializeField] private Button buyBtn;
    [SerializeField] private Text buyBtnTxt;
    /// <summary>
    /// Shown in place of buyBtnTxt while a purchase cannot go ahead; Awake turns it on until
    /// showBuyTxt or IAPEvent decides otherwise.
    /// </summary>
    [SerializeField] private GameObject buyBtnNowLoading;


    //残り時間
    [SerializeField] private Text timeTxt;

    [SerializeField] private GameObject countDownGameObj;
    [SerializeField] private flyerAnime flyerAnime;

    //タイマー用
    private int currentFlyerTime;

    //IAP商品キー
    private int myIAPKey;

    /// <summary>
    /// Set by admobEvent and consumed in Update rather than inside the callback: the first marks a
    /// granted reward, the second the ad closing, the third that the ad was started from freeBtn.
    /// </summary>
    private bool succsessVideReword;
    private bool endVideoAd;
    private bool isTapFreeFlyer;

    /// <summary>
    /// Used when no tickets remain, built as price, this text, BuyFliyerMaxCount, then the
    /// after-text.
    /// </summary>
    private readonly string buyBtnDefaultTxtBefore = "で";
    private readonly string buyBtnDefaultTxtAfter = "回分の\nチケットゲット";

    /// <summary>
    /// Used while tickets remain; for example, 2 tickets gives "チケット 残り2回".
    /// </summary>
    private readonly string buyBtnBuyTxtBefore = "チケット 残り";
    private readonly string buyBtnBuyTxtAfter = "回";

    /// <summary>
    /// PlayerPrefs key that is set once the first-use ticket dialog has been confirmed, so the
    /// dialog is skipped after that.
    /// </summary>
    private static readonly string buyFriyerFirstPrfx = "flyerPanel_first_buy_flyer";
    /// <summary>
    /// Shared by showBuyTxt, which empties it after each use.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    public override void Awake()
    {
        base.Awake();

        freeBtn.onClick.AddListener(freeBtnClick);
        buyBtn.onClick.AddListener(buyBtnClick);

        buyBtnNowLoading.SetActive(true);
        IAPManager.instance.IAPEvent.AddListener(IAPEvent);

        admobManager.instance.admobEvent.AddListener(admobEvent);
    }
    private void Start()
    {
        // A free countdown still running from saved data shows the timer and locks freeBtn.
        if (dataManager.instance.systemSaveObj.freeFlayerTime > 0)
        {
            countDownObjEnable(true);
        }
    }

    void OnEnable()
    {
        // Each opening resets to idle when no countdown is running, preloads the video and clears
        // the ad flags so that stale callbacks grant nothing.
        if (dataManager.instance.systemSaveObj.freeFlayerTime <= 0)
        {
            countDownObjEnable(false);
        }
        showBuyTxt();
        admobManager.instance.loadVideo();

        isTapFreeFlyer = false;

        succsessVideReword = false;
        endVideoAd = false;
    }

    void Update()
    {
        // A reward plus a close grants the flyer. A close without a reward only re-enables
        // freeBtn. admobEvent sets these flags only while isTapFreeFlyer is true.
        if (endVideoAd && succsessVideReword)
        {
            endVideoAd = false;
            succsessVideReword = false;
            isTapFreeFlyer = false;
            finishVideoAd();
        }
        else if (endVideoAd)
        {
            endVideoAd = false;
            isTapFreeFlyer = false;
            freeBtn.interactable = true;
        }

        // When the saved time is -2, the timer text is left untouched.
        if (dataManager.instance.systemSaveObj.freeFlayerTime == -2) { return; }
        //ここでUIの時間を生成する
        //dataManager.instance.systemSaveObj.freeFlayerTime -> currentFlyerTimeでソフトリロード防止
        if (currentFlyerTime == dataManager.instance.systemSaveObj.freeFlayerTime) { return; }
        
        currentFlyerTime = dataManager.instance.systemSaveObj.freeFlayerTime;
        timeTxt.text = gameManager.instance.secondToTimeFormat(dataManager.instance.systemSaveObj.freeFlayerTime);
        // At -1 or below, the countdown is hidden and countDownObjEnable writes 0 to the saved
        // time; on the next frame that change rewrites the text once more.
        if (currentFlyerTime <= -1)
        {
            countDownObjEnable(false);
        }
    }

    //無料フライヤーボタンクリック
    void freeBtnClick()
    {
        if (clickAddCharaBtn.isStartAutoSpown) { return; }//タップで生成したけど、自動生成中だったら何もしない
        // Offline taps show an alert and never request the ad.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NativeMessenger.ShowAlert("インターネットに接続できません", () =>
            {
                return;
            });
            return;
        }
        // With one placeable chara ID and items owned, or with the field nearly full,
        // freeShowVideo becomes the dialog's confirm action instead of running at once.
        if (dataManager.instance.saveObj.setPositionCanDoCharaID.Count == 1 && dataManager.instance.saveObj.hasItem.Count > 0)
        {
            yesNobox.instance.setText("アイテムが設置されていないのでレアキャラが来ません。\nそのまま進めてもいいですか？", "はい", "いいえ");
            yesNobox.instance.setEvent(freeShowVideo);
            yesNobox.instance.setActive(true);
        }
        else if (fieldSean.instance.isSoonMaxChara())
        {
            yesNobox.instance.setText("もうすぐおすもうさんがいっぱいです。いっぱいになると呼べませんがいいですか？", "よぶ", "またあとで");
            yesNobox.instance.setEvent(freeShowVideo);
            yesNobox.instance.setActive(true);
        }
        else
        {
            freeShowVideo();
        }
    }
    /// <summary>
    /// Arms the flags before showVideo so admobEvent accepts this ad's callbacks; freeBtn stays
    /// disabled until the ad closes.
    /// </summary>
    void freeShowVideo()
    {
        isTapFreeFlyer = true;
        endVideoAd = false;
        succsessVideReword = false;
        freeBtn.interactable = false;
        //video
        admobManager.instance.showVideo();
    }
    void finishVideoAd()
    {
        StartCoroutine(_finishVideoAd());
    }
    IEnumerator _finishVideoAd()
    {
        yield return new WaitForSeconds(0.2f);
        freeBtn.interactable = true;
        isTapFreeFlyer = false;
        close();
        startCountDown(flyerType.free);
        this.flyerAnime.startAnime(flyerType.free,true);
        commentManager.instance.showEvent(commentEvent.flyerStart, contentsType.flyer, 0);
    }
    /// <summary>
    /// Ignores all callbacks unless the ad was started by a tap, and reacts only to video reward
    /// and close states.
    /// </summary>
    void admobEvent(admob_type type, admob_state state)
    {
        //タップで発生したらの話なので自動生成は無視
        if (!isTapFreeFlyer) { return; }
        if (type == admob_type.video && state == admob_state.reword)
        {
            succsessVideReword = true;
        }
        else if (type == admob_type.video && state == admob_state.closed)
        {
            endVideoAd = true;
        }
    }


    //購入フライヤーボタンクリック
    void buyBtnClick()
    {
        if (clickAddCharaBtn.isStartAutoSpown) { return; }//タップで生成したけど、自動生成中だったら何もしない

        // With tickets left, the first-use dialog comes before the other warnings. Its PlayerPrefs
        // key is written only inside the confirm action, so declining shows the dialog again next
        // time.
        if (dataManager.instance.saveObj.buyFlyerCount > 0)
        {
            if (!PlayerPrefs.HasKey(buyFriyerFirstPrfx))
            {
                yesNobox.instance.setText("3回までは無料で使用できます。\nそれ以降は追加で購入できます。", "使う", "使わない");
                yesNobox.instance.setEvent(() => 
                {
                buyClickStartCountDown();
                PlayerPrefs.SetInt(buyFriyerFirstPrfx, 1);
                });
                yesNobox.instance.setActive(true);
            }
            else if (dataManager.instance.saveObj.setPositionCanDoCharaID.Count == 1 && dataManager.instance.saveObj.hasItem.Count > 0)
            {
                yesNobox.instance.setText("アイテムが設置されていないのでレアキャラが来ません。\nそのまま進めてもいいですか？", "はい", "いいえ");
                yesNobox.instance.setEvent(buyClickStartCountDown);
                yesNobox.instance.setActive(true);
            }
            else if (fieldSean.instance.isSoonMaxChara())
            {
                yesNobox.instance.setText("もうすぐおすもうさんがいっぱいです。いっぱいになると呼べませんがどうしますか？", "よぶ", "またあとで");
                yesNobox.instance.setEvent(buyClickStartCountDown);
                yesNobox.instance.setActive(true);
            }
            else
            {
                buyClickStartCountDown();
            }

           
        }
        else
        {
            // With no tickets, an unusable product only shows loading. Otherwise the purchase
            // event is fired with myIAPKey, and loading stays on until IAPEvent refreshes the
            // text.
            if (!IAPManager.instance.isItemCanUse(gameManager.instance.BuyItemsIAP[myIAPKey]))
            {
                nowLoadingSetActive(true);
                return;
            }

            IAPManager.instance.IAPClickBuyBtnEvent.Invoke(myIAPKey);
            nowLoadingSetActive(true);
        }
    }

    void buyClickStartCountDown()
    {
        // The ticket is spent before the countdown starts.
        dataManager.instance.saveObj.buyFlyerCount--;
        close();
        startCountDown(flyerType.buy);
        this.flyerAnime.startAnime(flyerType.buy, true);
        commentManager.instance.showEvent(commentEvent.flyerStart, contentsType.flyer, 0);
    }

    //IAP商品リスト取りに成功
    void IAPEvent(IAPType type, string itemName)
    {
        // initFail shows loading and then returns at the next check, because it is not updateUI.
        // An empty item name refreshes for any product.
        if (type == IAPType.initFail)
        {
            nowLoadingSetActive(true);
        }
        if (type != IAPType.updateUI) { return; }

        if (itemName == string.Empty || itemName == gameManager.instance.BuyItemsIAP[myIAPKey])
        {
            showBuyTxt();
        }
    }

    void startCountDown(flyerType type)
    {
        // Only the free type shows the panel's countdown and calls gameManager's timer; the buy
        // type goes straight to clickAddCharaBtn.
        if (type == flyerType.free)
        {
            countDownObjEnable(true);

            gameManager.instance.flyerCountDown(-1);
        }
        clickAddCharaBtn.startCountDown(type);
    }

    /// <summary>
    /// Enabling locks freeBtn and shows the full MaxFreeFlayerTime. Disabling unlocks it and resets
    /// the saved time to 0.
    /// </summary>
    void countDownObjEnable(bool isEnable)
    {
        if (isEnable)
        {
            //countDownObj
            freeBtn.interactable = false;
            countDownGameObj.SetActive(true);
            timeTxt.text = gameManager.instance.secondToTimeFormat(gameManager.instance.MaxFreeFlayerTime);
        }
        else
        {
            //countDownObj
            countDownGameObj.SetActive(false);
            //フライやー選択可能の活性化
            freeBtn.interactable = true;
            dataManager.instance.systemSaveObj.freeFlayerTime = 0;
        }
    }

    //--- UI
    public void showBuyTxt()
    {
        // With no tickets and no usable product, the button is left in the loading state.
        if (dataManager.instance.saveObj.buyFlyerCount == 0 && !IAPManager.instance.isItemCanUse(gameManager.instance.BuyItemsIAP[myIAPKey]))
        {
            nowLoadingSetActive(true);
        }
        else
        {
            nowLoadingSetActive(false);

            if (dataManager.instance.saveObj.buyFlyerCount > 0)
            {
                sb.Append(buyBtnBuyTxtBefore);
                sb.Append(dataManager.instance.saveObj.buyFlyerCount);
                sb.Append(buyBtnBuyTxtAfter);

            }
            else
            {
                // Prices that are missing or empty leave the button text blank.
                if (IAPManager.instance.itemPrices == null || IAPManager.instance.itemPrices[myIAPKey] == string.Empty)
                {
                    sb.Append(string.Empty);
                }
                else
                {
                    sb.Append(IAPManager.instance.itemPrices[myIAPKey]);
                    sb.Append(buyBtnDefaultTxtBefore);
                    sb.Append(gameManager.instance.BuyFliyerMaxCount);
                    sb.Append(buyBtnDefaultTxtAfter);
                }
            }
            buyBtnTxt.text = sb.ToString();
            sb.Length = 0;
        }
    }

    /// <summary>
    /// Loading on hides the text and disables buyBtn; loading off does the reverse.
    /// </summary>
    void nowLoadingSetActive(bool isShow)
    {
        buyBtnNowLoading.SetActive(isShow);
        buyBtnTxt.gameObject.SetActive(!isShow);
        buyBtn.interactable = !isShow;
    }
}
