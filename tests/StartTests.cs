/*
 * Checks what a first start writes to the MessagePack save and shows on screen, and that a restart
 * reads the save back into the live game.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Quit writes the save, so the defaults are read from the file: one table, three bought
    /// flyers, story 0 and chara 0 held, and chara 0 in setPositionCanDoCharaID.
    /// </summary>
    [Fact]
    public void firstRunDefaultsAreSavedAndLoadedThroughMessagePack()
    {
        var game = new GameRun().start();
        game.run("quit");

        Assert.True(saveMsgPack.hasFile<saveData>());
        saveData saved = saveMsgPack.load<saveData>();
        Assert.Equal(1, saved.tableCount);
        Assert.Equal(3, saved.buyFlyerCount);
        Assert.True(saved.hasStory.ContainsKey(0));
        Assert.True(saved.hasChara[0]);
        Assert.Contains(0, saved.setPositionCanDoCharaID);
    }

    [Fact]
    public void firstStartOpensTheFieldAndRestartRestoresTheSave()
    {
        var game = new GameRun().start();
        var log = game.log();
        Assert.Contains("scene: fieldSean", log);
        Assert.Contains(log, l => l.StartsWith("sound: default_forest"));
        Assert.Contains(log, l => l.StartsWith("sound: hyoushigi"));
        // A first start puts five charas on the field and shows the board of the first story.
        Assert.True(dataManager.instance.isFirstAcessApp);
        Assert.Equal(5, GameRun.count<chara>());

        game.run("look");
        log = game.log();
        Assert.Contains(log, l => l.StartsWith("look: Canvas/storyBord/") && l.Contains("第1話"));
        Assert.Contains("look: money 0", log);
        Assert.Contains(log, l => l.StartsWith("look: Canvas/hasMoney/moneyUI: 0"));

        // Coins are set in the save directly; after the restart they must show in gameManager and
        // in the money UI.
        dataManager.instance.saveObj.money = 120;
        // Sums the per-chara field counts, so the restart can be checked to bring back the same
        // number of charas.
        int onField = dataManager.instance.saveObj.hasCharaField.Values.Sum();
        // Closing story 1 before quit marks it read, so no board shows after the restart.
        game.closeStory().run("quit");

        game.start();
        Assert.False(dataManager.instance.isFirstAcessApp);
        Assert.Equal(120, gameManager.instance.money);
        Assert.Equal(onField, GameRun.count<chara>());
        game.run("look");
        log = game.log();
        Assert.Contains(log, l => l.StartsWith("look: Canvas/hasMoney/moneyUI: 120"));
        Assert.DoesNotContain(log, l => l.StartsWith("look: Canvas/storyBord/"));   // story 1 read: no board
    }
}
