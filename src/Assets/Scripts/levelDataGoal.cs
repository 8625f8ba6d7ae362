/// <summary>レベルの目標と報酬の種類</summary>
/// <remarks>intにしてsaveObj.levelGoalCount、levelAryIndexのkeyに使う（completeは10）</remarks>
public enum levelDataGoal {
    /// <summary>なし（報酬が0は無いものとして処理）</summary>
    empty = 0,
    /// <summary>
    /// chara through flyer take 1 to 9, so complete's fixed 10 follows flyer directly.
    /// </summary>
    chara,
    food,
    reaChara,
    item,
    table,
    story,
    field,
    room,
    flyer,
    /// <summary>レベルのまとめ</summary>
    complete = 10,
    /// <summary>
    /// money is 11.
    /// </summary>
    money,
}
