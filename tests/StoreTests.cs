/*
 * Runs the store through buying items, food, tables, rooms and the field expansion, setting and
 * removing items on field positions, NEW marks and the set-goods list. storeWith starts a game,
 * unlocks the given items with addItemData, adds coins through gameManager and opens the store, so
 * most tests begin inside it with known money. Prices and the 30, 50 and 100 coin level goals are
 * checked as sums of money, so a change to any price or reward shows up as a wrong total. inner
 * and popUp are path prefixes for the pop-up window.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Path prefix of the pop-up window; popUp, popUpFood and popUp2 all sit under it.
    /// </summary>
    const string inner = "Canvas/popUpWindow/inner/";
    const string popUp = inner + "popUp/";

    /// <summary>
    /// The guard skips the money call when 0 is passed, and the log is dropped at the end so that
    /// tests see only lines from their own steps.
    /// </summary>
    static GameRun storeWith(int money, params int[] items)
    {
        var game = new GameRun().start();
        foreach (int id in items) dataManager.instance.addItemData(contentsType.item, id);
        if (money > 0) gameManager.instance.addAndShowMoney(money);
        game.run("tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/storeBtn");
        game.log();
        return game;
    }

    /// <summary>
    /// The pattern match makes a path that finds nothing count as inactive.
    /// </summary>
    static bool active(string path) { return EngineHost.findPath(path) is GameObject go && go.activeInHierarchy; }

    [Fact]
    public void buyingAnItemPaysItsPriceAndCountsTheItemGoal()
    {
        // 15 coins cover the 10-coin cushion (item 0) and leave 5, which the sum at the end uses.
        var game = storeWith(15, 0);
        game.run("tap Canvas/store/itemPrefab0/btn", "look");
        var log = game.log();
        Assert.Contains("look: " + popUp + "nameTxt: ざぶとん", log);
        Assert.Contains("look: " + popUp + "priceTxt: 10", log);
        Assert.Contains("look: " + popUp + "inOrOutSideTxt: 室内用アイテム", log);
        Assert.True(active(popUp + "chara0/chara"));   // chara 0 (had) plays with it
        Assert.False(active(popUp + "chara1/chara"));  // chara 1 not had yet

        // The 6 s wait lets the buy sound, the goal reward and the bought message all come through
        // before the look.
        game.run("tap " + popUp + "buyBtn", "wait 6", "look");
        log = game.log();
        // Sound lines carry a suffix after " [", so only the part before it is compared.
        Assert.Contains("sound: buy_item", log.Select(l => l.Split(" [")[0]));
        Assert.Equal(itemSituation.BUY, dataManager.instance.saveObj.itemSituation[0]);
        Assert.Equal("mySituationSprite1", EngineHost.findPath(popUp + "buyBtnSprite").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(EngineHost.findPath("Canvas/store/itemPrefab0/item/completeObj").activeSelf);   // the store itself gives way to the level panel (the item goal is met)
        Assert.False(active("Canvas/store/itemPrefab0/item/price"));
        // the level-1 goal "buy 1 item" pays 30 coins: 15 - 10 + 30
        Assert.Equal(35, gameManager.instance.money);
        Assert.Contains(log, l => l.Contains("txtRender: ざぶとん を買ったよ！"));
    }

    [Fact]
    public void withoutEnoughCoinsTheCoinShopIsOffered()
    {
        var game = storeWith(5, 2);
        game.run("tap Canvas/store/itemPrefab2/btn", "tap " + popUp + "buyBtn", "look");
        var log = game.log();
        Assert.False(active("Canvas/popUpWindow"));
        Assert.Contains(log, l => l.StartsWith("look: Canvas/yesNobox/wrap/mainTxt:") && l.Contains("<b>5</b>") && l.Contains("コインが足りない"));
        Assert.Equal(itemSituation.SALE, dataManager.instance.saveObj.itemSituation[2]);
        game.run("tap Canvas/yesNobox/wrap/Ybtn", "look");
        Assert.True(active("Canvas/buyCoinPanel"));
        Assert.Equal(5, gameManager.instance.money);
        Assert.DoesNotContain(game.log(), l => l.StartsWith("look: Canvas/yesNobox/"));   // the box closed as one
    }

    /// <summary>
    /// Once bought, a second tap on the buy button enters setting mode, marking free positions;
    /// reopening the store cancels it, and tapping position 2 sets the item there, so hasItemPos
    /// maps position 2 to item 0.
    /// </summary>
    [Fact]
    public void aBoughtItemIsSetOnAFreeInsidePositionAndRemoved()
    {
        var game = storeWith(15, 0);
        game.run("tap Canvas/store/itemPrefab0/btn", "tap " + popUp + "buyBtn", "tap " + popUp + "buyBtn");
        Assert.False(active("Canvas/store"));
        // Before the field expansion only inside position 2 is marked; position 3 stays unmarked.
        Assert.True(active("field/itemManager/position2/enablePos"));
        Assert.False(active("field/itemManager/position3/enablePos"));
        game.run("tap Canvas/mainBtns/storeBtn");   // opening the store again cancels the setting
        Assert.False(active("field/itemManager/position2/enablePos"));
        // Cancelling puts the item back to DISABLE, so the buy button can set it again below.
        Assert.Equal(itemSituation.DISABLE, dataManager.instance.saveObj.itemSituation[0]);
        game.run("tap Canvas/store/itemPrefab0/btn", "tap " + popUp + "buyBtn");

        // Quit here writes the save that is loaded further down.
        game.run("tap field/itemManager/position2", "wait 1", "quit");
        Assert.Contains(game.log(), l => l.StartsWith("sound: set_item"));
        // Once the item is placed, the markers on the other positions are gone.
        Assert.False(active("field/itemManager/position0/enablePos"));
        Assert.Equal(0, dataManager.instance.saveObj.hasItemPos[2]);
        // Chara 1 joins setPositionCanDoCharaID once the item is set.
        Assert.Contains(1, dataManager.instance.saveObj.setPositionCanDoCharaID);
        saveData saved = saveMsgPack.load<saveData>();
        Assert.Equal(0, saved.hasItemPos[2]);
        Assert.Equal(itemSituation.SET, saved.itemSituation[0]);

        // two fed charas play there in turn and leave their coins; two more are fed: one plays, one waits
        var position = EngineHost.findPath("field/itemManager/position2").GetComponent<field_itemPosition>();
        // The 46 and 28 s waits are the timing that leaves one chara playing and one waiting at
        // the checks below; slower or faster charas would shift it.
        game.closeStory().run("tap field/setFood/table0/food", "wait 46", "tap field/setFood/table0/food", "wait 28");
        GameObject playing = position.chara, waiting = EngineHost.findPath("field/itemManager/position2/waiting").GetComponent<fieldPos>().chara;
        Assert.False(playing.activeSelf);
        Assert.NotNull(waiting);
        // Two coins, one from each chara that has finished playing.
        Assert.Equal(2, position.GetComponentsInChildren<field_itemPosCoin>().Length);
        int money = gameManager.instance.money;

        // Removing the item through the store collects the coins lying there and sends both charas
        // away; the two looks catch the removal sound and message.
        game.run("tap Canvas/mainBtns/storeBtn", "tap Canvas/store/itemPrefab0/btn", "tap " + popUp + "buyBtn", "wait 8", "look", "wait 6", "look");
        var log = game.log();
        Assert.Equal(0, position.hasAndWaitCharaCount());
        // Two coins of 10 each are collected on removal: money + 20.
        Assert.Equal(money + 2 * 10, gameManager.instance.money);
        game.run("wait 4");
        Assert.False(playing.activeSelf || waiting.activeSelf);   // they walked off the field
        Assert.Empty(position.GetComponentsInChildren<field_itemPosCoin>());
        Assert.Contains(log, l => l.StartsWith("sound: disable_item"));
        Assert.Contains(log, l => l.Contains("txtRender: アイテムをかたづけたよ"));
        Assert.Empty(dataManager.instance.saveObj.hasItemPos);
        // Chara 1 is dropped from the set-position list once no item is set.
        Assert.DoesNotContain(1, dataManager.instance.saveObj.setPositionCanDoCharaID);
        Assert.Equal(itemSituation.DISABLE, dataManager.instance.saveObj.itemSituation[0]);
        // No field_item is left anywhere in the scene.
        Assert.Equal(0, GameRun.count<field_item>());
    }

    /// <summary>
    /// Food 0 is free and its buy button cannot be used; food 1 costs 50 and, once bought, is
    /// served on every table.
    /// </summary>
    [Fact]
    public void boughtFoodGoesOnEveryTableAndFreeFoodCannotBeBought()
    {
        var game = new GameRun().start();
        dataManager.instance.addItemData(contentsType.food, 1);
        gameManager.instance.addAndShowMoney(60);
        game.run("tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/storeBtn", "tap Canvas/store/foodPrefab0/btn", "tap " + inner + "popUpFood/btn");
        // The tap command logs a refusal for a button that is not interactable instead of failing.
        Assert.Contains("tap: " + inner + "popUpFood/btn is not interactable", game.log());

        game.run("tap Canvas/store/foodPrefab1/btn", "look", "tap " + inner + "popUpFood/btn", "wait 1");
        var log = game.log();
        Assert.Contains("look: " + inner + "popUpFood/nameTxt: おにぎり", log);
        Assert.Contains(log, l => l.StartsWith("sound: buy_item"));
        Assert.Equal(itemSituation.DISABLE, dataManager.instance.saveObj.foodSituation[1]);
        Assert.Equal(60 - 50 + 30, gameManager.instance.money);   // + the "buy 1 item" goal
        Assert.False(active("Canvas/store"));
        // The true argument includes inactive objects, so tables not yet bought also get food 1.
        foreach (field_table table in Object.FindObjectOfType<field_setFood>().GetComponentsInChildren<field_table>(true))
            Assert.Equal(1, SceneKit.get(table.GetComponentInChildren<field_food>(true), "foodID"));
        // the new food's (empty) plate
        Assert.Equal("food_02_0", EngineHost.findPath("field/setFood/table0/food").GetComponent<SpriteRenderer>().sprite.name);
    }

    /// <summary>
    /// An outside item bought before the field expansion first asks a yes-no question; no coins are
    /// taken until Yes, then the 80 price is paid and the 30 goal is added.
    /// </summary>
    [Fact]
    public void anOutsideItemBeforeTheFieldExpansionIsAskedAboutFirst()
    {
        var game = storeWith(100, 1);
        game.run("tap Canvas/store/itemPrefab1/btn", "tap " + popUp + "buyBtn", "look");
        Assert.Contains(game.log(), l => l.StartsWith("look: Canvas/yesNobox/wrap/mainTxt: 「敷地拡張」を購入していないので"));
        // Still 100: the question comes before any payment.
        Assert.Equal(100, gameManager.instance.money);
        game.run("tap Canvas/yesNobox/wrap/Ybtn");
        Assert.Equal(itemSituation.BUY, dataManager.instance.saveObj.itemSituation[1]);
        Assert.Equal(100 - 80 + 30, gameManager.instance.money);
    }

    /// <summary>
    /// Buying item2 goods 1 (table), 3 and 4 (rooms) and 5 (field) changes the field; the level
    /// goals are moved forward in the save so that these buys count toward them.
    /// </summary>
    [Fact]
    public void tablesRoomsAndTheFieldExpansionChangeTheField()
    {
        var game = new GameRun().start();
        foreach (int id in new[] { 1, 3, 4, 5 }) dataManager.instance.addItemData(contentsType.item2, id);
        dataManager.instance.addItemData(contentsType.item, 3);
        gameManager.instance.addAndShowMoney(1000);
        // the goals of later levels: 2 tables (level 2), a room and the field (level 3)
        saveData save = dataManager.instance.saveObj;
        // Each goal has a count and an index into the level data; with the table count at 1, one
        // table buy makes it 2, as checked below.
        save.levelGoalCount[(int)levelDataGoal.table] = 1; save.levelAryIndex[(int)levelDataGoal.table] = 4;
        save.levelGoalCount[(int)levelDataGoal.room] = 0; save.levelAryIndex[(int)levelDataGoal.room] = 8;
        save.levelGoalCount[(int)levelDataGoal.field] = 0; save.levelAryIndex[(int)levelDataGoal.field] = 9;
        game.run("tap Canvas/mainBtns/menuBtn");
        // The three taps of one purchase are joined with '|' and split at each use into the
        // arguments of run.
        string buy(int id) => "tap Canvas/mainBtns/storeBtn|tap Canvas/store/itemPrefab2_" + id + "/btn|tap " + inner + "popUp2/buyBtn";

        Assert.False(active("field/setFood/table1"));
        game.run(buy(1).Split('|'));
        Assert.Equal(2, save.tableCount);
        Assert.True(active("field/setFood/table1"));
        Assert.Equal(2, save.levelGoalCount[(int)levelDataGoal.table]);

        var room = EngineHost.findPath("field/room").GetComponent<SpriteRenderer>();
        game.run(buy(3).Split('|'));
        // Room 3 shows room_01 and sets roomAddFlyerTime to 10; room 4 shows room_02 and sets 20.
        Assert.Equal("room_01", room.sprite.name);
        Assert.Equal(10, save.roomAddFlyerTime);
        Assert.Equal(1, save.levelGoalCount[(int)levelDataGoal.room]);
        game.run(buy(4).Split('|'));
        Assert.Equal("room_02", room.sprite.name);
        Assert.Equal(20, save.roomAddFlyerTime);
        game.run(buy(3).Split('|'));   // bought: set it again
        Assert.Equal("room_01", room.sprite.name);
        Assert.Equal(itemSituation.SET, save.itemSituationFor2[3]);

        game.run(buy(5).Split('|'));
        Assert.Equal(1, save.moveAndZoom);
        // The expansion sets moveAndZoom to 1 and raises the camera's maxZoom to 11.
        Assert.Equal(11f, SceneKit.get(Object.FindObjectOfType<field_cameraDandP>(), "maxZoom"));
        Assert.Equal(1, save.levelGoalCount[(int)levelDataGoal.field]);
        // Five buys but four prices, since setting room 3 again costs nothing: the total is 1000 -
        // 850 + 180 = 330.
        Assert.Equal(1000 - 100 - 150 - 400 - 200 + 30 + 50 + 100, gameManager.instance.money);   // + the item, table and room goals

        // outside items now go on all the outside positions
        game.run("tap Canvas/mainBtns/storeBtn", "tap Canvas/store/itemPrefab3/btn", "tap " + popUp + "buyBtn", "tap " + popUp + "buyBtn");
        // With the expansion, outside item 3 marks outside positions such as 3 and 9 and not
        // inside position 2.
        Assert.False(active("field/itemManager/position2/enablePos"));
        Assert.True(active("field/itemManager/position3/enablePos"));
        Assert.True(active("field/itemManager/position9/enablePos"));

        // an hour away: charas come by themselves up to 2 per table + 5 (still 5 on the field: 7 with 1 table, now 9)
        Assert.Equal(5, GameRun.count<chara>());
        game.run("pause");
        // Moving closeAppTime an hour back while paused makes the resume count an hour away.
        dataManager.instance.systemSaveObj.closeAppTime = System.DateTime.Now.AddHours(-1).ToBinary().ToString();
        game.run("resume", "wait 3");
        Assert.Equal(9, GameRun.count<chara>());
    }

    /// <summary>
    /// Counts active children tagged "new" directly under the object at the path; grandchildren are
    /// not counted.
    /// </summary>
    static int newMarks(string path)
    {
        return EngineHost.findPath(path).transform.Cast<Transform>().Count(t => t.tag == "new" && t.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// NEW marks are counted on the item, the store button and the menu button; tapping the menu
    /// clears its own mark, and tapping an item clears its mark and one of the store button's.
    /// </summary>
    [Fact]
    public void newlyUnlockedGoodsAreMarkedNewUntilTheirIconIsTapped()
    {
        var game = new GameRun().start();
        dataManager.instance.addItemData(contentsType.item, 0);
        // The short wait lets the marks update over the next frames.
        game.run("wait 0.1");
        Assert.Equal(1, newMarks("Canvas/mainBtns/menuBtn"));
        Assert.Equal(1, newMarks("Canvas/mainBtns/storeBtn"));

        game.run("tap Canvas/mainBtns/menuBtn");
        Assert.Equal(0, newMarks("Canvas/mainBtns/menuBtn"));
        game.run("tap Canvas/mainBtns/storeBtn");
        Assert.Equal(1, newMarks("Canvas/store/itemPrefab0"));
        Assert.Equal(0, newMarks("Canvas/store/itemPrefab1"));

        dataManager.instance.addItemData(contentsType.item2, 1);   // unlocked while the store is open
        game.run("wait 0.1");
        Assert.Equal(1, newMarks("Canvas/store/itemPrefab2_1"));
        Assert.True(active("Canvas/store/itemPrefab2_1/item"));
        // The store button carries one mark per new good: item 0 and item2 1.
        Assert.Equal(2, newMarks("Canvas/mainBtns/storeBtn"));

        game.run("tap Canvas/store/itemPrefab0/btn", "wait 0.1");
        Assert.Equal(0, newMarks("Canvas/store/itemPrefab0"));
        Assert.Equal(1, newMarks("Canvas/mainBtns/storeBtn"));
        Assert.False(dataManager.instance.saveObj.hasItem[0]);
    }

    /// <summary>
    /// Buys and sets item 0, buys item 2 without setting it, then checks the set-goods list: both
    /// bought items listed, only item 0 marked as set, and item 1, never bought, absent.
    /// </summary>
    [Fact]
    public void theSetGoodsPanelListsBoughtItemsMarksTheSetOnesAndOpensThePopUp()
    {
        var game = storeWith(200, 0, 2);
        game.run("tap Canvas/store/itemPrefab0/btn", "tap " + popUp + "buyBtn", "tap " + popUp + "buyBtn", "tap field/itemManager/position0");
        // Item 2 is bought, but the window is closed instead of setting it.
        game.run("tap Canvas/mainBtns/storeBtn", "tap Canvas/store/itemPrefab2/btn", "tap " + popUp + "buyBtn", "tap Canvas/popUpWindow/btn");

        game.run("tap Canvas/store/setGoodsBtn");
        const string goods = "Canvas/store/setGoodsPanel/";
        Assert.True(active(goods + "itemPrefab0/setNowItem"));
        Assert.True(active(goods + "itemPrefab2"));
        Assert.False(active(goods + "itemPrefab2/setNowItem"));
        Assert.False(active(goods + "itemPrefab1"));

        game.run("tap " + goods + "itemPrefab0/btn", "look");
        Assert.Contains("look: " + popUp + "nameTxt: ざぶとん", game.log());
        game.run("tap " + popUp + "buyBtn");   // take it away
        Assert.False(active("Canvas/store"));
        Assert.Empty(dataManager.instance.saveObj.hasItemPos);
        game.run("tap Canvas/mainBtns/storeBtn");
        Assert.True(active(goods + "itemPrefab0"));
        // Removing the item from this list empties hasItemPos and clears its set mark.
        Assert.False(active(goods + "itemPrefab0/setNowItem"));
    }
}
