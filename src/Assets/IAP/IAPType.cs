// 課金イベントの種類
public enum IAPType {
    // gameManager.BuyItemsIAPのindex（0はチラシ）
    initCoin1 = 1,
    initCoin2 = 2,
    initCoin3 = 3,

    initSuccess,
    initFail,
    initUI,
    updateUI,
    nowLoading,
    buyItemSuccess,
    buyItemSuccessNetworkMessage,
    buyItemFail,
}

// 課金アイテムの状態
public enum IAPItemState {
    idle,
    waitLoading,
}
