using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlyerAdTests
{
    static GameObject find(string path) { return EngineHost.findPath(path); }
    static string text(string path) { return find(path).GetComponent<Text>().text; }

    [Fact]
    public void freeFlyerShowsAVideoThenCallsCharasAndCountsTheGoal()
    {
        var game = new GameRun().start();
        dataManager.instance.saveObj.levelGoalCount[(int)levelDataGoal.flyer] = 0;
        dataManager.instance.saveObj.levelAryIndex[(int)levelDataGoal.flyer] = 10;
        int before = GameRun.count<chara>();

        game.run("tap Canvas/mainBtns/flyerPanelBtn", "tap Canvas/flyerPanel/freeBtn", "wait 1");
        var log = game.log();
        Assert.Contains(log, l => l.StartsWith("AdMob: rewarded video") && l.EndsWith("rewarded"));
        Assert.False(find("Canvas/flyerPanel").activeSelf);
        Assert.True(find("Canvas/flyerAnime/freeRender").activeInHierarchy);
        Assert.Equal("01:00", text("Canvas/clickAddChara/timeTxt"));
        Assert.False(find("Canvas/clickAddChara/addCharaBtn").GetComponent<Button>().interactable);

        game.run("wait 10", "tap Canvas/mainBtns/flyerPanelBtn", "wait 1");
        Assert.Equal("09:49", text("Canvas/flyerPanel/timeTxt"));
        Assert.False(find("Canvas/flyerPanel/freeBtn").GetComponent<Button>().interactable);
        game.run("tap Canvas/flyerPanel/backBtn", "wait 60");
        Assert.True(GameRun.count<chara>() >= before + 4);
        Assert.False(find("Canvas/clickAddChara/timeTxt").activeSelf);
        Assert.True(find("Canvas/clickAddChara/addCharaBtn").GetComponent<Button>().interactable);
        Assert.Equal(1, dataManager.instance.saveObj.levelGoalCount[(int)levelDataGoal.flyer]);
    }

    [Fact]
    public void freeFlyerOfflineAlertsAndWithoutASetItemAsksFirst()
    {
        var game = new GameRun().start();
        game.run("offline", "tap Canvas/mainBtns/flyerPanelBtn", "tap Canvas/flyerPanel/freeBtn", "wait 1");
        var log = game.log();
        Assert.Contains("alert: インターネットに接続できません [OK]", log);
        Assert.DoesNotContain(log, l => l.Contains("showing"));
        Assert.False(find("Canvas/clickAddChara/timeTxt").activeSelf);

        dataManager.instance.saveObj.hasItem[0] = true;
        game.run("online", "tap Canvas/flyerPanel/freeBtn", "wait 1");
        Assert.True(find("Canvas/yesNobox/wrap").activeSelf);
        Assert.StartsWith("アイテムが設置されていないので", text("Canvas/yesNobox/mainTxt"));
        Assert.DoesNotContain(game.log(), l => l.Contains("showing"));
        game.run("tap Canvas/yesNobox/Ybtn", "wait 1");
        Assert.Contains(game.log(), l => l.StartsWith("AdMob: rewarded video") && l.EndsWith("showing"));
        Assert.Equal("01:00", text("Canvas/clickAddChara/timeTxt"));
    }
}
