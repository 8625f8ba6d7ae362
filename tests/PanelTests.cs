/*
 * Checks the menu panels, the story board and the level goals through GameRun taps and the look
 * command, whose lines report the texts on screen. started gives a first run whose first story was
 * paged to its end and closed. meetGoals meets rows of dataManager's level table in order and
 * waits 3.5 s after each, so that the level panel and pop-ups run their course. Tests then compare
 * look and sound lines, GameObject activity and save values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests
{
    /// <summary>
    /// Path of the cloned share chooser; findPath returns null once it has closed.
    /// </summary>
    const string chooser = "Canvas/shareWrap/chooseShareBtn(Clone)";

    static GameObject at(string path) { return EngineHost.findPath(path); }

    /// <summary>A first run with the first story closed (the tutorial shows it).</summary>
    static GameRun started()
    {
        var game = new GameRun().start();
        // closeStory taps next up to 20 times until the back button shows, then taps it.
        game.closeStory().run("wait 1");
        game.log();
        return game;
    }

    /// <summary>Meets the goals of the rows from..to of status_level, as playing would.</summary>
    static void meetGoals(GameRun game, int from, int to)
    {
        var rows = dataManager.instance.levelState.param;
        for (int i = from; i <= to; i++)
        {
            // Rows whose goal is complete are skipped; each other row is met at its full count.
            if (rows[i].goal == levelDataGoal.complete) continue;
            dataManager.instance.checkLevelUp(rows[i].goal, rows[i].count, false);
            game.run("wait 3.5");
        }
    }

    [Fact]
    public void charaPanelShowsOwnedCharasAndSharesOnceForCoins()
    {
        var game = started();
        game.run("tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/charaPanelBtn", "look");
        var log = game.log();
        // Only chara 0 of the 10 is owned, so only its item shows, and it carries a new icon.
        Assert.Contains("look: Canvas/charaPanel/getCharaCount: 1", log);
        Assert.Contains("look: Canvas/charaPanel/totalCharaCount: 10", log);
        Assert.True(at("Canvas/charaPanel/charaPrefab0/item").activeInHierarchy);
        Assert.False(at("Canvas/charaPanel/charaPrefab1/item").activeInHierarchy);
        Assert.NotNull(at("Canvas/charaPanel/charaPrefab0/newIconPanel(Clone)"));

        // Opening chara 0 removes its new icon and fills the pop-up with its name, its description
        // and the 50-coin share offer.
        game.run("tap Canvas/charaPanel/charaPrefab0/btn", "look");
        log = game.log();
        Assert.Null(at("Canvas/charaPanel/charaPrefab0/newIconPanel(Clone)"));
        Assert.Contains("look: Canvas/charaPanel/popUp/inner/charaPopUp/nameTxt: おすもうさん", log);
        Assert.Contains(log, l => l.StartsWith("look: Canvas/charaPanel/popUp/inner/charaPopUp/discTxt: ふつうのおすもうさん"));
        Assert.Contains("look: Canvas/charaPanel/popUp/inner/charaPopUp/shareBtn/txt: シェアすると50コイン", log);

        // Sharing through the chooser posts, gives 50 coins, thanks the player, closes the chooser
        // and hides the share button.
        game.run("tap Canvas/charaPanel/popUp/inner/charaPopUp/shareBtn", "tap " + chooser + "/facebookBtn", "wait 1", "look");
        log = game.log();
        Assert.Contains("share: Facebook: posted", log);
        Assert.Contains("look: money 50", log);
        Assert.Contains(log, l => l.EndsWith("txtRender: シェアしてくれてありがとう！"));
        Assert.Null(at(chooser));
        Assert.False(at("Canvas/charaPanel/popUp/inner/charaPopUp/shareBtn").activeSelf);

        // Reopened, the pop-up keeps the share button hidden, and money is still 50.
        game.run("tap Canvas/charaPanel/popUp/btn", "tap Canvas/charaPanel/charaPrefab0/btn");
        Assert.False(at("Canvas/charaPanel/popUp/inner/charaPopUp/shareBtn").activeSelf);
        Assert.Equal(50, gameManager.instance.money);
    }

    [Fact]
    public void charaShareOfflineAlertsAndOpensNoChooser()
    {
        var game = started();
        // Offline is set just before the share tap, so only the alert follows.
        game.run("tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/charaPanelBtn", "tap Canvas/charaPanel/charaPrefab0/btn",
            "offline", "tap Canvas/charaPanel/popUp/inner/charaPopUp/shareBtn", "wait 1");
        Assert.Contains("alert: インターネットに接続できません [OK]", game.log());
        Assert.Null(at(chooser));
    }

    [Fact]
    public void storyPagesTurnBetweenTitleAndLastPageAndCountTheStoryGoal()
    {
        var game = started();
        meetGoals(game, 0, 3);  // level 1: unlocks story 2 and sets the story goal
        game.run("tap Canvas/levelUpPopUp/close", "tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/storyPanelBtn");
        // The button of story 1 is not usable after level 1.
        Assert.False(at("Canvas/storyPanel/storyPrefab1/btn").GetComponent<Button>().interactable);
        game.log();

        // Story 2 plays story_sound on bgmSource2, and previous from its first page shows the
        // title page, where the back button is hidden.
        game.run("tap Canvas/storyPanel/storyPrefab2/btn", "wait 1", "tap Canvas/storyBord/previousBtn", "look");
        var log = game.log();
        Assert.Contains("sound: story_sound [bgmSource2]", log);
        Assert.Contains(log, l => l == "look: Canvas/storyBord/storyView/storyContentsTitle/balloon0/txt/storyTxt: 第3話\\nざぶとんのひみつ");
        Assert.False(at("Canvas/storyBord/backBtnObj").activeSelf);

        game.run("tap Canvas/storyBord/nextBtn", "tap Canvas/storyBord/nextBtn", "look");
        Assert.Contains("look: Canvas/storyBord/storyView/storyContents0/balloon0/txt/storyTxt: ふかふかで きもちいいなぁ。", game.log());
        // Four taps on next from the title reach the last page, where the back button and the
        // share flag show.
        game.run("tap Canvas/storyBord/nextBtn", "tap Canvas/storyBord/nextBtn", "look");
        Assert.Contains("look: Canvas/storyBord/storyView/storyContents0/naration/storyTxt: アイテムを置くと、めずらしいおすもうさんも来るようです。", game.log());
        Assert.True(at("Canvas/storyBord/backBtnObj").activeSelf);
        Assert.True(at("Canvas/storyBord/shareAnim").GetComponent<Animator>().GetBool("showShareBtn"));

        // Closing after reading the new story counts one toward the story goal.
        game.run("tap Canvas/storyBord/backBtnObj/backBtn", "tap Canvas/storyPanel/backBtn");
        Assert.False(at("Canvas/storyBord").activeSelf);
        Assert.Equal(1, dataManager.instance.saveObj.levelGoalCount[(int)levelDataGoal.story]);
    }

    [Fact]
    public void closingTheStoryPanelWithoutReadingANewStoryCountsNoStory()
    {
        var game = started();
        // the first story was read; the story panel is opened and closed before there is a story goal
        game.run("tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/storyPanelBtn", "tap Canvas/storyPanel/backBtn");
        meetGoals(game, 0, 3);  // level 1 sets the story goal
        // Opened and closed without reading, the story goal stays 0.
        game.run("tap Canvas/levelUpPopUp/close", "tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/storyPanelBtn", "tap Canvas/storyPanel/backBtn");
        Assert.Equal(0, dataManager.instance.saveObj.levelGoalCount[(int)levelDataGoal.story]);
    }

    [Fact]
    public void theSpecialStoryPlaysItsOwnBgm()
    {
        var game = started();
        // Grants the story that soundManager gives its own BGM; the test opens storyPrefab20 and
        // expects taiketsu on bgmSource2 instead of story_sound.
        dataManager.instance.addItemData(contentsType.story, soundManager.instance.special_bgm_story);
        game.run("tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/storyPanelBtn", "tap Canvas/storyPanel/storyPrefab20/btn", "wait 1");
        var log = game.log();
        Assert.Contains("sound: taiketsu [bgmSource2]", log);
        Assert.DoesNotContain("sound: story_sound [bgmSource2]", log);
    }

    [Fact]
    public void goalsOpenTheLevelPanelAndTheLevelUpPopUpListsTheRewards()
    {
        var game = started();
        // Half a second after a food goal of 2 is met, the level panel still shows 0 for it and 3
        // for the next goal; the flyer button flag is set only once the panel has closed.
        dataManager.instance.checkLevelUp(levelDataGoal.food, 2, false);
        game.run("wait 0.5", "look");
        var log = game.log();
        const string goal0 = "look: Canvas/levelPanel/inner/scrollRect/content/LevelIcons0/contetns0/";
        Assert.Contains(goal0 + "howCountTxt: 0", log);
        Assert.Contains(goal0 + "howTxt: 2皿提供しよう！", log);
        Assert.Contains("look: Canvas/levelPanel/inner/scrollRect/content/LevelIcons0/contetns1/howCountTxt: 3", log);
        Assert.False(dataManager.instance.saveObj.showFlyerBtn);
        game.run("wait 4");
        Assert.Contains(game.log(), l => l.StartsWith("sound: small_goal"));
        Assert.False(at("Canvas/levelPanel/inner").activeSelf);
        Assert.True(dataManager.instance.saveObj.showFlyerBtn);

        // Meeting the rest of level 1 reaches level 1 and unlocks story 2; the pop-up's close
        // button shows only after two more seconds.
        meetGoals(game, 1, 3);
        Assert.False(at("Canvas/levelUpPopUp/close").activeSelf);
        game.run("wait 2", "look");
        log = game.log();
        Assert.Equal(1, dataManager.instance.saveObj.nowLevel);
        Assert.True(dataManager.instance.saveObj.hasStory[2]);
        Assert.Contains("look: Canvas/levelUpPopUp/clearGoalTxt: 目標01達成！", log);
        Assert.Contains("look: Canvas/levelUpPopUp/showGoalObj2/txt: 新しいストーリーが見れるようになりました", log);
        Assert.True(at("Canvas/levelUpPopUp/close").activeSelf);

        // The pop-up's story button closes the pop-up and opens the new story's title page.
        game.run("tap Canvas/levelUpPopUp/storyBtn", "wait 1", "look");
        Assert.Contains(game.log(), l => l.EndsWith("storyTxt: 第3話\\nざぶとんのひみつ"));
        Assert.False(at("Canvas/levelUpPopUp").activeSelf);
    }

    [Fact]
    public void aLevelUpMetInTheStoreShowsThePopUpAndTheStoreAgain()
    {
        var game = started();
        meetGoals(game, 0, 1);
        game.run("tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/storeBtn");
        // The level pop-up opens while the store stays open.
        meetGoals(game, 2, 2);  // the last goal of level 1, met in the store: the level panel shows it, then closes
        Assert.Equal(1, dataManager.instance.saveObj.nowLevel);
        Assert.True(at("Canvas/levelUpPopUp").activeSelf);
        Assert.True(at("Canvas/store").activeSelf);
    }

    [Fact]
    public void theLastLevelSaysAllGoalsMet()
    {
        var game = started();
        var rows = dataManager.instance.levelState.param;
        for (int i = 0; i < rows.Count; i++)
        {
            meetGoals(game, i, i);
            // Closes each pop-up except the last level's, so the final text can be read.
            if (at("Canvas/levelUpPopUp").activeSelf && dataManager.instance.saveObj.nowLevel < rows[rows.Count - 1].level)
                game.run("tap Canvas/levelUpPopUp/close");
        }
        game.run("look");
        // Every row met brings level 4 and the text for all goals met.
        Assert.Equal(4, dataManager.instance.saveObj.nowLevel);
        Assert.Contains("look: Canvas/levelUpPopUp/clearGoalTxt: 全目標達成！！！", game.log());
    }

    [Fact]
    public void menuButtonTogglesTheMenuWithANewMarkAndPanelsCloseByTheirBackButton()
    {
        var game = started();
        Animator anim = at("Canvas/mainBtns/anim").GetComponent<Animator>();
        game.run("tap Canvas/mainBtns/menuBtn");
        Assert.True(anim.GetBool("on_menu"));
        game.run("tap Canvas/mainBtns/menuBtn");
        Assert.False(anim.GetBool("on_menu"));
        // The new mark on the menu button shows after the menu has been opened and closed, and the
        // next tap removes it.
        Assert.NotNull(at("Canvas/mainBtns/menuBtn/newIcon(Clone)"));
        game.run("tap Canvas/mainBtns/menuBtn");
        Assert.Null(at("Canvas/mainBtns/menuBtn/newIcon(Clone)"));

        game.run("tap Canvas/mainBtns/charaPanelBtn", "tap Canvas/charaPanel/tabs/help/tab");
        // A tapped tab moves its sibling back to index 0; the back button closes the panel.
        Assert.Equal(0, at("Canvas/charaPanel/tabs/chara").transform.GetSiblingIndex());
        game.run("tap Canvas/charaPanel/tabs/chara/tab");
        Assert.Equal(0, at("Canvas/charaPanel/tabs/help").transform.GetSiblingIndex());
        game.run("tap Canvas/charaPanel/backBtn");
        Assert.False(at("Canvas/charaPanel").activeSelf);
    }
}
