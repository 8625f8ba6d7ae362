/// <summary>チュートリアルのイベント</summary>
public enum tutorialType {
    /// <summary>
    /// Values count up from 0, so an inserted member renumbers those after it.
    /// </summary>
    firstAccessApp,
    finishFirstStory,
    noGohan,
    buyItem,
    setItem,
    noOsumousan,
    endTutorial,
}
