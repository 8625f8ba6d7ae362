using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTimeTests
{
    const string next = "managers/dataManager/completeObjWrap/tutorialManager(Clone)/bgObj/nextBtn";

    /// <summary>Runs for a while, looking every 2 s: the comment ticker's lines as they scroll by.</summary>
    static List<string> watch(GameRun game, int seconds)
    {
        for (int s = 0; s < seconds; s += 2) game.run("wait 2", "look");
        return game.log();
    }

    [Fact]
    public void tutorialRunsFromTheFirstStoryToTheCushion()
    {
        var game = new GameRun().start();
        game.run("tap Canvas/storyBord/backBtn", "look");
        var log = game.log();
        Assert.Contains(log, l => l.EndsWith("bgObj/txtRdr_big: おすもういえへ ようこそ！"));
        Assert.Single(EngineHost.logLines, l => l == "Firebase: event tutorial_begin {}"); // the story starts once

        game.run("tap " + next, "tap " + next, "tap " + next, "tap " + next);
        Assert.Contains(watch(game, 4), l => l.EndsWith("txtRender: テーブルのお皿をタップして ごはんを出してあげよう"));

        game.run("tap field/setFood/table0/food");
        Assert.Contains(watch(game, 24), l => l.EndsWith("txtRender: おすもうさんが ごはんを食べたよ"));
        game.run("tap field/setFood/table0/food");
        Assert.Contains(watch(game, 24), l => l.EndsWith("txtRender: ざぶとんが買えるようになったよ"));
        Assert.Equal(itemSituation.SALE, dataManager.instance.saveObj.itemSituation[0]);

        // the store's part (its own job): the cushion is bought, then 設置 shows the places to set it
        dataManager.instance.saveObj.itemSituation[0] = itemSituation.BUY;
        gameManager.instance.tutorial(tutorialType.buyItem, 0);
        Object.FindObjectOfType<field_itemManager>().showCanDoSetItemPos(0);
        game.run("tap field/itemManager/position0");
        Assert.False(dataManager.instance.saveObj.hasTutorial);
        log = watch(game, 12);
        Assert.Contains(log, l => l.EndsWith("txtRender: ざぶとんを置いたよ！"));
        Assert.Contains("Firebase: event tutorial_complete {}", log);
        Assert.Equal(0, GameRun.count<tutorialControler>());
        Assert.Equal(0, GameRun.count<tutorialManager>());
    }
}
