/*
 * Wraps Unity IAP for consumable products and reports outcomes to the UI through IAPEvent, as an
 * IAPType plus a string that holds a message, a product ID or nothing. InitializeIAP registers the
 * products, the per-product states and the receipt validator, then starts store initialization,
 * which ends in OnInitialized or OnInitializeFailed. OnInitialized replaces the buy-button
 * listener with one that starts a purchase by the button's index into the store's product list.
 * ProcessPurchase validates receipts. On Google Play with OLC false, it posts the receipt to a
 * server and confirms the purchase only in the server's success callback. While isProsessPurchase
 * is set, buy clicks are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

/// <summary>
/// The string depends on the type: a user-facing message for failures, a product ID for loading,
/// success and single-item updates, and empty for initSuccess, initUI and full updates.
/// </summary>
[Serializable]public class iapEvent : UnityEvent<IAPType, string> { }
/// <summary>
/// The int is the button key, which OnInitialized uses as an index into m_Controller.products.all,
/// so button order must match the store's product order.
/// </summary>
[Serializable]public class iapClickBuyBtnEvent : UnityEvent<int> { }

public class UnityIAPStoreListener : IStoreListener {

    public iapEvent IAPEvent = new iapEvent();
    /// <summary>
    /// InitializeIAP creates this event with a listener that only reports offline or initialization
    /// errors, and OnInitialized swaps that listener for the purchasing one.
    /// </summary>
    public iapClickBuyBtnEvent IAPClickBuyBtnEvent;

    // 購入復元ボタン
    private Button itemRestoreBtn;

    // 購入確認エリア
    private Dictionary<string, IAPItemState> itemState;

    // Unity IAP objects 
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;
    /// <summary>
    /// Set when a purchase starts. Cleared by OnPurchaseFailed, by the offline and invalid-receipt
    /// exits of ProcessPurchase, by the local-grant path, and in the server callback.
    /// </summary>
    private bool isProsessPurchase;

    // 初期化失敗時のエラーメッセージ
    private string buyItemsIAPInitFailMsg = string.Empty;
    /// <summary>
    /// Sized from the items given to InitializeIAP and filled by InitUI in store product order.
    /// They hold empty strings until the store has initialized.
    /// </summary>
    public string[] itemPrices { get; private set; }
    public string[] itemNames { get; private set; }

    /// <summary>
    /// Created in InitializeIAP from the Google Play and Apple tangle data and the bundle
    /// identifier. ProcessPurchase uses it to check each receipt.
    /// </summary>
    private CrossPlatformValidator validator;

    /// <summary>
    /// Picks how ProcessPurchase finishes a Google Play purchase: false posts the receipt to the
    /// server and confirms later, true records the transaction locally and completes at once.
    /// </summary>
    private bool OLC = default;
    // 送信エラーメッセージ
    private List<string> errorMsg = new List<string> {
        "インターネットに接続できません。",
        "購入機能が利用できませんでした。時間を置いてお試しください。改善されない場合はアプリまたは端末の再起動をおすすめします",
        "購入リクエストをしましたがすでに処理中でした。改善されない場合はアプリまたは端末の再起動をおすすめします",
        "原因不明のエラー。改善されない場合はアプリまたは端末の再起動をおすすめします",
        "[課金機能]ストアが、このアプリケーションは「不明」と報告しています。",
        "[課金機能]デバイス設定で課金機能が無効です",
        "[課金機能]購入できる商品を探せませんでした",
        "[課金機能]原因不明のエラー。現在課金機能は利用できません。",
    };

    private string buySuccessMassage = "購入処理完了です。\nご購入ありがとうございます。";

    // ネトワーク通信のURL
    private string checkURL {
        get => "https://api.game-studio.example/iap/google_IAP.php";
    }

    /// <summary>
    /// Unity IAP calls this once the store is ready. It keeps the controller, hooks the Apple
    /// deferred-purchase callback, fills names and prices, and clears any earlier init failure
    /// message. It then installs the purchasing click listener and finally raises initSuccess,
    /// after initUI and updateUI have fired.
    /// </summary>
    public void OnInitialized ( IStoreController controller, IExtensionProvider extensions ) {

        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        // Needs itemPrices and itemNames sized by InitializeIAP. The position of each product in
        // products.all becomes its array index.
        InitUI(controller.products.all);
        buyItemsIAPInitFailMsg = string.Empty;

        // ボタンが押された時のイベント
        IAPClickBuyBtnEvent.RemoveAllListeners();
        IAPClickBuyBtnEvent.AddListener(btnKey => {
            // An offline click only reports errorMsg[0]. It leaves the busy flag and item state
            // untouched.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[0]);
                return;
            }

            // Clicks made while a purchase is in progress, or before a controller exists, are
            // ignored without any message.
            if (!isProsessPurchase && m_Controller != null) {
                // 課金できるか確認
                isProsessPurchase = true;
                // btnKey picks a product by position, for example key 1 is the second product in
                // products.all, and WithID then fetches the same product by its ID. btnKey must be
                // within the list's range.
                Product product = m_Controller.products.WithID(m_Controller.products.all[btnKey].definition.id);
                if (product != null && product.availableToPurchase) {
                    // On Android a developer payload string is passed as the second argument.
                    // Other platforms use the single-argument overload.
                    if (Application.platform == RuntimePlatform.Android) {
                        m_Controller.InitiatePurchase(m_Controller.products.all[btnKey], "YOUR_DEVELOPER_PAYLOAD");
                    } else {
                        m_Controller.InitiatePurchase(m_Controller.products.all[btnKey]);
                    }
                    // 課金を行う
                    setItemState(m_Controller.products.all[btnKey].definition.id, IAPItemState.waitLoading);

                    // 課金を投げたのでイベント
                    string itemGroup = btnKey == 0 ? "ticket" : "coin";
                    // Analytics gets the title, the group (key 0 is "ticket", any other key is
                    // "coin"), the product ID, the price truncated to int, the currency and the
                    // price as double.
                    googleAnalytics.selectIAPContent(
                        m_Controller.products.all[btnKey].metadata.localizedTitle,
                        itemGroup,
                        m_Controller.products.all[btnKey].definition.id,
                        (int)m_Controller.products.all[btnKey].metadata.localizedPrice,
                        m_Controller.products.all[btnKey].metadata.isoCurrencyCode,
                        (double)m_Controller.products.all[btnKey].metadata.localizedPrice
                        );

                } else {
                    // If the product is missing or not purchasable, its state goes back to idle
                    // and errorMsg[1] is shown.
                    setItemState(m_Controller.products.all[btnKey].definition.id, IAPItemState.idle);
                    IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[1]);
                }
            }
        });

        if (m_Controller != null) {
            // UI上のボタンを反映
            UpdateUI();
        }
        IAPEvent.Invoke(IAPType.initSuccess, string.Empty);
    }

    // 購入対応
    public PurchaseProcessingResult ProcessPurchase ( PurchaseEventArgs e ) {

        // When offline, the method reports errorMsg[0], clears the busy flag and returns Pending.
        // This leaves the purchase unconfirmed, so the store can deliver it again later.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[0]);
            isProsessPurchase = false;
            return PurchaseProcessingResult.Pending;
        }

        // nowLoading carries the product ID. The waitLoading state makes isItemCanUse return false
        // for that product until a result arrives.
        IAPEvent.Invoke(IAPType.nowLoading, e.purchasedProduct.definition.id);
        isProsessPurchase = true;
        setItemState(e.purchasedProduct.definition.id, IAPItemState.waitLoading);

        // 通信処理(ios + aoud)
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {

            // Validate throws IAPSecurityException on a receipt that fails checking, which the
            // catch below turns into a completed purchase with no grant.
            try {
                var result = validator.Validate(e.purchasedProduct.receipt);
                foreach (IPurchaseReceipt productReceipt in result) {
                    // A receipt whose product ID differs from the delivered product is logged as
                    // improper and completed, so the store stops delivering it and nothing is
                    // granted.
                    if (productReceipt.productID != e.purchasedProduct.definition.id) {
                        googleAnalytics.failIAP(productReceipt.transactionID, e.purchasedProduct.metadata.isoCurrencyCode, (double)e.purchasedProduct.metadata.localizedPrice, "improper_data", "defalent_definition_id");
                        return PurchaseProcessingResult.Complete;
                    }

                    // すでに対応済みの支払いならおかしい
                    if (dataManager.instance.isHasKeyBuyFlyer(productReceipt.transactionID)) {
                        // A transaction ID already stored locally means it was granted before.
                        // Completing it closes the purchase without granting twice.
                        googleAnalytics.failIAP(productReceipt.transactionID, e.purchasedProduct.metadata.isoCurrencyCode, (double)e.purchasedProduct.metadata.localizedPrice, "improper_data", "has_local_transactionID");
                        return PurchaseProcessingResult.Complete;
                    }

                    // For Google Play purchases, we have a little extra data we can validate
                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    // Only Google Play receipts enter this block. Receipts from other stores fall
                    // through, and the OLC check after the loop decides the result.
                    if (google != null) {
                        // 支払い状態に問題があれば辞めて
                        if (google.purchaseState != GooglePurchaseState.Purchased) {
                            // A Google purchase state other than Purchased reports errorMsg[2] and
                            // returns Pending, leaving the purchase open.
                            IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[2]);
                            return PurchaseProcessingResult.Pending;
                        }
                        // With OLC false the post is asynchronous. ProcessPurchase returns Pending
                        // below before the callback runs, and the callback later confirms the
                        // purchase with ConfirmPendingPurchase.
                        if (!OLC) {
                            // アイテム付与サーバープログラムへのポスト
                            gameManager.instance.post(
                                checkURL,
                                e.purchasedProduct.receipt,
                                (isSuccess, msg) => {

                                    // アイテム付与を完了
                                    isProsessPurchase = false;
                                    // The busy flag and item state are reset whatever the server
                                    // answered.
                                    setItemState(e.purchasedProduct.definition.id, IAPItemState.idle);
                                    // On success the code announces the grant, refreshes that
                                    // product's UI, confirms the pending purchase, and stores the
                                    // transaction ID so a redelivery is refused. Any exception in
                                    // these steps reports errorMsg[1] and logs analytics. On a
                                    // server failure the purchase stays unconfirmed and
                                    // errorMsg[1] is shown.
                                    if (isSuccess) {
                                        try {
                                            IAPEvent.Invoke(IAPType.buyItemSuccess, e.purchasedProduct.definition.id);
                                            // 支払いがされたならボタンを書き換え
                                            UpdateUI(e.purchasedProduct.definition.id);
                                            // 互換性のを確認の旗
                                            m_Controller.ConfirmPendingPurchase(e.purchasedProduct);

                                            // ローカルデータにbuy終えたの記録
                                            dataManager.instance.addKeyBuyFlyer(productReceipt.transactionID);

                                            IAPEvent.Invoke(IAPType.buyItemSuccessNetworkMessage, buySuccessMassage);
                                        } catch (Exception) {
                                            IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[1]);
                                            googleAnalytics.failIAP(productReceipt.transactionID, e.purchasedProduct.metadata.isoCurrencyCode, (double)e.purchasedProduct.metadata.localizedPrice, "improper_data", "has_server_transactionID");
                                        }
                                    } else {
                                        //サーバで例外が発生
                                        IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[1]);
                                    }
                                },
                                "YOUR_SERVER_CREDENTIAL"
                                );
                        } else {
                            /// 仕必ずしも完了まで待つ必要はないので例えローカルでも時間をかけず受け取り確認する
                            ///ローカルデータにbuy終えたの記録
                            dataManager.instance.addKeyBuyFlyer(productReceipt.transactionID);
                        }
                    }
                }
            } catch (IAPSecurityException) {
                // A receipt rejected by the validator clears the busy flag and state, and returns
                // Complete without granting anything.
                isProsessPurchase = false;
                setItemState(e.purchasedProduct.definition.id, IAPItemState.idle);
                return PurchaseProcessingResult.Complete;
            }
        }

        // インストアアイテム付与サンプルプログラム
        if (!OLC) {
            // Pending keeps the purchase open until the server callback confirms it.
            return PurchaseProcessingResult.Pending;
        } else {
            // With OLC set, the grant is reported at once and Complete closes the purchase in the
            // store.
            setItemState(e.purchasedProduct.definition.id, IAPItemState.idle);
            // 支払いがされたならコールバック
            IAPEvent.Invoke(IAPType.buyItemSuccess, e.purchasedProduct.definition.id);
            UpdateUI(e.purchasedProduct.definition.id);
            isProsessPurchase = false;
            return PurchaseProcessingResult.Complete;
        }
    }

    // 購入失敗時に呼ばれる関数
    public void OnPurchaseFailed ( UnityEngine.Purchasing.Product item, PurchaseFailureReason r ) {

        // ProductUnavailable, SignatureInvalid, PaymentDeclined and any reason not listed here
        // show no message to the user.
        switch (r) {
            case PurchaseFailureReason.PurchasingUnavailable:
                IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[1]);
                break;

            case PurchaseFailureReason.ExistingPurchasePending:
                IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[2]);
                break;

            case PurchaseFailureReason.ProductUnavailable:
                break;

            case PurchaseFailureReason.SignatureInvalid:
                break;

            case PurchaseFailureReason.PaymentDeclined:
                break;

            case PurchaseFailureReason.Unknown:
                IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[3]);
                break;

        }
        // Every failure, with or without a message, clears the busy flag, returns the product to
        // idle, refreshes its UI and logs the reason name to analytics.
        isProsessPurchase = false;
        setItemState(item.definition.id, IAPItemState.idle);
        UpdateUI(item.definition.id);
        googleAnalytics.failIAP(item.transactionID, item.metadata.isoCurrencyCode, (double)item.metadata.localizedPrice, "data_error", r.ToString());
    }

    public void OnInitializeFailed ( InitializationFailureReason error ) {

        // The message is kept in buyItemsIAPInitFailMsg so the pre-initialization click listener
        // can repeat it. For example, NoProductsAvailable stores and raises errorMsg[6].
        switch (error) {
            case InitializationFailureReason.AppNotKnown:
                buyItemsIAPInitFailMsg = errorMsg[4];
                IAPEvent.Invoke(IAPType.initFail, errorMsg[4]);
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                buyItemsIAPInitFailMsg = errorMsg[5];
                IAPEvent.Invoke(IAPType.initFail, errorMsg[5]);
                break;
            case InitializationFailureReason.NoProductsAvailable:
                buyItemsIAPInitFailMsg = errorMsg[6];
                IAPEvent.Invoke(IAPType.initFail, errorMsg[6]);
                break;
            default:
                buyItemsIAPInitFailMsg = errorMsg[7];
                IAPEvent.Invoke(IAPType.initFail, errorMsg[7]);
                break;
        }
    }

    // IAP 初期化1 購入するItemと必要なら購入時のbuttonを入力してIAPを初期化
    public void InitializeIAP ( string[] items, Button restoreBtn = null ) {
        // The fallback listener is added only when the event is first created. It reports offline
        // or a stored init failure and is replaced by OnInitialized.
        if (IAPClickBuyBtnEvent == null) {
            IAPClickBuyBtnEvent = new iapClickBuyBtnEvent();

            // ボタンが押された時のイベント
            IAPClickBuyBtnEvent.AddListener(btnKey => {

                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    IAPEvent.Invoke(IAPType.buyItemFail, errorMsg[0]);
                } else if (buyItemsIAPInitFailMsg != string.Empty) {
                    IAPEvent.Invoke(IAPType.buyItemFail, buyItemsIAPInitFailMsg);
                }
            });
        }

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);
        // The arrays are sized from items, but the loop runs over
        // gameManager.instance.BuyItemsIAP. items must have at least that many entries, which
        // holds when IAPManager passes the same array.
        itemPrices = new string[items.Length];
        itemNames = new string[items.Length];

        // 購入状況
        itemState = new Dictionary<string, IAPItemState>();

        // Kept for InitUI, which shows or hides the button by platform.
        itemRestoreBtn = restoreBtn;

        for (int i = 0; i < gameManager.instance.BuyItemsIAP.Length; i++) {
            // Each ID is registered as Consumable. State keys come from BuyItemsIAP, so
            // setItemState ignores IDs that are not in it.
            builder.AddProduct(items[i], ProductType.Consumable);
            itemPrices[i] = string.Empty;
            itemNames[i] = string.Empty;
            itemState[gameManager.instance.BuyItemsIAP[i]] = IAPItemState.idle;
        }
        validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
        // Initialization is asynchronous, and its result arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    void OnTransactionsRestored ( bool success ) {
    }

    void OnDeferred ( Product item ) {
    }

    // 状態更新
    private void setItemState ( string id, IAPItemState state ) {
        // Before InitializeIAP this does nothing. Unknown IDs are ignored rather than added.
        if (itemState == null) {
            return;
        }

        if (itemState.ContainsKey(id)) {
            itemState[id] = state;
        }
    }

    // ボタンが押せるか
    public bool isItemCanUse ( string id ) {

        // Returns false before the store is ready, for IDs without a state, and while a product
        // waits on a purchase. It returns true for idle products.
        if (m_Controller == null) {
            return false;
        }

        if (itemState == null) {
            return false;
        }

        if (itemState.ContainsKey(id) == false) {
            return false;
        }

        if (itemState[id] == IAPItemState.waitLoading) {
            return false;
        }
        return true;
    }

    // 外部用　画面表示用のパラメータ追加
    public void InitUI () {
        // Does nothing until OnInitialized has set the controller. IAPManager calls this for a
        // listener that already exists.
        if (m_Controller == null) {
            return;
        }
        InitUI(m_Controller.products.all);
    }

    // 画面表示用ののパラメータ追加
    void InitUI ( IEnumerable<Product> items ) {
        // Fills the arrays by position, so there must be no more store products than the length
        // given to InitializeIAP.
        int i = 0;
        foreach (var item in items) {
            itemPrices[i] = item.metadata.localizedPriceString;
            itemNames[i] = item.metadata.localizedTitle;
            i++;
        }

        // os対応購入復元ボタン
        if (itemRestoreBtn != null) {
            // The restore button is shown only on iOS and macOS players and hidden elsewhere.
            if (Application.platform != RuntimePlatform.IPhonePlayer &&
                Application.platform != RuntimePlatform.OSXPlayer) {
                // Apple以外は復元がないので
                itemRestoreBtn.gameObject.SetActive(false);
            } else {
                itemRestoreBtn.gameObject.SetActive(true);
                itemRestoreBtn.onClick.AddListener(() => {
                    m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
                });
            }
        }
        // Raised after the names and prices are filled, so listeners can read itemPrices and
        // itemNames.
        IAPEvent.Invoke(IAPType.initUI, string.Empty);
    }

    // 画面表示用ののパラメータ追加
    public void UpdateUI () {
        // Listeners can tell this call from the per-product one below by its empty string.
        IAPEvent.Invoke(IAPType.updateUI, string.Empty);
    }

    public void UpdateUI ( string id ) {
        IAPEvent.Invoke(IAPType.updateUI, id);
    }
}
