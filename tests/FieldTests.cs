using System.Linq;
using UnityEngine;
using Xunit;

public class FieldTests
{
    const string addBtn = "tap Canvas/clickAddChara/addCharaBtn";

    /// <summary>The first start with story 1 read and closed (the story board's own job).</summary>
    static GameRun onField()
    {
        var game = new GameRun().start();
        Object.FindObjectOfType<storyBord>().close();
        game.run("wait 1");
        game.log();
        return game;
    }

    static GameObject miniObj() { return EngineHost.findPath("Canvas/clickAddChara/miniObj"); }

    [Fact]
    public void tappingTheAddButtonPastItsBarCallsAChara()
    {
        var game = onField();
        int before = GameRun.count<chara>();
        for (int i = 0; i < fieldSean.instance.CharaSpownMaxClickCount; i++) game.run(addBtn);
        Assert.Equal(before, GameRun.count<chara>());

        game.run(addBtn);
        Assert.Equal(before + 1, GameRun.count<chara>());
        Assert.True(miniObj().activeSelf);
        game.run("wait 3");
        Assert.Contains(game.log(), l => l.StartsWith("sound: add_osumousan"));
        Assert.False(miniObj().activeSelf);
    }
}
