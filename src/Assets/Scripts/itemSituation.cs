/// <summary>アイテム、食品、建物などの販売ステータス</summary>
/// <remarks>intにしてmySituationSpriteのindexに使う</remarks>
public enum itemSituation {
    /// <summary>販売中</summary>
    SALE = 0,
    /// <summary>買う</summary>
    BUY = 1,
    /// <summary>配置</summary>
    SET = 2,
    /// <summary>除外</summary>
    DISABLE = 3,
    /// <summary>まだ買ってない（販売中）</summary>
    NOT_BUY = SALE,
    /// <summary>まだ手に入れてない（販売中）</summary>
    unAchived = SALE,
}

/// <summary>セーブデータの型</summary>
public static class saveDataType {
    /// <summary>itemSituationをintで比べる時用</summary>
    public enum itemSituationType {
        /// <summary>まだ買ってない（販売中）</summary>
        hidden = (int)itemSituation.SALE,
    }
}
