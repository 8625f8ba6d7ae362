/// <summary>サウンドの種類（soundManager.clipsのkey）</summary>
public enum soundManger_clipState
{
    SE,
    SE_PRELOAD,
    BGM,
    BGM_PRELOAD,
}
