/*
 * Keeps one static store listener: the first Awake creates it and starts initialization with the
 * game's product IDs, and later Awakes only refresh its UI data.
 */
using UnityEngine;

public class IAPManager : MonoBehaviour {

    public static UnityIAPStoreListener instance { get; private set; }

    public void Awake () {
        if (instance == null) {
            // 初回のみIAPを初期化
            instance = new UnityIAPStoreListener();
            instance.InitializeIAP(gameManager.instance.BuyItemsIAP, null);
        } else {
            // 初期化済みなら画面表示を更新
            instance.InitUI();
            instance.UpdateUI();
        }
    }

}
