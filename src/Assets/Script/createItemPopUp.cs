/*
 * Fills a shop popup for one item from dataManager.instance.itemState.param and lets its single
 * button move the item through the SALE, BUY, SET and DISABLE states. createContents must run
 * first, because it sets itemID, itemPrice and mySituation, and it registers the popup with
 * popUp.init before showContents calls popUp.show. Each button tap changes mySituation, writes it
 * to saveObj.itemSituation under itemID, and then invokes tapBuyBtn. Character icons list the
 * characters tied to the item and show which of them the player owns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class createItemPopUp : popUpContents {

  [SerializeField] private Text nameTxt;
  [SerializeField] private Text discTxt;
  [SerializeField] private Text priceTxt;
  [SerializeField] private Image sprite;
  /// <summary>
  /// Indexed by (int)itemSituation, so it needs one sprite for each state value that is used as an
  /// index.
  /// </summary>
  [SerializeField] private Sprite[] mySituationSprite;
  [SerializeField] private Image inOrOutSideSprite;
  [SerializeField] private Text inOrOutSideTxt;
  [SerializeField] private CharaIcon[] chara;
  [SerializeField] private ScrollRect charaRect;
  [SerializeField] private Sprite iconSprite;
  public Button buyBtn;
  public UnityEvent tapBuyBtn;
  [SerializeField] private Image buyBtnSprite;
  [SerializeField] private Sprite charaDefaultSprite;
  public int itemID { get; private set; }
  public itemSituation mySituation { get; private set; }
  private int itemPrice;

  /// <summary>
  /// Tint for the in-room label; colorOutRoom below is the tint for the outdoor label.
  /// </summary>
  private Color colorInRoom = new Color(0.984f, 0.388f, 0f, 1f);
  private Color colorOutRoom = new Color(0f, 0.658f, 0.984f, 1f);
  private static UnityAction es;

  protected override void Awake() {
    base.Awake();
    buyBtn.onClick.AddListener(clickBuyBtn);
  }




  /// <summary>
  /// A paid purchase leaves the popup open with the BUY sprite, so a second tap sets the item.
  /// After that, taps toggle between SET and DISABLE. If money is short, or the price is 0 or less,
  /// the popup only closes and the state is saved unchanged as SALE.
  /// </summary>
  private void clickBuyBtn() {
    switch (mySituation) {

      // 商品売り物状態の時
      case itemSituation.SALE:
        // ちゃんとお金が足りているのなら
        if (itemPrice > 0 && itemPrice <= gameManager.instance.money) {
          // もし敷地拡張を取得しておらず、なおかつこれから買おうとしているアイテムが外用主ならば問答無用でブー
          if (dataManager.instance.saveObj.moveAndZoom == 0 && inOrOutSideTxt.text == "室外用アイテム") {
            // 確認していいよ
            yesNobox.instance.setText("「敷地拡張」を購入していないので外用アイテムは設置できませんが購入しますか？", "はい", "いいえ");
            // This callback repeats the purchase steps and saves on its own, because the return
            // below skips the shared save at the end of the method.
            yesNobox.instance.setEvent(() => {
              mySituation = itemSituation.BUY;
              buyBtnSprite.sprite = mySituationSprite[(int)mySituation];
              // お金を減らす
              gameManager.instance.addAndShowMoney(-itemPrice);
              dataManager.instance.saveObj.itemSituation[itemID] = mySituation;
              tapBuyBtn.Invoke();
            }, () => {
              // Noなら何もしないよ
            });
            yesNobox.instance.setActive(true);
            // If the player declines, nothing changes and tapBuyBtn is not invoked.
            return;
          }
          // 購買品にする
          mySituation = itemSituation.BUY;
          buyBtnSprite.sprite = mySituationSprite[(int)mySituation];
          // お金を減らす
          gameManager.instance.addAndShowMoney(-itemPrice);
        } else {
          // 足りていない場合ポップアップを閉じるだけ
          closePopUp();
        }
        break;

      // 商品購買済みの時
      case itemSituation.BUY:
        //　設置状態
        mySituation = itemSituation.SET;
        // A placed item taps to DISABLE, and a disabled one taps back to SET.
        closePopUp();
        break;

      // 商品設置済みの時
      case itemSituation.SET:
        // アイテム変数設定状態へ
        mySituation = itemSituation.DISABLE;
        closePopUp();
        break;

      // 設置状態じゃなくてこれから設置する時
      case itemSituation.DISABLE:
        // 設置
        mySituation = itemSituation.SET;
        closePopUp();
        break;
    }

    //セーブデータに情報を保存する
    dataManager.instance.saveObj.itemSituation[itemID] = mySituation ;
    // Listeners run after every tap that reaches here, even when the state did not change.
    tapBuyBtn.Invoke();
  }



  // チャラのアイコンデータ
  [System.Serializable]
  public class CharaIcon {
    /// <summary>
    /// Frame image. It gets iconSprite for an owned character and charaDefaultSprite otherwise.
    /// </summary>
    public Image wrap;
    /// <summary>
    /// Portrait image. It stays hidden when the character is not owned.
    /// </summary>
    public Image chara;
  }



  /// <summary>
  /// itemKey picks the param row. The row's sprite field, not itemKey, becomes itemID, which is the
  /// key used in the save data.
  /// </summary>
  public void createContents(int itemKey) {
    /* まず大まかな情報をもとに見た目を更新 */
    nameTxt.text = dataManager.instance.itemState.param[itemKey].name;

    discTxt.text = dataManager.instance.itemState.param[itemKey].disc;
    priceTxt.text = dataManager.instance.itemState.param[itemKey].price.ToString("#,0");

    sprite.sprite = dataManager.instance.loadSprite(contentsType.item, dataManager.instance.itemState.param[itemKey].spriteImg);

    inOrOutSideTxt.text = (dataManager.instance.itemState.param[itemKey].inOrOut == 1) ? "室内用アイテム" : "室外用アイテム";
    inOrOutSideSprite.color = (dataManager.instance.itemState.param[itemKey].inOrOut == 1) ? colorInRoom : colorOutRoom;


    // 一旦リストを戻しておく
    charaRect.horizontalNormalizedPosition = 0f;
    // 所持しているキャラのリスト
    List<int> hasCharaList = new List<int>(dataManager.instance.saveObj.hasChara.Keys);
    // iconの数を数えるカウンター
    int iconCount = 0;
    // Fills icon slots in order, so the chara array needs at least as many slots as there are
    // entries that are not skipped.
    for (int i = 0; i < dataManager.instance.itemState.param[itemKey].playCharaID.Length; i++) {
      int charaID = dataManager.instance.itemState.param[itemKey].playCharaID[i];
      // A 0 after the first position is skipped, but a 0 at index 0 still gets a slot. For
      // example, {0, 0, 5} fills two slots, one for 0 and one for 5.
      if (charaID == 0 && i > 0) continue;
      // その子を所持だった場合
      if (hasCharaList.Contains(charaID)) {
        this.chara[iconCount].wrap.sprite = this.iconSprite;
        this.chara[iconCount].chara.sprite = dataManager.instance.loadSprite(contentsType.chara, dataManager.instance.charaSprite.chara[charaID].idleImgName);
        this.chara[iconCount].chara.gameObject.SetActive(true);

      // その子を所持出なかった場合
      } else {
        this.chara[iconCount].wrap.sprite = charaDefaultSprite;
        this.chara[iconCount].chara.gameObject.SetActive(false);
      }

      // 通常アクティブ化
      this.chara[iconCount].wrap.gameObject.SetActive(true);
      iconCount++;
    }
    // iconカウントからアイコンの全長分非アクティブ化させる
    for (int i = iconCount; i < this.chara.Length; i++) {
      // The popup is reused for other items, so slots left over from an earlier item are hidden
      // here.
      this.chara[i].wrap.gameObject.SetActive(false);
    }

    // もし3以下の数だった場合はスクロールを止める
    charaRect.horizontal = (iconCount > 3) ? true : false;


    // 商品のIDを登録。いちいちSpriteのIDを参照するのかが面倒すぎるので最初に登録しておく
    itemID = dataManager.instance.itemState.param[itemKey].sprite;
    // 値段も登録しておく
    itemPrice = dataManager.instance.itemState.param[itemKey].price;

    // ローカルデータを見て、もしすでに買っている商品のだった場合は購入状態に強制的に書き換える
    mySituation = (dataManager.instance.saveObj.itemSituation.ContainsKey(itemID)) ? dataManager.instance.saveObj.itemSituation[itemID] :  itemSituation.SALE;
    // An item with no saved entry starts as SALE. A DISABLE item shows the BUY sprite, because
    // both mean "owned but not placed".
    int situation = (mySituation == itemSituation.DISABLE) ? (int)itemSituation.BUY : (int)mySituation;
    buyBtnSprite.sprite = mySituationSprite[situation];


    // 自分を登録して見た目更新
    popUp.init(this.gameObject);
  }
  /// <summary>
  /// Relies on createContents having already called popUp.init.
  /// </summary>
  public void showContents() {
    popUp.show();
  }
}
