/// <summary>コンテンツの種類</summary>
/// <remarks>intにしてdataManager.resoucePathのkeyに使う（10はotherフォルダ）</remarks>
public enum contentsType {
    story,
    chara,
    food,
    item,
    item2,
    level,
    chikuwa,
    omochi,
    flyer,
    money,
    other,
    /// <summary>フォルダ指定なし（Resources直下）</summary>
    empty,
}
