/*
 * Drives the field scene through GameRun commands and checks how charas are called, fed, sent to
 * set items and paid for. Each test starts from a fresh save through onField, which closes the
 * first story and empties the log, so later log() calls hold only lines the test itself caused.
 * The helpers setItem, callNewChara and emptyField change the field the way play would. Tests then
 * read the results from scene objects, from dataManager's save object and from the log lines.
 * Several tests seed Random before calling charas, so the chara that comes is the same on every
 * run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FieldTests
{
    /// <summary>
    /// Tap command for the add button. A chara comes only on the tap after
    /// fieldSean.instance.CharaSpownMaxClickCount taps, so a loop that runs from zero through that
    /// count inclusive makes exactly one call.
    /// </summary>
    const string addBtn = "tap Canvas/clickAddChara/addCharaBtn";
    /// <summary>
    /// Path to the new-chara icon under a cloned chara; findPath returns null for it once the icon
    /// is gone.
    /// </summary>
    const string newIcon = "field/fieldSean/chara(Clone)/newCharaIcon(Clone)";

    /// <summary>The first start with story 1 read and closed.</summary>
    static GameRun onField()
    {
        // start runs the host for its default five seconds, so the field is up before the story is
        // closed.
        var game = new GameRun().start();
        // Closes the board directly instead of paging it with GameRun.closeStory.
        Object.FindObjectOfType<storyBord>().close();
        game.run("wait 1");
        // The returned lines are discarded only to move the log's read position past the start-up
        // output.
        game.log();
        return game;
    }

    /// <summary>Sets an item at a position as the store's set button does, then taps the position.</summary>
    static void setItem(GameRun game, int itemID, int position)
    {
        // Shows the spots where the item can go, as the store does, so the following tap can place
        // item itemID at that position.
        Object.FindObjectOfType<field_itemManager>().showCanDoSetItemPos(itemID);
        game.run("tap field/itemManager/position" + position);
    }

    /// <summary>With the cushion set, calls charas until one never seen before comes (seeded: the first call).</summary>
    static void callNewChara(GameRun game)
    {
        // Item 0 at position 0 is the cushion named in the summary.
        setItem(game, 0, 0);
        // The seed is set after the item so that the calls below draw the same charas each run.
        Random.InitState(4);
        // Each round is one full call (count + 1 taps). The loop ends once hasChara holds a second
        // entry, or after seven rounds.
        for (int round = 0; round < 7 && dataManager.instance.saveObj.hasChara.Count == 1; round++)
            for (int i = 0; i <= fieldSean.instance.CharaSpownMaxClickCount; i++) game.run(addBtn);
    }

    /// <summary>Sends away the charas in the queue as eating does; the last one gone starts the charas coming by themselves.</summary>
    static void emptyField(GameRun game)
    {
        // destroyChara returns the id of the chara it removed, or a negative value when the spot
        // was empty, so only real ids reach charaDecrement.
        foreach (waitingPos w in Object.FindObjectsOfType<waitingPos>())
        {
            int id = w.destroyChara();
            if (id >= 0) fieldSean.instance.charaDecrement(id);
        }
        // A one-second wait lets the field settle before the assertion that no chara is left.
        game.run("wait 1");
        Assert.Equal(0, GameRun.count<chara>());
    }

    static GameObject miniObj() { return EngineHost.findPath("Canvas/clickAddChara/miniObj"); }

    /// <summary>
    /// Indexes the save's goal counters by the enum value cast to int.
    /// </summary>
    static int goal(levelDataGoal g) { return dataManager.instance.saveObj.levelGoalCount[(int)g]; }

    static field_coin[] coinsInBox() { return EngineHost.findPath("field/coinBox").GetComponentsInChildren<field_coin>(); }

    [Fact]
    public void tappingTheAddButtonPastItsBarCallsAChara()
    {
        var game = onField();
        int before = GameRun.count<chara>();
        // Exactly CharaSpownMaxClickCount taps must call nobody; the extra tap after them is the
        // one that calls.
        for (int i = 0; i < fieldSean.instance.CharaSpownMaxClickCount; i++) game.run(addBtn);
        Assert.Equal(before, GameRun.count<chara>());

        game.run(addBtn);
        Assert.Equal(before + 1, GameRun.count<chara>());
        // miniObj is shown while a chara arrives and is hidden again three seconds later.
        Assert.True(miniObj().activeSelf);
        game.run("wait 3");
        Assert.Contains(game.log(), l => l.StartsWith("sound: add_osumousan"));
        Assert.False(miniObj().activeSelf);

        // With the seed set inside callNewChara, the first call brings chara 1, the first one
        // never owned before.
        callNewChara(game);
        game.run("wait 1");
        Assert.True(dataManager.instance.saveObj.hasChara[1]);
        Assert.Contains(game.log(), l => l.StartsWith("sound: new_osumousan"));
        // Only the newly owned chara carries the new icon, and only one such chara is on the
        // field.
        Assert.Equal(1, Object.FindObjectsOfType<chara>().Count(c => c.CharaID == 1 && c.transform.Find("newCharaIcon(Clone)") != null));
        Assert.True(EngineHost.findPath("Canvas/clickAddChara/miniObj/newObj").activeSelf);
        // Six rounds of a five-second wait followed by look give 30 s of on-screen texts, which
        // covers the closing tutorial lines.
        for (int i = 0; i < 6; i++) game.run("wait 5", "look");   // after the tutorial's closing lines
        Assert.Contains(game.log(), l => l.StartsWith("look: Canvas/nikonikoText/") && l.EndsWith("あたらしいおすもうさん「ざぶとん山」が来たよ！"));
    }

    [Fact]
    public void atTheFieldMaximumTheTapsCallNobody()
    {
        var game = onField();
        while (!fieldSean.instance.isCharaMax()) game.run(addBtn);
        int max = GameRun.count<chara>();
        // Drains the log so that the toast check below sees only the taps made past the maximum.
        game.log();

        // One full call's worth of taps past the maximum must add nobody and show the toast
        // instead.
        for (int i = 0; i <= fieldSean.instance.CharaSpownMaxClickCount; i++) game.run(addBtn);
        Assert.Equal(max, GameRun.count<chara>());
        Assert.Contains("toast: おすもうさんがいっぱいでこれ以上よべません", game.log());
        // At the maximum both the add button and the flyer button stop taking taps.
        Assert.False(EngineHost.findPath("Canvas/clickAddChara/addCharaBtn").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.False(EngineHost.findPath("Canvas/mainBtns/flyerPanelBtn").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void tappingTheNewIconOnACharaTakesItAway()
    {
        var game = onField();
        callNewChara(game);
        Assert.NotNull(EngineHost.findPath(newIcon));

        game.run("tap " + newIcon);
        Assert.Null(EngineHost.findPath(newIcon));
    }

    [Fact]
    public void aFilledPlateFeedsTheQueueAndTheCoinsDropIntoTheBox()
    {
        var game = onField();
        // The eat component of table 0 reports through isMoveFinish when the plate's move has
        // ended.
        var eat = EngineHost.findPath("field/setFood/table0/eat0").GetComponent<field_eat>();
        var chikuwa = EngineHost.findPath("field/chikuwa");
        int charas = GameRun.count<chara>(), fed = goal(levelDataGoal.food);

        // Fills the plate on table 0; seven seconds later its move has finished.
        game.run("tap field/setFood/table0/food", "wait 7");
        Assert.True(eat.isMoveFinish);

        game.run("wait 18");
        // Eighteen seconds later two charas have left, one plate counts toward the food goal and
        // two coins lie in the box.
        Assert.Equal(charas - 2, GameRun.count<chara>());
        Assert.Equal(fed + 1, goal(levelDataGoal.food));
        Assert.Equal(2, coinsInBox().Length);
        // Each coin's BoxCollider2D must be a trigger.
        Assert.All(coinsInBox(), c => Assert.True(c.GetComponent<BoxCollider2D>().isTrigger));
        Assert.Contains(game.log(), l => l.StartsWith("sound: drop_down_money"));

        game.run("wait 20");
        // After 20 more seconds the chikuwa shows a sprite whose name starts with "chikuwa_";
        // tapping the food resets it to idleSprite.
        Assert.StartsWith("chikuwa_", chikuwa.GetComponent<SpriteRenderer>().sprite.name);
        game.run("tap field/setFood/table0/food");
        Assert.Equal("idleSprite", chikuwa.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void tappingTheCoinBoxCollectsItsCoins()
    {
        var game = onField();
        // Fills the box with 160 coins directly, skipping any feeding.
        EngineHost.findPath("field/coinBox").GetComponent<field_coinBox>().setAndShowCoins(160);
        game.run("wait 2", "tap field/coinBox", "wait 5", "look");
        var log = game.log();
        // The run starts with 0 money, so one collection brings both the counter and the +160 text
        // to 160.
        Assert.Equal(160, gameManager.instance.money);
        Assert.Contains(log, l => l.StartsWith("look: Canvas/hasMoney/moneyUI: 160"));
        Assert.Contains(log, l => l.StartsWith("look: Canvas/field_howGetMoney/getMoneyUI: +160"));
        Assert.Empty(coinsInBox());

        // A tap on the empty box must add nothing and play no throw sound.
        game.run("tap field/coinBox", "wait 2");
        Assert.Equal(160, gameManager.instance.money);
        Assert.DoesNotContain(game.log(), l => l.StartsWith("sound: throw"));
    }

    [Fact]
    public void fedCharasPlayAtASetItemAndLeaveItsMoneyInTheBalloon()
    {
        var game = onField();
        setItem(game, 0, 0);
        var position = EngineHost.findPath("field/itemManager/position0").GetComponent<field_itemPosition>();
        // Fourteen seconds after the plate is filled, a fed chara is assigned to the item's
        // position.
        game.run("tap field/setFood/table0/food", "wait 14");
        Assert.NotNull(position.chara);

        // Twelve seconds later its walk has finished and the chara is hidden while it plays.
        game.run("wait 12");
        Assert.True(position.isMoveFinish);
        Assert.False(position.chara.activeSelf);

        // After another 20 s the chara has gone and two coins wait in the position's balloon;
        // tapping the balloon adds 2 × 10 money and empties it.
        game.run("wait 20");
        Assert.Null(position.chara);
        Assert.Equal(2, position.GetComponentsInChildren<field_itemPosCoin>().Length);
        int money = gameManager.instance.money;
        game.run("tap field/itemManager/position0/balloon", "wait 3");
        Assert.Equal(money + 2 * 10, gameManager.instance.money);
        Assert.Empty(position.GetComponentsInChildren<field_itemPosCoin>());
    }

    [Fact]
    public void charasCalledWhileOneIsPlayingAtAnItemStillEatTheNextPlate()
    {
        var game = onField();
        setItem(game, 0, 0);
        var position = EngineHost.findPath("field/itemManager/position0").GetComponent<field_itemPosition>();
        // 26 s, the 14 s plus 12 s of the previous test, is the point where the fed chara plays
        // hidden at the cushion.
        game.run("tap field/setFood/table0/food", "wait 26");
        Assert.False(position.chara.activeSelf);   // playing at the cushion, hidden

        // One full call made while the chara is playing; the new chara must not take the cushion's
        // slot.
        for (int i = 0; i <= fieldSean.instance.CharaSpownMaxClickCount; i++) game.run(addBtn);
        Assert.False(position.chara.activeSelf);   // the new chara is not the one at the cushion
        game.run("wait 20");
        int fed = goal(levelDataGoal.food);
        game.run("tap field/setFood/table0/food", "wait 25");
        Assert.Equal(fed + 1, goal(levelDataGoal.food));
        // Unity logs this text when StartCoroutine is called on an inactive object, such as the
        // chara hidden at the cushion.
        Assert.DoesNotContain(game.log(), l => l.Contains("Coroutine couldn't be started"));
    }

    [Fact]
    public void aCharaComingToAnItemSetAgainPlaysThoughTimeStoppedMeanwhile()
    {
        var game = onField();
        setItem(game, 0, 0);
        var position = EngineHost.findPath("field/itemManager/position0").GetComponent<field_itemPosition>();
        // Two plates 14 s apart: the first chara goes to the cushion, and the second plate sends
        // the next chara out.
        game.run("tap field/setFood/table0/food", "wait 14", "tap field/setFood/table0/food", "wait 7");
        Assert.False(position.chara.activeSelf);   // playing at the cushion
        setItem(game, 0, 0);   // set again: the one playing leaves without paying
        gameManager.instance.stopTime(true);   // a pop-up stops the time a moment
        game.run("wait 1");
        gameManager.instance.stopTime(false);
        // 14 s after time resumes, the next chara must have reached the cushion and be playing
        // there.
        game.run("wait 14");
        Assert.False(position.chara.activeSelf);   // the next one plays
        Assert.Empty(position.GetComponentsInChildren<field_itemPosCoin>());
    }

    [Fact]
    public void aRareCharaTakesTheItemFromAPlayingOneAndPlaysThoughTimeStoppedMeanwhile()
    {
        // Seeded before onField, so every random draw of the run, start-up included, follows seed
        // 3.
        Random.InitState(3);
        var game = onField();
        // An empty field means only the charas called below stand in line.
        emptyField(game);
        // Twice count + 1 taps make two calls.
        for (int i = 0; i < 2 * (fieldSean.instance.CharaSpownMaxClickCount + 1); i++) game.run(addBtn);   // two come to the line
        game.run("wait 3", "tap field/setFood/table0/food");
        callNewChara(game);   // the rare one comes third
        var position = EngineHost.findPath("field/itemManager/position0").GetComponent<field_itemPosition>();
        // By now the first chara is playing at the cushion while the third, rare one is coming to
        // it.
        game.run("wait 27", "tap field/setFood/table0/food", "wait 7");
        Assert.False(position.chara.activeSelf);   // the first plays at the cushion
        gameManager.instance.stopTime(true);   // a pop-up stops the time a moment
        game.run("wait 1");
        gameManager.instance.stopTime(false);
        game.run("wait 12");
        // The chara at the position is now chara 1 rather than the first chara.
        Assert.Equal(1, position.chara.GetComponent<chara>().CharaID);   // the rare one took the cushion...
        Assert.False(position.chara.activeSelf);   // ...and plays there
    }

    [Fact]
    public void theFlyerCallsOnlyCharasOwnedOrAbleToPlayAtTheSetItems()
    {
        var game = onField();
        setItem(game, 2, 0);   // charas 0, 4, 5 and 6 play at it
        // Marks chara 6 as owned, so the flyer may call it.
        dataManager.instance.addItemData(contentsType.chara, 6);
        Random.InitState(2);
        // Starts a free flyer directly, without the panel or the video.
        Object.FindObjectOfType<clickAddChara>().startCountDown(flyerType.free);
        // 65 s outlasts the flyer's one-minute timer.
        game.run("wait 65");
        Assert.True(GameRun.count<chara>() > 20);
        // Every owned id must be one of 0, 4, 5 or 6: the charas owned or able to play at item 2.
        Assert.All(dataManager.instance.saveObj.hasChara.Keys, id => Assert.Contains(id, new[] { 0, 4, 5, 6 }));
    }

    [Fact]
    public void withNobodyOnTheFieldCharasComeByThemselvesUpToTheMaximum()
    {
        var game = onField();
        emptyField(game);
        int called = goal(levelDataGoal.chara);

        // With nobody on the field, a chara comes within 9 s and counts toward the chara goal; 21
        // s later a second one has come.
        game.run("wait 9");
        Assert.Equal(1, GameRun.count<chara>());
        Assert.Equal(called + 1, goal(levelDataGoal.chara));
        game.run("wait 21");
        Assert.Equal(2, GameRun.count<chara>());

        // After 100 s more the count stops at 5, all of them chara 0, and no new chara is owned.
        game.run("wait 100");
        Assert.Equal(5, GameRun.count<chara>());
        Assert.All(Object.FindObjectsOfType<chara>(), c => Assert.Equal(0, c.CharaID));
        Assert.Single(dataManager.instance.saveObj.hasChara);
    }

    [Fact]
    public void withAnItemSetARareCharaComesByItselfAndCountsForTheReaCharaGoal()
    {
        Random.InitState(1);   // seeded: a rare chara comes among the five (about one call in eight with an item set)
        var game = onField();
        var rows = dataManager.instance.levelState.param;
        for (int i = 0; i < 3; i++)   // level 1's goals, as playing meets them: level 2 has the reaChara goal
        {
            // Meets row i's goal at its full count; the 3.5 s wait lets the level panel and
            // level-up play out before the next row.
            dataManager.instance.checkLevelUp(rows[i].goal, rows[i].count, false);
            game.run("wait 3.5");
        }
        // The reaChara goal still reads 0 before any item is set.
        Assert.Equal(0, goal(levelDataGoal.reaChara));

        setItem(game, 0, 0);
        emptyField(game);
        // With the cushion set and the field emptied, charas come by themselves for 100 s, and
        // each rare one among them adds one to the reaChara goal.
        game.run("wait 100");
        int rare = Object.FindObjectsOfType<chara>().Count(c => c.CharaID > 0);
        Assert.True(rare > 0);
        Assert.True(dataManager.instance.saveObj.hasChara[1]);
        Assert.Equal(rare, goal(levelDataGoal.reaChara));
    }
}
