/*
 * Drives a scripted game through the info panel's three switches and its review, share and link
 * buttons, checking log lines, sprites, save fields and coins. Each test starts a new GameRun and
 * steers it with text commands (tap a path, wait seconds, look, offline, online, pause, resume,
 * quit), then reads game.log() and the dataManager and gameManager singletons. The helpers below
 * either open the info panel or force a level-up pop-up, so most tests begin from the same screen.
 * Restarts are quit then start on the same GameRun, and the checks after them show what the save
 * carried over.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShareSettingsTests
{
    /// <summary>
    /// The findPath result is used directly, so a missing object or a missing Image fails the test
    /// with an exception rather than a false assertion.
    /// </summary>
    static string sprite(string path) { return EngineHost.findPath(path).GetComponent<Image>().sprite.name; }

    /// <summary>
    /// True only when the object exists and it and all its parents are active; a path that finds
    /// nothing counts as inactive instead of throwing.
    /// </summary>
    static bool active(string path) { GameObject go = EngineHost.findPath(path); return go != null && go.activeInHierarchy; }

    /// <summary>First run, story 1 closed, the info panel open.</summary>
    static GameRun openInfoPanel(GameRun game)
    {
        // The waits advance game time between steps, so the story can be closed and the info panel
        // is open before the tests tap its controls.
        game.run("wait 2").closeStory().run("wait 1", "tap Canvas/mainBtns/infoPanelBtn", "wait 2");
        // The log is read and dropped here, so the tests' own checks look only at lines from their
        // own steps.
        game.log();
        return game;
    }

    /// <summary>The level-up pop-up of the level at this index comes when the level panel closes; then it is closed.</summary>
    static void levelUpPopUpOf(GameRun game, int levelIndex)
    {
        // The index is written straight into the save, so no real level-up is needed; the tests
        // call this twice to show that a special already taken is not offered again.
        dataManager.instance.saveObj.showLevelUpStory = levelIndex;
        // The waits let the level panel and the pop-up appear before the next tap; the pop-up is
        // closed so the test sees whatever comes after it.
        game.run("tap Canvas/mainBtns/levelPanelBtn", "wait 1", "tap Canvas/levelPanel/inner/backBtn", "wait 2", "tap Canvas/levelUpPopUp/close", "wait 1");
    }

    /// <summary>
    /// Switches the three controls in order (BGM, SE, comments), checks that each took effect, then
    /// that all three are still in force after a restart.
    /// </summary>
    [Fact]
    public void settingsSwitchSoundAndCommentsAndKeepThemOverARestart()
    {
        var game = openInfoPanel(new GameRun().start());
        game.run("tap Canvas/infoPanel/controlBtn0", "tap Canvas/infoPanel/controlBtn1", "tap Canvas/infoPanel/controlBtn2");
        var log = game.log();
        Assert.Contains("mixer: snapShot2, snapShot0", log);   // BGM off: the bgm_off snapshot
        soundManager.instance.PlaySe("buy_item", soundManger_clipState.SE);
        Assert.DoesNotContain(game.log(), l => l.StartsWith("sound: buy_item"));   // SE off: no SE plays
        // The render sprites show each control's state: sprite 1 for BGM and SE off and sprite 3
        // for comments off, while sprite 0 means BGM on, as checked after the restart.
        Assert.Equal("controlBtnSprite1", sprite("Canvas/infoPanel/controlBtnRender0"));
        Assert.Equal("controlBtnSprite1", sprite("Canvas/infoPanel/controlBtnRender1"));
        Assert.Equal("controlBtnSprite3", sprite("Canvas/infoPanel/controlBtnRender2"));
        // With comments off, a comment set directly on the manager must not reach the log on the
        // next look.
        commentManager.instance.setAndShowTxt("テスト");
        game.run("look");
        Assert.DoesNotContain(game.log(), l => l.Contains("テスト"));

        // A restart on the same object: the start sounds that StartTests expects must stay silent,
        // because the saved settings keep BGM and SE off.
        game.run("quit");
        game.start();
        log = game.log();
        Assert.DoesNotContain(log, l => l.StartsWith("sound: default_forest"));
        Assert.DoesNotContain(log, l => l.StartsWith("sound: hyoushigi"));
        openInfoPanel(game);
        Assert.Equal("controlBtnSprite1", sprite("Canvas/infoPanel/controlBtnRender0"));
        Assert.Equal("controlBtnSprite3", sprite("Canvas/infoPanel/controlBtnRender2"));
        // Turning BGM back on plays default_forest at once and puts its sprite back to 0.
        game.run("tap Canvas/infoPanel/controlBtn0");
        Assert.Contains(game.log(), l => l.StartsWith("sound: default_forest"));
        Assert.Equal("controlBtnSprite0", sprite("Canvas/infoPanel/controlBtnRender0"));
    }

    /// <summary>
    /// Switching SE off and back on while a play is still queued must leave SE usable, so a later
    /// play shows in the log.
    /// </summary>
    [Fact]
    public void seTurnedOffWhileSoundsWaitPlaysAgainWhenTurnedOn()
    {
        var game = openInfoPanel(new GameRun().start());
        for (int i = 0; i < 4; i++) soundManager.instance.PlaySe("buy_item", soundManger_clipState.SE);   // the three SE sources busy, one waits
        // The wait between the two taps lets the off state hold while one play is still waiting.
        game.run("tap Canvas/infoPanel/controlBtn1", "wait 1", "tap Canvas/infoPanel/controlBtn1");
        // Drops the lines of the four earlier plays so that the check below sees only the fifth.
        game.log();
        soundManager.instance.PlaySe("buy_item", soundManger_clipState.SE);
        Assert.Contains(game.log(), l => l.StartsWith("sound: buy_item"));
    }

    /// <summary>
    /// Offline, the store button shows an alert and opens nothing; online it opens the store, but
    /// endReview is set only once the player comes back through pause and resume.
    /// </summary>
    [Fact]
    public void reviewOpensTheStoreAndCountsWhenThePlayerComesBack()
    {
        var game = openInfoPanel(new GameRun().start());
        game.run("offline", "tap Canvas/infoPanel/appStoreUrlBtn", "wait 1");
        var log = game.log();
        Assert.Contains("alert: インターネットに接続できません [OK]", log);
        Assert.DoesNotContain(log, l => l.StartsWith("OpenURL:"));

        game.run("online", "tap Canvas/infoPanel/appStoreUrlBtn");
        Assert.Contains("OpenURL: https://play.example.com/osumousan", game.log());
        // Opening the URL alone does not count as a review yet.
        Assert.False(dataManager.instance.saveObj.endReview);
        // Pause then resume stands for going to the store and coming back; the wait and the look
        // catch the thanks message.
        game.run("pause", "resume", "wait 1", "look");
        Assert.Contains(game.log(), l => l.StartsWith("look: Canvas/nikonikoText/") && l.Contains("評価してくれてありがとう"));
        game.run("quit");
        // Read from the saved file, not the live object, so the check shows that quit wrote the
        // flag.
        Assert.True(saveMsgPack.load<saveData>().endReview);
    }

    /// <summary>
    /// The review special comes with the level-up pop-up of index 7 and pays 500 coins once, on
    /// coming back from the store.
    /// </summary>
    [Fact]
    public void reviewSpecialGivesCoinsOnceAndItsButtonReopensIt()
    {
        var game = openInfoPanel(new GameRun().start());
        // The info panel is closed first so that the level panel button can be tapped.
        game.run("tap Canvas/infoPanel/backBtn", "wait 1");
        levelUpPopUpOf(game, 7);   // level 2: story 3
        game.run("look");
        Assert.Contains("look: Canvas/sherePopUp/balloonTxtRender: 評価すると500コインもらえるよ", game.log());
        // Closing the pop-up leaves a button on the field that reopens it.
        game.run("tap Canvas/sherePopUp/closeBtn", "look");
        Assert.Contains("look: Canvas/shereEventBtn/shereEventTxt: 評価してコイン", game.log());
        game.run("tap Canvas/shereEventBtn", "tap Canvas/sherePopUp/shareBtn");
        Assert.Contains("OpenURL: https://play.example.com/osumousan", game.log());
        // The 500 coins are paid on coming back, not at the tap, so money is read before the
        // pause.
        int money = gameManager.instance.money;
        game.run("pause", "resume", "wait 1");
        Assert.Equal(money + 500, gameManager.instance.money);
        Assert.False(active("Canvas/sherePopUp"));
        Assert.False(active("Canvas/shereEventBtn"));

        // A second level-up pop-up of the same index must not offer the special again.
        levelUpPopUpOf(game, 7);
        Assert.False(active("Canvas/sherePopUp"));
    }

    /// <summary>
    /// Story 2 is offered for a share once totalCharaCount reaches SecondStoryOpenCharaCount: one
    /// short of it, plus one spawned chara, crosses it.
    /// </summary>
    [Fact]
    public void storyTwoIsOfferedForAShareWhenEnoughCharasHaveCome()
    {
        var game = new GameRun().start();
        game.closeStory().run("wait 1");
        Assert.False(active("Canvas/sherePopUp"));   // the 5 charas of the first run are not enough
        // Set just below the threshold so that the single spawn below is the one that reaches it.
        dataManager.instance.saveObj.totalCharaCount = gameManager.instance.SecondStoryOpenCharaCount - 1;
        fieldSean.instance.outSideSpownChara(null);   // one more chara comes
        game.run("wait 1", "look");
        Assert.Contains("look: Canvas/sherePopUp/balloonTxtRender: シェアすると2話目がみれるよ", game.log());
        game.run("tap Canvas/sherePopUp/closeBtn", "look");
        Assert.Contains("look: Canvas/shereEventBtn/shereEventTxt: シェアして2話みる", game.log());

        // The story button gains one child when a NEW mark is added, so its children are counted
        // before the share.
        Transform storyBtn = EngineHost.findPath("Canvas/mainBtns/storyPanelBtn").transform;
        int newIcons = storyBtn.childCount;
        // The pop-up's share button opens the network chooser, a clone under shareWrap; picking
        // Twitter posts and unlocks story 2 as hasStory[1].
        game.run("tap Canvas/shereEventBtn", "tap Canvas/sherePopUp/shareBtn", "tap Canvas/shareWrap/chooseShareBtn(Clone)/twitterBtn", "wait 1");
        Assert.Contains(game.log(), l => l.StartsWith("share: Twitter: text \"おすもうさんがおうちにあつまってくるよ！"));
        Assert.True(dataManager.instance.saveObj.hasStory[1]);
        Assert.Equal(newIcons + 1, storyBtn.childCount);   // NEW on the story button
        Assert.False(active("Canvas/sherePopUp"));
        Assert.False(active("Canvas/shereEventBtn"));
        Assert.False(active("Canvas/shareWrap"));
    }

    /// <summary>
    /// When story 2 arrives through addItemData, the share offer for it hides at once and stays
    /// hidden after a restart, and sharing goes straight to the chooser.
    /// </summary>
    [Fact]
    public void gettingStoryTwoAnotherWayHidesTheOfferForGood()
    {
        var game = new GameRun().start();
        game.run("wait 2", "tap Canvas/storyBord/shareBtn", "look");   // story 2 not out: its offer comes first
        Assert.Contains("look: Canvas/sherePopUp/balloonTxtRender: シェアすると2話目がみれるよ", game.log());
        // Until story 2 is out, a share tap shows the offer pop-up and makes no chooser.
        Assert.Null(EngineHost.findPath("Canvas/shareWrap/chooseShareBtn(Clone)"));
        game.run("tap Canvas/sherePopUp/closeBtn");
        Assert.True(active("Canvas/shereEventBtn"));

        dataManager.instance.addItemData(contentsType.story, 1);   // story 2 from a level-up
        Assert.False(active("Canvas/shereEventBtn"));
        game.run("quit");
        game.start();
        // After the restart the info panel's share finds story 2 held, so no offer is shown.
        game.closeStory().run("wait 1", "tap Canvas/mainBtns/infoPanelBtn", "wait 1", "tap Canvas/infoPanel/shareBtn", "wait 1");
        Assert.False(active("Canvas/shereEventBtn"));
        Assert.False(active("Canvas/sherePopUp"));
        Assert.True(active("Canvas/shareWrap/chooseShareBtn(Clone)"));   // the share goes straight to the chooser
    }

    /// <summary>
    /// With showSecondStory true the story 2 offer is skipped, so a share opens the chooser
    /// directly from both the info panel and the story board.
    /// </summary>
    [Fact]
    public void shareTheAppFromTheInfoPanelOrTheStoryBoard()
    {
        var game = openInfoPanel(new GameRun().start());
        dataManager.instance.saveObj.showSecondStory = true;   // story 2 is out
        // Offline, the chooser is not created at all.
        game.run("offline", "tap Canvas/infoPanel/shareBtn", "wait 1");
        Assert.Contains("alert: インターネットに接続できません [OK]", game.log());
        Assert.Null(EngineHost.findPath("Canvas/shareWrap/chooseShareBtn(Clone)"));

        // The other button goes to the system share sheet with text and no image; success shows a
        // thanks line and removes the chooser.
        game.run("online", "tap Canvas/infoPanel/shareBtn", "tap Canvas/shareWrap/chooseShareBtn(Clone)/otherBtn", "wait 1", "look");
        var log = game.log();
        Assert.Contains("share: share sheet: text \"おすもうさんがおうちにあつまってくるよ！ #おすもうさん\\nhttps://osumousan.example.com/\", image none", log);
        Assert.Contains(log, l => l.StartsWith("look: Canvas/nikonikoText/") && l.Contains("シェアしてくれてありがとう"));
        Assert.Null(EngineHost.findPath("Canvas/shareWrap/chooseShareBtn(Clone)"));
        game.run("quit");
        // endSocialShare is checked in the saved file after quit.
        Assert.True(saveMsgPack.load<saveData>().endSocialShare);

        // A second new run checks that the story board's share button and the Facebook path set
        // the same flag.
        game = new GameRun().start();
        dataManager.instance.saveObj.showSecondStory = true;
        game.run("wait 2", "tap Canvas/storyBord/shareBtn", "tap Canvas/shareWrap/chooseShareBtn(Clone)/facebookBtn", "wait 1");
        Assert.Contains("share: Facebook: posted", game.log());
        Assert.True(dataManager.instance.saveObj.endSocialShare);
    }

    /// <summary>
    /// A failed pick while offline must hide the chooser's loading marker, so the same button works
    /// once back online.
    /// </summary>
    [Fact]
    public void pickingANetworkOfflineLeavesTheChooserUsable()
    {
        var game = new GameRun().start();
        game.run("wait 2", "tap Canvas/storyBord/shareBtn", "tap Canvas/sherePopUp/shareBtn", "offline", "tap Canvas/shareWrap/chooseShareBtn(Clone)/twitterBtn", "wait 1");
        Assert.Contains("alert: インターネットに接続できません [OK]", game.log());
        Assert.False(active("Canvas/shareWrap/chooseShareBtn(Clone)/loading"));
        game.run("online", "tap Canvas/shareWrap/chooseShareBtn(Clone)/twitterBtn", "wait 1");
        Assert.Contains("share: Twitter: posted", game.log());
        Assert.False(active("Canvas/shareWrap"));
    }

    /// <summary>
    /// The share special comes with the level-up pop-up of index 11; sharing pays 500 coins and
    /// sets shareSpecial, and the next pop-up of that index offers nothing.
    /// </summary>
    [Fact]
    public void shareSpecialAfterTheLevelUpOfStoryFourGivesCoinsOnce()
    {
        var game = openInfoPanel(new GameRun().start());
        game.run("tap Canvas/infoPanel/backBtn", "wait 1");
        levelUpPopUpOf(game, 11);   // level 3: story 4
        game.run("look");
        Assert.Contains("look: Canvas/sherePopUp/balloonTxtRender: シェアすると500コインもらえるよ", game.log());
        game.run("tap Canvas/sherePopUp/closeBtn", "tap Canvas/shereEventBtn", "tap Canvas/sherePopUp/shareBtn",
            "tap Canvas/shareWrap/chooseShareBtn(Clone)/twitterBtn", "wait 1");
        // Exactly 500: a first run starts with no coins, as StartTests checks, so every coin here
        // comes from the special.
        Assert.Equal(500, gameManager.instance.money);
        Assert.True(dataManager.instance.saveObj.shareSpecial);
        Assert.False(active("Canvas/sherePopUp"));

        levelUpPopUpOf(game, 11);
        Assert.False(active("Canvas/sherePopUp"));
        // Still 500, so the second level-up pop-up paid nothing.
        Assert.Equal(500, gameManager.instance.money);
    }

    /// <summary>
    /// The three link buttons must open their URLs in tap order; keeping only OpenURL lines stops
    /// other log output from breaking the exact match.
    /// </summary>
    [Fact]
    public void infoButtonAndBannersOpenTheirUrls()
    {
        var game = openInfoPanel(new GameRun().start());
        game.run("tap Canvas/infoPanel/InfoBtn", "tap Canvas/infoPanel/banner1Btn", "tap Canvas/infoPanel/banner2Btn");
        var urls = game.log().Where(l => l.StartsWith("OpenURL: ")).ToList();
        Assert.Equal(new[] {
            "OpenURL: https://osumousan.example.com/info/",
            "OpenURL: https://play.google.com/store/apps/details?id=com.example.osumousan.rhythm",
            "OpenURL: https://play.google.com/store/apps/details?id=com.example.osumousan.garden" }, urls);
    }
}
