/*
 * Checks the flyer, the coin shop, the present for time away and the ad display by driving GameRun
 * commands and reading the lines the host logs for ads, store purchases, alerts and sounds. The
 * flyer tests start from flyerBtnShown, which meets a food goal so that the flyer button appears.
 * The away helper fakes time spent in the background by rewriting the saved close time between
 * pause and resume. Tests switch the connection with the offline and online commands and follow
 * the yes/no box, the timers and the button states through each flow.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlyerAdTests
{
    static GameObject find(string path) { return EngineHost.findPath(path); }
    static string text(string path) { return find(path).GetComponent<Text>().text; }
    const string flyerBtn = "Canvas/mainBtns/flyerPanelBtn";

    /// <summary>The first start once a goal is met: the flyer button shows from then on.</summary>
    static GameRun flyerBtnShown()
    {
        var game = new GameRun().start();
        Assert.False(find(flyerBtn).activeInHierarchy);
        // Meets a food goal at count 2, which makes the flyer button appear three seconds later.
        dataManager.instance.checkLevelUp(levelDataGoal.food, 2, true);
        game.run("wait 3");
        Assert.True(find(flyerBtn).activeInHierarchy);
        return game;
    }

    [Fact]
    public void freeFlyerShowsAVideoThenCallsCharasAndCountsTheGoal()
    {
        var game = flyerBtnShown();
        // the flyer goal (status_level row 10, level 3) is a current goal
        dataManager.instance.saveObj.levelGoalCount[(int)levelDataGoal.flyer] = 0;
        dataManager.instance.saveObj.levelAryIndex[(int)levelDataGoal.flyer] = 10;
        // Charas are counted before the flyer so its calls can be told apart.
        int before = GameRun.count<chara>();

        game.run("tap " + flyerBtn, "tap Canvas/flyerPanel/freeBtn", "wait 1");
        var log = game.log();
        // The rewarded video's log line ends with "rewarded" once the reward is given.
        Assert.Contains(log, l => l.StartsWith("AdMob: rewarded video") && l.EndsWith("rewarded"));
        Assert.False(find("Canvas/flyerPanel").activeSelf);
        Assert.True(find("Canvas/flyerAnime/freeRender").activeInHierarchy);
        // While the flyer runs, a 01:00 timer shows and neither the add button nor the flyer
        // button takes taps.
        Assert.Equal("01:00", text("Canvas/clickAddChara/timeTxt"));
        Assert.False(find("Canvas/clickAddChara/addCharaBtn").GetComponent<Button>().interactable);
        Assert.False(find(flyerBtn).GetComponent<Button>().interactable);   // one flyer at a time

        // After the minute at least four charas have come, the timer is hidden, the add button
        // works again and the flyer goal reads 1.
        game.run("wait 65");
        Assert.True(GameRun.count<chara>() >= before + 4);
        Assert.False(find("Canvas/clickAddChara/timeTxt").activeSelf);
        Assert.True(find("Canvas/clickAddChara/addCharaBtn").GetComponent<Button>().interactable);
        Assert.Equal(1, dataManager.instance.saveObj.levelGoalCount[(int)levelDataGoal.flyer]);
        Assert.Contains(game.log(), l => l.StartsWith("sound: "));   // the video left BGM and SE on, also after a restart
        game.run("tap " + flyerBtn, "wait 1", "look");
        // Reopening the panel shows the wait before the next free flyer, and the free button stays
        // locked until it ends.
        Assert.Contains("look: Canvas/flyerPanel/countDownGameObj/timeTxt: 08:54", game.log());
        Assert.False(find("Canvas/flyerPanel/freeBtn").GetComponent<Button>().interactable);
        gameManager.instance.flyerCountDown(2);   // the rest of the wait
        game.run("wait 4", "look");
        Assert.True(find("Canvas/flyerPanel/freeBtn").GetComponent<Button>().interactable);
        Assert.DoesNotContain(game.log(), l => l.Contains("/timeTxt"));   // the countdown hides as one
        game.run("tap Canvas/flyerPanel/backBtn");
        // Quits and restarts on the same save folder, so the sound settings are read back from the
        // save.
        game.run("quit");
        game.start().run("tap Canvas/mainBtns/infoPanelBtn", "wait 2");
        // After the restart both control buttons of the info panel show controlBtnSprite0.
        Assert.Equal("controlBtnSprite0", find("Canvas/infoPanel/controlBtnRender0").GetComponent<Image>().sprite.name);
        Assert.Equal("controlBtnSprite0", find("Canvas/infoPanel/controlBtnRender1").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void freeFlyerOfflineAlertsAndWithoutASetItemAsksFirst()
    {
        var game = flyerBtnShown();
        // Offline, the free button brings only the connection alert: no video line ends in
        // "showing" and no timer starts.
        game.run("offline", "tap " + flyerBtn, "tap Canvas/flyerPanel/freeBtn", "wait 1");
        var log = game.log();
        Assert.Contains("alert: インターネットに接続できません [OK]", log);
        Assert.DoesNotContain(log, l => l.Contains("showing"));
        Assert.False(find("Canvas/clickAddChara/timeTxt").activeSelf);

        // An item is now owned but none is set, so the free flyer first asks through the yes/no
        // box.
        dataManager.instance.saveObj.hasItem[0] = true;
        game.run("online", "tap Canvas/flyerPanel/freeBtn", "wait 1");
        Assert.True(find("Canvas/yesNobox/wrap").activeSelf);
        Assert.StartsWith("アイテムが設置されていないので", text("Canvas/yesNobox/wrap/mainTxt"));
        Assert.DoesNotContain(game.log(), l => l.Contains("showing"));
        // Yes shows the video and starts the one-minute timer.
        game.run("tap Canvas/yesNobox/wrap/Ybtn", "wait 1");
        Assert.Contains(game.log(), l => l.StartsWith("AdMob: rewarded video") && l.EndsWith("showing"));
        Assert.Equal("01:00", text("Canvas/clickAddChara/timeTxt"));
    }

    [Fact]
    public void paidFlyerFirstExplainsTheFreeTicketsThenSpendsOne()
    {
        var game = flyerBtnShown();
        game.run("tap " + flyerBtn, "wait 1");
        // A fresh save holds three tickets, and the first tap only explains them, with the count
        // still at 3.
        Assert.Equal("チケット 残り3回", text("Canvas/flyerPanel/buyBtnTxt"));
        game.run("tap Canvas/flyerPanel/buyBtn", "wait 1");
        Assert.StartsWith("3回までは無料で使用できます。", text("Canvas/yesNobox/wrap/mainTxt"));
        Assert.Equal(3, dataManager.instance.saveObj.buyFlyerCount);

        // Yes spends one ticket (3 → 2), closes the panel, plays the buy animation and starts a
        // 01:59 timer.
        game.run("tap Canvas/yesNobox/wrap/Ybtn", "wait 1");
        Assert.Equal(2, dataManager.instance.saveObj.buyFlyerCount);
        Assert.False(find("Canvas/flyerPanel").activeSelf);
        Assert.True(find("Canvas/flyerAnime/buyRender").activeInHierarchy);
        Assert.Equal("01:59", text("Canvas/clickAddChara/timeTxt"));
        Assert.Contains(game.log(), l => l.StartsWith("sound: auto_add_osumousan"));
    }

    [Fact]
    public void paidFlyerWithoutTicketsAsksTheStoreWhichAnswersUnpaid()
    {
        var game = flyerBtnShown();
        // With no tickets left, the button offers the purchase at its price instead.
        dataManager.instance.saveObj.buyFlyerCount = 0;
        game.run("tap " + flyerBtn, "wait 1");
        Assert.Equal("¥120で3回分の\nチケットゲット", text("Canvas/flyerPanel/buyBtnTxt"));

        game.run("tap Canvas/flyerPanel/buyBtn", "wait 1");
        var log = game.log();
        // The host's store declines the payment: no alert, the count stays 0, the button stays
        // usable and no timer starts.
        Assert.Contains(log, l => l.StartsWith("IAP: purchase of osumousan_flyer") && l.Contains("payment declined"));
        Assert.DoesNotContain(log, l => l.StartsWith("alert:"));
        Assert.Equal(0, dataManager.instance.saveObj.buyFlyerCount);
        Assert.True(find("Canvas/flyerPanel/buyBtn").GetComponent<Button>().interactable);
        Assert.Equal("¥120で3回分の\nチケットゲット", text("Canvas/flyerPanel/buyBtnTxt"));
        Assert.False(find("Canvas/clickAddChara/timeTxt").activeSelf);
    }

    [Fact]
    public void coinShopListsTheStoresProductsAndThePurchaseFailsUnpaid()
    {
        var game = new GameRun().start();
        game.run("tap Canvas/mainBtns/buyCoinBtn", "wait 1");
        // Name and price texts of the three product rows are joined, one string per row.
        Assert.Equal(new[] { "3000コイン ¥120", "10000コイン ¥370", "30000コイン ¥960" }, Enumerable.Range(0, 3).Select(i =>
            text("Canvas/buyCoinPanel/buyCoinContents" + i + "/itemNameTxt") + text("Canvas/buyCoinPanel/buyCoinContents" + i + "/itemPriceTxt")));

        game.log();
        // The second row buys the product osumousan_coin2; once it is declined, every button is
        // still usable and money stays 0 in both the game and the save.
        game.run("tap Canvas/buyCoinPanel/buyCoinContents1/btn", "wait 1");
        var log = game.log();
        Assert.Contains(log, l => l.StartsWith("IAP: purchase of osumousan_coin2") && l.Contains("payment declined"));
        Assert.DoesNotContain(log, l => l.StartsWith("alert:"));
        Assert.All(Enumerable.Range(0, 3), i => Assert.True(find("Canvas/buyCoinPanel/buyCoinContents" + i + "/btn").GetComponent<Button>().interactable));
        Assert.Equal(0, gameManager.instance.money);
        Assert.Equal(0, dataManager.instance.saveObj.money);

        game.run("tap Canvas/buyCoinPanel/backBtn", "offline", "tap Canvas/mainBtns/buyCoinBtn", "wait 1");
        // The coin shop's offline alert text ends in 「。」, unlike the flyer's.
        Assert.Contains("alert: インターネットに接続できません。 [OK]", game.log());
    }

    /// <summary>Goes to the background and comes back after the given seconds away.</summary>
    static void away(GameRun game, int seconds)
    {
        game.run("pause");
        // Writes a close time that many seconds in the past, in DateTime.ToBinary form as a
        // string, before resume reads it.
        dataManager.instance.systemSaveObj.closeAppTime = System.DateTime.Now.AddSeconds(-seconds).ToBinary().ToString();
        game.run("resume", "wait 1");
    }

    [Fact]
    public void presentAfterAnHourAwayGivesCoinsForAVideo()
    {
        var game = new GameRun().start();
        // 3000 s away brings no present; a further 750 s (3750 s in all) does, and presentTime is
        // then 0.
        away(game, 3000);
        Assert.Null(GameObject.FindWithTag("present"));
        away(game, 750);
        GameObject present = GameObject.FindWithTag("present");
        Assert.NotNull(present);
        Assert.Equal(0, dataManager.instance.saveObj.presentTime);

        // Declining with the No button removes the present without giving coins.
        game.run("tap " + EngineHost.pathOf(present), "wait 1", "tap Canvas/yesNobox/wrap/NBtn", "wait 1");
        Assert.Null(GameObject.FindWithTag("present"));
        Assert.Equal(0, gameManager.instance.money);

        // a start after 3750 s away: the present shows as the field scene wakes
        game.run("quit");
        dataManager.instance.systemSaveObj.closeAppTime = System.DateTime.Now.AddSeconds(-3750).ToBinary().ToString();
        // The close time is saved to disk so that the next start reads it.
        dataManager.instance.saveSystemData();
        game.start();
        // Waking the field with a present pending must log no exception.
        Assert.DoesNotContain(game.log(), l => l.StartsWith("Exception"));
        game.run("tap " + EngineHost.pathOf(GameObject.FindWithTag("present")), "wait 1");
        Assert.Equal("動画を見ると\n<size=22>100コイン</size>\n貰えます", text("Canvas/yesNobox/wrap/mainTxt"));
        // Yes plays the video and gives 100 coins, which are also saved; the present is gone two
        // seconds later.
        game.run("tap Canvas/yesNobox/wrap/Ybtn", "wait 1");
        Assert.Contains(game.log(), l => l.StartsWith("AdMob: rewarded video") && l.EndsWith("rewarded"));
        Assert.Equal(100, gameManager.instance.money);
        Assert.Equal(100, dataManager.instance.saveObj.money);
        game.run("wait 2");
        Assert.Null(GameObject.FindWithTag("present"));
    }

    [Fact]
    public void bannerAndIconShowFromLevel2AndHideWhilePanelsAreOpen()
    {
        var game = new GameRun().start();
        // At level 0 neither the banner nor the icon ad is logged as shown.
        Assert.DoesNotContain(game.log(), l => l.StartsWith("AdMob: banner") && l.EndsWith(" shown") || l.StartsWith("nend:") && l.EndsWith(" shown"));
        Assert.False(adsManager.instance.nend.isVisible);

        dataManager.instance.saveObj.nowLevel = 2; // as dataManager does when level 2 is cleared, before its event
        // Fires the level-up event directly with level 2 already in the save, which shows the
        // banner.
        gameManager.instance.levelUpEvent.Invoke(levelUpState.normal, 7);
        Assert.Contains("AdMob: banner YOUR_ADMOB_BANNER_ID shown", game.log());

        game.run("quit");
        // After a restart at level 2 both ads show, and the icon ad hides while the store is open
        // and shows again once the store is closed.
        game.start();
        Assert.Contains("AdMob: banner YOUR_ADMOB_BANNER_ID shown", game.log());
        Assert.True(adsManager.instance.nend.isVisible);
        game.run("tap Canvas/mainBtns/storeBtn", "wait 1");
        Assert.False(adsManager.instance.nend.isVisible);
        game.run("tap Canvas/store/backBtn", "wait 1");
        Assert.True(adsManager.instance.nend.isVisible);
    }

    [Fact]
    public void interstitialOnEverySecondPanelOpeningAndFromRecommendAdStopsTime()
    {
        var game = new GameRun().start();
        UnityEngine.Object.FindObjectOfType<storyBord>().close(); // the first story has been read
        game.run("wait 1");
        Assert.False(gameManager.instance.isStopTime);
        var stops = new System.Collections.Generic.List<bool>();
        // Records each value the stop-time event sends, in order.
        gameManager.instance.stopTimeEvent.AddListener(stops.Add);
        game.log();

        for (int i = 1; i <= 6; i++)
        {
            // Odd openings use the store and even ones the chara panel, each closed by its back
            // button.
            string panel = i % 2 == 1 ? "store" : "charaPanel";
            game.run("tap Canvas/mainBtns/" + (i % 2 == 1 ? "storeBtn" : "charaPanelBtn"), "wait 1", "tap Canvas/" + panel + "/backBtn");
            var log = game.log();
            // The interstitial loads after the fourth opening and shows on the sixth.
            Assert.Equal(i == 4, log.Any(l => l.StartsWith("AdMob: interstitial") && l.EndsWith("loading")));
            Assert.Equal(i == 6, log.Any(l => l.StartsWith("AdMob: interstitial") && l.EndsWith("showing")));
        }
        // Showing it stops the time once and resumes it once.
        Assert.Equal(new[] { true, false }, stops);

        // The recommend-ad button shows an interstitial that closes, with one more stop and
        // resume; a second tap shows none.
        game.run("tap Canvas/recommendAd/btn", "wait 1");
        Assert.Contains(game.log(), l => l.StartsWith("AdMob: interstitial") && l.EndsWith("closed"));
        Assert.Equal(new[] { true, false, true, false }, stops);
        Assert.False(gameManager.instance.isStopTime);
        game.run("tap Canvas/recommendAd/btn", "wait 1");
        Assert.DoesNotContain(game.log(), l => l.StartsWith("AdMob: interstitial"));
    }
}
