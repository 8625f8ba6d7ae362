/*
 * Fills a shop popup for one entry of dataManager.instance.itemStateFor2 and stores its state in
 * saveObj.itemSituationFor2, keyed by the row's sprite field. There are no character icons here.
 * Items whose type is not TABLE are bought once: SALE goes straight to DISABLE, and the button is
 * then made non-interactable. TABLE items cycle through SALE, BUY, SET and DISABLE on each tap.
 * createContents must run before the button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class createItemPopUpFor2 : popUpContents {

  [SerializeField] private Text nameTxt;
  [SerializeField] private Text discTxt;
  [SerializeField] private Text priceTxt;
  [SerializeField] private Image sprite;
  /// <summary>
  /// Indexed by (int)itemSituation; TABLE items use the BUY sprite for DISABLE.
  /// </summary>
  [SerializeField] private Sprite[] mySituationSprite;
  [SerializeField] private Image buyBtnSprite;
  public UnityEvent tapBuyBtn;
  public Button buyBtn;
  public int itemID { get; private set; }
  public itemSituation mySituation { get; private set; }
  private int itemPrice;

  protected override void Awake() {
    base.Awake();
    buyBtn.onClick.AddListener(clickBuyBtn);
  }




  /// <summary>
  /// In the type and price checks, the param list is indexed by itemID, not by the itemKey that
  /// createContents received.
  /// </summary>
  private void clickBuyBtn() {
    // それがウォールかフロアだった場合無条件で購買
    if (dataManager.instance.itemStateFor2.param[itemID].price == 0) {
      // A price of 0 ends the tap here, with no state change and no tapBuyBtn invoke.
      return;

    } else if (dataManager.instance.itemStateFor2.param[itemID].type != (int)interiorType.TABLE) {
      //もし買われていなくて、なおかつ、購入可能額に達している場合
      if (dataManager.instance.saveObj.itemSituationFor2[itemID] == itemSituation.SALE && dataManager.instance.itemStateFor2.param[itemID].price <= gameManager.instance.money) {
        //　購買済みにする。色反映
        dataManager.instance.saveObj.itemSituationFor2[itemID] = itemSituation.DISABLE;
        buyBtnSprite.sprite = mySituationSprite[(int)itemSituation.DISABLE];
        // Stops a second purchase while this popup stays built.
        buyBtn.interactable = false;

        //　お金を減らして↓裏で設置
        gameManager.instance.addAndShowMoney(-dataManager.instance.itemStateFor2.param[itemID].price);
        closePopUp();

        // 不可能な時
      } else if (dataManager.instance.saveObj.itemSituationFor2[itemID] == itemSituation.SALE && dataManager.instance.itemStateFor2.param[itemID].price > gameManager.instance.money) {
        // 設置しない代わりに閉じる
        closePopUp();
      }

    } else {
      // TABLE items use the cached mySituation, which is saved after the switch.
      switch (mySituation) {

        // 商品売り物状態の時
        case itemSituation.SALE:
          // ちゃんとお金が足りているのなら
          if (dataManager.instance.itemStateFor2.param[itemID].price <= gameManager.instance.money) {
            // 購買品にする
            mySituation = itemSituation.BUY;
            buyBtnSprite.sprite = mySituationSprite[(int)mySituation];
            // お金を減らす
            gameManager.instance.addAndShowMoney(-dataManager.instance.itemStateFor2.param[itemID].price);
          }
          // The popup closes whether or not the money was enough; with too little money, SALE is
          // saved again.
          closePopUp();
          break;

        // 商品購買済みの時
        case itemSituation.BUY:
          //　設置状態
          mySituation = itemSituation.SET;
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
      dataManager.instance.saveObj.itemSituationFor2[itemID] = mySituation;
    }
    // Reached by both the non-TABLE branch and the TABLE branch.
    tapBuyBtn.Invoke();
  }




  public void createContents(int itemKey) {
    
    /* まず大まかな情報をもとに見た目を更新 */
    nameTxt.text = dataManager.instance.itemStateFor2.param[itemKey].name;

    discTxt.text = dataManager.instance.itemStateFor2.param[itemKey].disc;
    priceTxt.text = dataManager.instance.itemStateFor2.param[itemKey].price.ToString("#,0");

    // Loads the item's icon variant from the "icon/" subfolder.
    sprite.sprite = dataManager.instance.loadSprite(contentsType.item2, "icon/" + dataManager.instance.itemStateFor2.param[itemKey].spriteImgIcon);

    // 商品のIDを登録。いちいちSpriteのIDを参照するのかが面倒すぎるので最初に登録しておく
    itemID = dataManager.instance.itemStateFor2.param[itemKey].sprite;
    // 値段も登録しておく
    itemPrice = dataManager.instance.itemStateFor2.param[itemKey].price;

    // ローカルデータを見て、もしすでに買っている商品のだった場合は購入状態に強制的に書き換える
    mySituation =  (dataManager.instance.saveObj.itemSituationFor2.ContainsKey(itemID)) ? dataManager.instance.saveObj.itemSituationFor2[itemID] : itemSituation.SALE;

    //  フロアかウォールだったら
    if (dataManager.instance.itemStateFor2.param[itemID].type != (int)interiorType.TABLE) {
      // ローカルデータから値を参照して売るか売らないかタグ
      buyBtnSprite.sprite = mySituationSprite[(int)mySituation];
      // Only an unbought item gets a clickable button.
      buyBtn.interactable = (mySituation == itemSituation.SALE) ? true : false;
    } else {
      // int型に変換
      int situation = (mySituation == itemSituation.DISABLE) ? (int)itemSituation.BUY : (int)mySituation;
      buyBtnSprite.sprite = mySituationSprite[situation];
      // A table that is already placed gets a non-clickable button when the popup is built.
      buyBtn.interactable = (mySituation == itemSituation.SET) ? false : true;
    }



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
