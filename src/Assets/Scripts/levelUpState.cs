/// <summary>レベルアップの状態</summary>
public enum levelUpState {
    /// <summary>レベルアップ</summary>
    normal,
    /// <summary>最終レベルに到達</summary>
    maxLevel,
    /// <summary>レベルアップ（levelUpPanelで受け取る）</summary>
    standby = normal,
    /// <summary>レベルアップ（adsManagerで受け取る）</summary>
    start = normal,
    /// <summary>最終レベルに到達（levelUpPanelで受け取る）</summary>
    complete = maxLevel,
}
