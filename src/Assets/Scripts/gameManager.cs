/*
 * Acts as the scene-wide singleton that links the saved data in dataManager to live play. It keeps
 * the in-memory coin total in step with the save and drives the one-second flyer and boost
 * countdowns. It also stores the time when the app pauses and works out the time away when it
 * resumes. Awake calls load first, so the seconds spent closed are added to the present timer and
 * taken off the free flyer countdown before money and boosts are restored. Start then wires
 * purchase events and decides which share or review button, present and bunny to show. Several
 * share and review popups share one event button, whose listener is replaced each time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Text;
using UnityEngine.Networking;

/// <summary>
/// Other scripts reach it through the static instance. Every method here reads or writes
/// dataManager.instance, so that object must exist before this Awake runs.
/// </summary>
public class gameManager : MonoBehaviour {

    // gameManagerのインスタンス
    public static gameManager instance { get; private set; }

    /// <summary>
    /// Events other scripts subscribe to and this class fires: newEvent when the second story is
    /// unlocked, stopTimeEvent only when the paused state actually changes, and tutorialEvent from
    /// tutorial().
    /// </summary>
    [HideInInspector] public NewEvent newEvent;
    [HideInInspector] public LevelUpEvent levelUpEvent;   // レベルアップイベント
    [HideInInspector] public StopTimeEvent stopTimeEvent;   // 時を止める
    [HideInInspector] public LevelStateEvent levelStateEvent;
    
    /// <summary>
    /// Invoked from Update every frame, so listeners get per-frame calls without their own Update.
    /// </summary>
    [HideInInspector] public UnityEvent myUpdate;
    [HideInInspector] public TutorialEvent tutorialEvent;

    /// <summary>
    /// Seconds the free flyer countdown starts from when flyerCountDown is called with no count;
    /// also exposed as MaxFreeFlayerTime.
    /// </summary>
    [Header("次のチラシ配り使える時間")]
    [SerializeField]
    int freeFlyerNextWaitTime;

    [Space(10)]
    [Header("チラシ配り秒数系")]
    [SerializeField] int freeFlyerAutoClickTime;  // 無料のフライヤー実行時間
    /// <summary>
    /// Default lengths, in seconds, of the free and paid boost countdowns when addCharaCountDown
    /// gets no count.
    /// </summary>
    [SerializeField] int buyFlyerAutoClickTime;  // 課金のフライヤー実行時間
    [SerializeField] float autoClickCharaAddSpeed;  // 自動タップの速度

    [Header("部屋の拡張で追加する秒数")]
    [SerializeField]
    int roomAddFlyerTime;

    [Space(10)]
    [Header("有料フライヤーの最大回数")]
    [SerializeField]
    int buyFliyerMaxCount; // 課金

    [Space(10)]
    [Header("プレゼントで獲得するお金")]
    [SerializeField]
    int presentGetMoney;

    [Space(10)]
    [Header("おもちの設定")]
    [SerializeField] int omochiGetMoney;
    [SerializeField] int omochiNextShowTime;

    [Space(10)]
    [Header("バニーの移動ルート")]
    [SerializeField] GameObject[] bunneyMoveRoot;

    [Space(10)]
    [Header("課金系")]    
    [SerializeField]
    string[] buyItemsIAP;

    string[] buyItemsIAPBtn;  // チラシを増やす

    [Header("レアキャラシェアでもらえるお金")]
    [SerializeField]
    int charaSharePrice;

    [Header("チュートリアルで2話公開のキャラカウント")]
    [SerializeField]
    int secondStoryOpenCharaCount;

    [Header("ストアURL")]
    [SerializeField] string appStoreUrl;  // ipone
    [SerializeField] string androidStoreUrl; // android

    [Space(15)]
    [SerializeField]
    string presentPrefabName;

    /// <summary>
    /// Only element 0 is used as the spawn point for a present.
    /// </summary>
    [SerializeField]
    Vector3[] presentPos;

    [Space(15)]
    [SerializeField]
    GameObject fieldGetMoneyWrap;
    [SerializeField]
    field_howGetMoney fieldGetMoney;

    [Space(15)]
    // コイン購入ポップアップ
    [SerializeField]
    buyCoinPanel buyCoinPanel;

    [SerializeField]
    string socialShareImgName;

    [Space(15)]
    [SerializeField]
    storyPanel storyPanel;

    [Space(15)]
    [SerializeField]
    sherePopUp sherePopUp;

    [SerializeField]
    Button shereEventBtn;

    [SerializeField]
    Text shereEventTxt;

    // hyouka
    [Space(15)]
    [SerializeField]
    hyoukaApp hyoukaApp;

    [Space(15)]
    [SerializeField] GameObject flyerBtn;

    [Space(15)] [SerializeField] GameObject loaderPrefab;

    [Space(15)]
    [SerializeField]
    string bunneyPrefabName;
  
    /// <summary>
    /// The inspector value acts as the default until getSocialInfoFromServer replaces it with the
    /// loaded asset.
    /// </summary>
    [SerializeField]
    public socialInfo socialInfoMation;

    [Space(15)]
    [SerializeField]
    hasMoney moneyUI;

    [SerializeField]
    field_howGetMoney howGetMoney;
    
    [Space(15)]
    [SerializeField]
    animateMenuPanels animateMenuPanels;

    [Space(15)]
    [SerializeField]
    GameObject shareWrap;

    /// <summary>
    /// Handle of the running free flyer countdown, kept so a restart can stop the old one first.
    /// </summary>
    Coroutine flayerTimeCorutine;
    /// <summary>
    /// One slot per flyerType, indexed by the enum's integer value, so the free and paid boosts
    /// count down independently.
    /// </summary>
    Coroutine[] addCharaCorutine = new Coroutine[2];  // 無料と課金それぞれ
    
    shareManager shareMangerInstance;

    /// <summary>
    /// Only the iPhone player gets the App Store URL; every other platform, the editor included,
    /// gets the Android one.
    /// </summary>
    public string storeUrl {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? appStoreUrl : androidStoreUrl; }
    }

    public bool isShowUI { get; set; }  // 吹き出しの表示非表示
    public bool isClickAddCharaBtn { get; set; }  // fladアドを見た上でFreeFlyerをタップしたか

    public int MaxFreeFlayerTime {
        get { return freeFlyerNextWaitTime; }
    }

    public int StartFreeAddCharaTime
    {
        get { return freeFlyerAutoClickTime; }
    }

    public int StartBuyAddCharaTime
    {
        get { return buyFlyerAutoClickTime; }
    }

    public int BuyFliyerMaxCount {
        get { return buyFliyerMaxCount; }
    }

    public float AutoClickCharaAddSpeed {
        get { return autoClickCharaAddSpeed; }
    }

    public int RoomAddFlyerTime
    {
        get { return roomAddFlyerTime; }
    }

    /// <summary>
    /// Seconds the app spent closed, set by load and reset to 0 by savePause; load subtracts it
    /// from the free flyer time.
    /// </summary>
    public int closeToOpenSeconds { get; set; }
    public bool isStopTime { get; private set; }
    public int money { get; private set; }
   

    public int OmochiGetMoney
    {
        get { return omochiGetMoney; }
    }

    public int OmochiNextShowTime
    {
        get { return omochiNextShowTime; }
    }

    public int PresentGetMoney
    {
        get { return presentGetMoney; }
    }

    public string[] BuyItemsIAP
    {
        get { return buyItemsIAP; }
    }

    public int SecondStoryOpenCharaCount
    {
        get { return secondStoryOpenCharaCount; }
    }

    public int CharaSharePrice
    {
        get { return charaSharePrice; }
    }

    public string InfomationUrl {
        get { return socialInfoMation.infoUrl; }
    }

    // シェアマネージャー
    public shareManager shareManger {
        get {
            if (shareMangerInstance == null) {
                shareMangerInstance = shareManager.Create(
                    shareWrap,
                    string.Format("{0}{1}{2}", socialInfoMation.shareTxt, "\n", socialInfoMation.shareUrl)
                );
            }

            return shareMangerInstance;
        }
    }

    /// <summary>
    /// Reused by secondToTimeFormat to avoid a new builder on every call.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// One cached one-second wait, shared by all countdown coroutines.
    /// </summary>
    WaitForSeconds waitTime = new WaitForSeconds(1);

    /// <summary>
    /// Runs before the first scene loads, so the frame-rate cap is in place before any Awake.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void settingFps() {
        Application.targetFrameRate = 60;
    }

    void Awake() {
        #region instance
        if (instance == null) {
            instance = this;    // 最初に生成したインスタンス
        }
        else if (instance != this) {
            Destroy(this.gameObject);
        }
        #endregion

        // Must come first: it folds the seconds spent closed into presentTime and the free flyer
        // time before anything else reads them.
        load();

        isShowUI = false;
        isStopTime = false;
        isClickAddCharaBtn = false;

        // The in-memory total starts equal to the save; addAndShowMoney can later move it apart
        // when onlyShowMoney is true.
        money = dataManager.instance.saveObj.money;
        moneyUI.loadMoney(money);

        shereEventBtn.gameObject.SetActive(false);

        // While the flyer button is hidden, the first level state event schedules its reveal. Once
        // the saved flag is true, the listener is not added at all.
        if (!dataManager.instance.saveObj.showFlyerBtn)
        {
            flyerBtn.SetActive(false);
            levelStateEvent.AddListener((levelDataGoal type, int index) => _levelStateEvent(type, index));
        }

        // フライヤーの残り時間
        if (dataManager.instance.systemSaveObj.freeAddCharaTime > 0) {
            addCharaCountDown(flyerType.free, dataManager.instance.systemSaveObj.freeAddCharaTime);
        }
        
        // フライヤーの残り時間
        if (dataManager.instance.systemSaveObj.buyAddCharaTime > 0)
        {
            addCharaCountDown(flyerType.buy, dataManager.instance.systemSaveObj.buyAddCharaTime);
        }

        // assetLoaderが無かったら出してあげる
        if (!GameObject.FindWithTag("assetLoader")) {
            Instantiate(loaderPrefab, Vector3.zero, Quaternion.identity);
        }
    }
   
    private void _levelStateEvent(levelDataGoal type, int index) {
        // Guards against a second reveal once the flag is saved as true.
        if (dataManager.instance.saveObj.showFlyerBtn) return;

        // After 2.5 seconds, sets the saved flag, shows the button and posts a level comment. The
        // flag is only set inside the delay, so the guard above only applies after it fires.
        StartCoroutine(fieldSean.instance.delay(2.5f, () => {
            dataManager.instance.saveObj.showFlyerBtn = true;
            flyerBtn.SetActive(true);

            commentManager.instance.newEvent(contentsType.level, 0);

        }));
    }

    void Start() {
        // Runs in Start rather than Awake so that dataManager and its completeObjWrap are set up.
        tutorialSetUp();

        // Purchase results from IAPManager are routed to IAPEvent below.
        IAPManager.instance.IAPEvent.AddListener((IAPType type, string itemName) => IAPEvent(type, itemName));

        // 2話目がみれるボタン
        uCanWatchSecondStoryBtn();

        // 評価で追加チップ
        hyoukaSpecialPopUpBtn();
        
        // シェアで追加チップ
        shareSpecialBtn();
        
        // プレゼントが出せそうだったら出す
        showPresent();
        
        // バニー様が出せそうなら出す
        showBunney();

        // socialinfoをAssetBundleから取ってくる
        StartCoroutine(getSocialInfoFromServer());
    }

    IEnumerator getSocialInfoFromServer() {
        socialInfo socialInfoObj = null;

        // Waits for the asset load to finish; the callback only records the result.
        yield return StartCoroutine(assetLoader.instance.load<socialInfo>("socialinfo", "socialinfo", (loaded) => {
            socialInfoObj = loaded;
        }));

        // A null result keeps the inspector's socialInfoMation.
        if(socialInfoObj != null) {
            socialInfoMation = socialInfoObj;
        }
    }

    /// <summary>
    /// Handles only the product ids at indexes 0 to 3 of BuyItemsIAP; other ids on success are
    /// ignored.
    /// </summary>
    private void IAPEvent(IAPType type, string itemName) {
        if(type == IAPType.buyItemSuccess) {
            if(itemName == instance.BuyItemsIAP[0]) {  // 無料の回数
                // Refills the paid flyer count to the maximum rather than adding to it.
                dataManager.instance.saveObj.buyFlyerCount = BuyFliyerMaxCount;
                soundManager.instance.PlaySe("buy_item", soundManger_clipState.SE);

            } else if(itemName == instance.BuyItemsIAP[1]) {  // コイン買う
                // The coin amount comes from buyCoinPanel, keyed by product id. Values of zero or
                // below add nothing and only log an error.
                int _money = buyCoinPanel.getCoin(instance.BuyItemsIAP[1]);

                if (_money > 0) {
                    addAndShowMoneyLoad(_money);
                    soundManager.instance.PlaySe("buy_item", soundManger_clipState.SE);
                } else {
                    Debug.LogError("coinの値が0か-1だよ");
                }
            } else if(itemName == instance.BuyItemsIAP[2]) {  // コイン買う
                int _money = buyCoinPanel.getCoin(instance.BuyItemsIAP[2]);

                if (_money > 0) {
                    addAndShowMoneyLoad(_money);
                    soundManager.instance.PlaySe("buy_item", soundManger_clipState.SE);
                } else {
                    Debug.LogError("coinの値が0か-1だよ");
                }
            } else if (itemName == instance.BuyItemsIAP[3]) {  // コイン買う
                int _money = buyCoinPanel.getCoin(instance.BuyItemsIAP[3]);

                if (_money > 0) {
                    addAndShowMoneyLoad(_money);
                    soundManager.instance.PlaySe("buy_item", soundManger_clipState.SE);
                } else {
                    Debug.LogError("coinの値が0か-1だよ");
                }
            }

        } else if (type == IAPType.buyItemFail && itemName != string.Empty) {

            NativeMessenger.ShowAlert(itemName, () => {
            });

        } else if (type == IAPType.buyItemSuccessNetworkMessage) {

            NativeMessenger.ShowAlert(itemName, () => {
            });
        }
    }

    void Update() {
        myUpdate.Invoke();
    }
    
    // アプリが落ちて再開した時
    void OnApplicationPause(bool isPause) {
        // On pause, the close time is stored. On resume, load runs again, so time spent in the
        // background counts toward the present timer and the free flyer time.
        if (isPause) {
            savePause();
        } else {
            load();
        }
    }

    // 時間を止める、解除する
    public void stopTime(bool _isStopTime) {
        // Only fires stopTimeEvent when the state changes, so repeated calls with the same value
        // are silent.
        if (_isStopTime == isStopTime) return;

        isStopTime = _isStopTime;
        stopTimeEvent.Invoke(isStopTime);
    }

    // お金を加算してUI表示
    public void addAndShowMoney(int _money, bool onlyShowMoney = false) {
        // どこで貰ったかの数値をカウント
        howGetMoney.howGetMoney(_money);

        // With onlyShowMoney, the saved money stays as it is while the in-memory total and the UI
        // still change. This suits amounts already written to the save elsewhere.
        if (!onlyShowMoney) {
            dataManager.instance.saveObj.money += _money;
        }

        money += _money;
        moneyUI.ShowMoney(_money);

        // Negative amounts are reported as spending; zero or more plays the coin sound instead.
        if (_money < 0) {  // お金を使うのだったら
            googleAnalytics.useMoney(_money);
        } else {
            soundManager.instance.PlaySe("add_money", soundManger_clipState.SE_PRELOAD);
        }
    }

    // お金を加算してロードされた演出をする
    public void addAndShowMoneyLoad(int _money) {
        moneyUI.loadMoneyAndAnim(_money);
        dataManager.instance.saveObj.money += _money;

        money += _money;

        if(_money < 0) {  // お金を使うのだったら
            googleAnalytics.useMoney(_money);
        }
    }

    /// <summary>
    /// Stops any running free flyer countdown before starting a new one, so only one coroutine ever
    /// decrements freeFlayerTime.
    /// </summary>
    public void flyerCountDown(int maxCount = -1) {
        if (flayerTimeCorutine != null) {
            StopCoroutine(flayerTimeCorutine);
        }

        flayerTimeCorutine = StartCoroutine(_flyerCountDown(maxCount));
    }

    // 広告視聴後フライヤータイマースタート
    IEnumerator _flyerCountDown(int maxCount = -1) {
        // フリーフライヤーの残り時間
        dataManager.instance.systemSaveObj.freeFlayerTime = maxCount == -1 ? freeFlyerNextWaitTime + 1 : maxCount + 1;

        while (true) {
            // 1秒経ったら広告表示可にする-2が入ってたらoff
            if (dataManager.instance.systemSaveObj.freeFlayerTime == -2) {
                dataManager.instance.systemSaveObj.freeFlayerTime = 0;
                yield break;
            }

            dataManager.instance.systemSaveObj.freeFlayerTime--;

            save();
            yield return waitTime;
        }
    }

    // 広告視聴後一番優しい子供さんが来るやつ
    public void addCharaCountDown(flyerType type, int maxCount = -1) {
        if (addCharaCorutine[(int)type] != null) {
            StopCoroutine(addCharaCorutine[(int)type]);
        }

        addCharaCorutine[(int)type] = type == flyerType.free ?
         StartCoroutine(_freeAddCharaCountDown(maxCount)) : 
         StartCoroutine(_buyAddCharaCountDown(maxCount));
    }
    /// <summary>
    /// Default length is the inspector time + 1 plus the saved room bonus; with 60 and 30 it starts
    /// at 91. A given maxCount is used as is, so a resumed count gets no bonus again. Reaching -2
    /// runs a flyer level-up check before stopping.
    /// </summary>
    IEnumerator _freeAddCharaCountDown(int maxCount) {
        // 一番優しい子供さんが来るやつのタイム
        if (maxCount == -1) {
            dataManager.instance.systemSaveObj.freeAddCharaTime = freeFlyerAutoClickTime + 1;

            // 部屋追加で追加時間があれば足す
            dataManager.instance.systemSaveObj.freeAddCharaTime += dataManager.instance.saveObj.roomAddFlyerTime;
        } else {
            dataManager.instance.systemSaveObj.freeAddCharaTime = maxCount + 1;
        }

        // 一番優しい子供さんが来るやつ
        while (true) {
            // 1秒経ったらまた沸かせる-2が入ってたらoff
            if (dataManager.instance.systemSaveObj.freeAddCharaTime == -2) {
                dataManager.instance.systemSaveObj.freeAddCharaTime = 0;

                // 無料ブーストのレベルアップ！を起こす
                dataManager.instance.checkLevelUp(levelDataGoal.flyer, 1, true);

                yield break;
            }
            dataManager.instance.systemSaveObj.freeAddCharaTime--;
            save();
            yield return waitTime;
        }
    }
    /// <summary>
    /// Mirrors the free countdown but uses buyAddCharaTime and the paid default length, and it also
    /// runs the flyer level-up check at the end.
    /// </summary>
    IEnumerator _buyAddCharaCountDown(int maxCount) {
        // 一番優しい子供さんが来るやつのタイム
        if (maxCount == -1) {
            dataManager.instance.systemSaveObj.buyAddCharaTime = buyFlyerAutoClickTime + 1;

            // 部屋追加で追加時間があれば足す
            dataManager.instance.systemSaveObj.buyAddCharaTime += dataManager.instance.saveObj.roomAddFlyerTime;

        } else {
            dataManager.instance.systemSaveObj.buyAddCharaTime = maxCount + 1;
        }

        // 一番優しい子供さんが来るやつ
        while (true) {
            // 1秒経ったらまた沸かせる-2が入ってたらoff
            if (dataManager.instance.systemSaveObj.buyAddCharaTime == -2) {
                dataManager.instance.systemSaveObj.buyAddCharaTime = 0;

                // 無料ブーストのレベルアップ！を起こす
                dataManager.instance.checkLevelUp(levelDataGoal.flyer, 1, true);

                yield break;
            }
            dataManager.instance.systemSaveObj.buyAddCharaTime--;
            save();
            yield return waitTime;
        }
    }
    
    // アプリ終了時に現在時刻を保存
    private void savePause() {
        DateTime saveTime = DateTime.Now;
        dataManager.instance.systemSaveObj.closeAppTime = saveTime.ToBinary().ToString();
        closeToOpenSeconds = 0;

        save();
    }

    private void save() {   // データ保存
        dataManager.instance.saveSystemData();
    }

    /// <summary>
    /// Also runs on every resume, not only at launch.
    /// </summary>
    private void load() {  // データロード
        // 開いたときに閉じた秒数検査

        // 開いてた時間を閉じていた時間で　足す
        if (dataManager.instance.systemSaveObj.closeAppTime != string.Empty) {
            string timeBinary = dataManager.instance.systemSaveObj.closeAppTime;

            DateTime closeAppTime = DateTime.FromBinary(System.Convert.ToInt64(timeBinary));
            // Whole seconds between closing and now; the stored string is cleared afterwards so
            // the same gap is never counted twice.
            closeToOpenSeconds = (int)Math.Floor((DateTime.Now - closeAppTime).TotalSeconds);
            dataManager.instance.saveObj.presentTime += closeToOpenSeconds;

            dataManager.instance.systemSaveObj.closeAppTime = string.Empty;
        }

        // フリーフライヤー
        if (dataManager.instance.systemSaveObj.freeFlayerTime <= 0) {
            dataManager.instance.systemSaveObj.freeFlayerTime = 0;
        } else {
            int _time = dataManager.instance.systemSaveObj.freeFlayerTime - closeToOpenSeconds;
            dataManager.instance.systemSaveObj.freeFlayerTime = 0;
            if (_time > 0) {
                flyerCountDown(_time);
            }
        }

        // プレゼント時間まわす
        showPresent();
    }

    /// <summary>
    /// Sends without an Authorization header; the other overload adds one when basics is not empty.
    /// </summary>
    public void post(string url, string bodyJsonString, Action<bool, string> callBack) {
        StartCoroutine(_Post(url, bodyJsonString, callBack, string.Empty));
    }

    public void post(string url, string bodyJsonString, Action<bool, string> callBack, string basics) {
        StartCoroutine(_Post(url, bodyJsonString, callBack, basics));
    }
    

    /// <summary>
    /// Sends the string as a UTF-8 JSON body and buffers the reply. Only status 200 counts as
    /// success and passes the body text; anything else passes the request's error text, or a fixed
    /// message if there is none.
    /// </summary>
    IEnumerator _Post(string url, string bodyJsonString, Action<bool, string> callBack, string basics) {
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(bodyJsonString);
        request.uploadHandler = (UploadHandler)new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = (DownloadHandler)new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json; charset=UTF-8");

        if(basics != string.Empty) {
            // basics must already be the encoded credential; only the "Basic " prefix is added
            // here.
            request.SetRequestHeader("Authorization", "Basic " + basics);
        }

        yield return request.Send();

        if (request.responseCode == 200) { //　成功
            callBack(true, request.downloadHandler.text);
        } else if (request.error != null) { // エラー
            callBack(false, request.error);
        } else {
            callBack(false, "エラーが発生しました");
        }
    }
    
    private void tutorialSetUp() {
        // チュートリアルが終わってないときにここがTrueだったら出す
        if (dataManager.instance.saveObj.hasTutorial && !GameObject.FindWithTag("tutorial")) {
            GameObject tutorialPrefab = dataManager.instance.loadPrefab(
                contentsType.empty, "tutorial/tutorialManager");

            var tutorialObj = Instantiate(tutorialPrefab, 
                Vector3.zero, Quaternion.identity);

            // Parents it under completeObjWrap without keeping world position and activates that
            // wrapper so it is visible.
            tutorialObj.transform.SetParent(dataManager.instance.completeObjWrap.transform, false);
            dataManager.instance.completeObjWrap.SetActive(true);
        }
    }

    public void tutorial(tutorialType type, int itemID = 0) {
        // After the tutorial is done, every call does nothing.
        if (dataManager.instance.saveObj.hasTutorial == false) return;

        // The story panel is closed before listeners hear that the first story has finished.
        if(type == tutorialType.finishFirstStory) {
            // 1話目が終わったら
            animateMenuPanels.close(panelName.story);
        }

        tutorialEvent.Invoke(type, itemID);
    }

    // シェア
    public void socialShareChoser(System.Action callBack = null) {
        // The choice is made in priority order: the second-story unlock share comes first, then
        // the coin share, then a plain share. The plain share marks the share done and runs
        // callBack only on success.
        if(dataManager.instance.saveObj.showSecondStory == false) {
            instance.uCanWatchSecondStoryPopUp();
        } else if (dataManager.instance.saveObj.shareSpecialBtn) {
            instance.shareSpecialPopUp();
        } else {
            instance.shareManger.setDifferentContents(shareChooseBox.shareType.FACEBOOK, null, null);

            shareManger.share(null,
                socialInfoMation.useShareImg ?
                    socialShareImgName : null,
                (social.Result result) => {
                    if (result.IsSucceeded) {
                        commentManager.instance.showEvent(commentEvent.thanksShare, contentsType.empty, 0);
                        dataManager.instance.saveObj.endSocialShare = true;

                        if (callBack != null) {
                            callBack();
                        }
                    }
                });
        }
    }

    public void hideAllShareBtn() {
        // Clears the saved button flags and hides the shared button; each popup calls this first
        // and restores its own flag if the popup's second callback runs.
        dataManager.instance.saveObj.shareSpecialBtn = false;
        dataManager.instance.saveObj.hyoukaSpecialBtn = false;
        dataManager.instance.saveObj.shareSpecialBtn = false;
        shereEventBtn.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Index into saveObj.hasStory unlocked by a successful share.
    /// </summary>
    public readonly int sharaServiceSecondStoryID = 1;  // シェアサービスの2話目チケット

    public void uCanWatchSecondStoryPopUp() {
        hideAllShareBtn();

        sherePopUp.setUpAndShow("シェアすると2話目がみれるよ", "シェアして2話みる", () => {
            instance.shareManger.setDifferentContents(shareChooseBox.shareType.FACEBOOK, null, null);

            shareManger.share(null,
                socialInfoMation.useShareImg ?
                    socialShareImgName : null,
                (social.Result result) => {
                    if (result.IsSucceeded) {
                        // A successful share unlocks the story, announces it through newEvent,
                        // marks the second story as seen and retires its button for good.
                        dataManager.instance.saveObj.hasStory[sharaServiceSecondStoryID] = true;                        
                        newEvent.Invoke(contentsType.story, sharaServiceSecondStoryID, true);
                        
                        commentManager.instance.showEvent(commentEvent.thanksShare, contentsType.empty, 0);
                        dataManager.instance.saveObj.endSocialShare = true;

                        dataManager.instance.saveObj.showSecondStory = true;
                        dataManager.instance.saveObj.showSecondStoryBtn = false;

                        this.sherePopUp.hide();
                    }
                });
        }, 
        ()=>{
            // This second callback, given to setUpAndShow, brings the share button back with this
            // popup attached.
            dataManager.instance.saveObj.showSecondStoryBtn = true;
            uCanWatchSecondStoryBtn();
        });
    }

    public void uCanWatchSecondStoryBtn() {
        if (dataManager.instance.saveObj.showSecondStoryBtn) {
            setUpAndShowShareEventBtn(uCanWatchSecondStoryPopUp, "シェアして2話みる");
        } 
    }

    /// <summary>
    /// Retires the second-story offer without a share, so socialShareChoser skips straight to the
    /// later options.
    /// </summary>
    public void uCanWatchSecondStoryBtn_neverShow() {
        shereEventBtn.gameObject.SetActive(false);
        dataManager.instance.saveObj.showSecondStory = true;
        dataManager.instance.saveObj.showSecondStoryBtn = false;
    }

    public void shareSpecialPopUp() {
        hideAllShareBtn();
        sherePopUp.setUpAndShow("シェアすると500コインもらえるよ", "シェアする", () => {
            instance.shareManger.setDifferentContents(shareChooseBox.shareType.FACEBOOK, null, null);

            shareManger.share(null, 
                socialInfoMation.useShareImg ? 
                    socialShareImgName : null, 
                (social.Result result) => {
                    if (result.IsSucceeded) {
                        // Goes through addAndShowMoney, so the 500 coins are also written to the
                        // save.
                        addAndShowMoney(500);
                        soundManager.instance.PlaySe("get_present", soundManger_clipState.SE);

                        dataManager.instance.saveObj.endSocialShare = true;
                        dataManager.instance.saveObj.shareSpecial = true;
                        dataManager.instance.saveObj.shareSpecialBtn = false;

                        this.sherePopUp.hide();
                    }
            });

        }, 
        () => {
            dataManager.instance.saveObj.shareSpecialBtn = true;
            shareSpecialBtn();
        });
    }

    public void shareSpecialBtn() {
        if (dataManager.instance.saveObj.shareSpecialBtn) {
            setUpAndShowShareEventBtn(shareSpecialPopUp, "シェアしてコイン");
        }
    }

    // レビュー
    public void hyoukaChoser(System.Action callBack = null) {

        // With the saved special flag set, the reward popup is shown; otherwise a plain review
        // prompt runs the caller's callback after success.
        if (dataManager.instance.saveObj.hyoukaSpecialBtn) {
            instance.hyoukaSpecialPopUp();
        } else {
            instance.hyoukaAppSetAndShow(() => {
                if (callBack != null) {
                    callBack();
                }
                googleAnalytics.share("hyouka_default", "store");
            });
        }
    }
    
    public void hyoukaSpecialPopUp() {
        hideAllShareBtn();

        sherePopUp.setUpAndShow("評価すると500コインもらえるよ", "評価する", () => {
            // The coins are granted only in the success callback of hyoukaAppSetAndShow, so a
            // failed review prompt gives nothing.
            hyoukaAppSetAndShow(() => {
                addAndShowMoney(500);
                soundManager.instance.PlaySe("get_present", soundManger_clipState.SE);

                dataManager.instance.saveObj.hyoukaSpecial = true;
                dataManager.instance.saveObj.hyoukaSpecialBtn = false;

                googleAnalytics.share("hyouka_special_popup", "store");

                this.sherePopUp.hide();
            });

        }, 
        () => {
            dataManager.instance.saveObj.hyoukaSpecialBtn = true;
            hyoukaSpecialPopUpBtn();
        });
    }

    public void hyoukaSpecialPopUpBtn() {
        if (dataManager.instance.saveObj.hyoukaSpecialBtn) {
            setUpAndShowShareEventBtn(hyoukaSpecialPopUp, "評価してコイン");
        }
    }

    public void hyoukaAppSetAndShow(System.Action callBack = null) {
        // On success, the caller's callback runs after the thank-you comment and the endReview
        // flag. Of the failure types, only noNetwork shows an alert; the rest do nothing.
        hyoukaApp.show(storeUrl,
           () => {
               commentManager.instance.showEvent(commentEvent.thanksHyouka, contentsType.empty, 0);
               dataManager.instance.saveObj.endReview = true;

               if (callBack != null) {
                   callBack.Invoke();
               }
           },   // 賛同事項へ行く押したとき

        (hyoukaApp.failType type) => {  // 失敗した

            if (type == hyoukaApp.failType.noNetwork) {
                NativeMessenger.ShowAlert("インターネットに接続できません", () => {
                });
            }

        });
    }

    private void setUpAndShowShareEventBtn(UnityAction addFunc, string txt) {
        // All listeners are removed first, so the one shared button only ever runs the action set
        // up most recently.
        shereEventBtn.onClick.RemoveAllListeners();
        shereEventBtn.onClick.AddListener(addFunc);

        shereEventTxt.text = txt;

        shereEventBtn.gameObject.SetActive(true);
    }

    // プレゼントを表示するかを検査する
    private void showPresent() {
             
        // オフラインだったら表示しない
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            return;
        }

        // プレゼントが出る時間になって無かったら表示しない
        if (dataManager.instance.saveObj.presentTime < 3750) {
            return;
        }

        // プレゼントを出す
        if (!GameObject.FindWithTag("present")) {
            // A present spawns only when the device is online, the saved present time has reached
            // 3750 and no object tagged "present" exists. presentTime is reset only when one
            // actually spawns.
            GameObject presentPrefab = dataManager.instance.loadPrefab(
               contentsType.empty, presentPrefabName);

            dataManager.instance.saveObj.presentTime = 0;

            var presentObj = Instantiate(presentPrefab, 
                presentPos[0], Quaternion.identity);

            field_present script = presentObj.GetComponent<field_present>();
            script.init(fieldGetMoneyWrap, fieldGetMoney);
        }
    }

    // バニー様が出せる時間だったら出す
    private void showBunney() {
        // 起動回数が7の倍数のときだけ出す
        if (dataManager.instance.saveObj.openCloseApp % 7 != 0) return;
        
        // かぶらなかったら出す
        if (!GameObject.FindWithTag("bunney")) {
            // The tag check happens before the 20-second wait. A launch count of 0, 7 or 14 passes
            // the modulo check above.
            StartCoroutine(_showBunney());
        }
    }

    // アプリ起動後少し待ってから表示させる
    private IEnumerator _showBunney() {
        // The delay keeps the bunny from appearing at the moment of launch.
        yield return new WaitForSeconds(20);

        GameObject prefab = 
            dataManager.instance.loadPrefab(contentsType.empty, bunneyPrefabName);

        GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        cm_charaController script = obj.GetComponent<cm_charaController>();
        script.init(fieldGetMoneyWrap, fieldGetMoney, bunneyMoveRoot);
    }

    // 秒をフォーマットに変更するためのもの
    public string secondToTimeFormat(int seconds) {
        // Shows only the minutes and seconds parts, so hours are not shown: 3725 seconds becomes
        // "02:05".
        TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
        sb.Length = 0;
        sb.AppendFormat("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        return sb.ToString();
    }

    // 特定のストーリーを開く目用に公開
    public void showStory(int storyID) {
        // Passes the id straight to the story panel.
        storyPanel.showStory(storyID);
    }
}
