/*
 * Covers the tutorial, the comment ticker, time away from the game, autosave and restart, the
 * flyer boosts, the bunney visitor, the completion messages and dragging of the camera and the UI.
 * Time passes through wait commands, and time away is made by moving systemSaveObj.closeAppTime
 * back from DateTime.Now before a resume or a restart. watch chains wait-and-look steps, so lines
 * that only scroll past on the ticker are still caught. followFinger is a small drag handler that
 * shows drags reaching UI handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTimeTests
{
    /// <summary>
    /// Path of the tutorial's next button, under the object that tutorialManager is cloned into.
    /// </summary>
    const string next = "managers/dataManager/completeObjWrap/tutorialManager(Clone)/bgObj/nextBtn";

    /// <summary>Runs for a while, looking every 2 s: the comment ticker's lines as they scroll by.</summary>
    static List<string> watch(GameRun game, int seconds)
    {
        // Looks every 2 s so that a ticker line shown briefly is still seen; seconds round up to a
        // multiple of 2, so 5 gives 3 steps, 6 s in all.
        for (int s = 0; s < seconds; s += 2) game.run("wait 2", "look");
        return game.log();
    }

    /// <summary>
    /// Steps through the whole tutorial: the welcome, four next taps, two food taps and the cushion
    /// unlock, then setting it, which ends the tutorial and removes its objects.
    /// </summary>
    [Fact]
    public void tutorialRunsFromTheFirstStoryToTheCushion()
    {
        var game = new GameRun().start();
        game.closeStory().run("look");
        var log = game.log();
        Assert.Contains(log, l => l.EndsWith("bgObj/txtRdr_big: おすもういえへ ようこそ！"));
        // Single fails on a second tutorial_begin as well as on none.
        Assert.Single(EngineHost.logLines, l => l == "Firebase: event tutorial_begin {}"); // the story starts once

        game.run("tap " + next, "tap " + next, "tap " + next, "tap " + next);
        Assert.Contains(watch(game, 4), l => l.EndsWith("txtRender: テーブルのお皿をタップして ごはんを出してあげよう"));

        game.run("tap field/setFood/table0/food");
        // 24 s after each food tap is enough for the chara to eat and the next tutorial line to
        // show.
        Assert.Contains(watch(game, 24), l => l.EndsWith("txtRender: おすもうさんが ごはんを食べたよ"));
        game.run("tap field/setFood/table0/food");
        Assert.Contains(watch(game, 24), l => l.EndsWith("txtRender: ざぶとんが買えるようになったよ"));
        Assert.Equal(itemSituation.SALE, dataManager.instance.saveObj.itemSituation[0]);

        // the store's part: the cushion is bought, then 設置 shows the places to set it
        dataManager.instance.saveObj.itemSituation[0] = itemSituation.BUY;
        gameManager.instance.tutorial(tutorialType.buyItem, 0);
        UnityEngine.Object.FindObjectOfType<field_itemManager>().showCanDoSetItemPos(0);
        // Setting the cushion at position 0 ends the tutorial at once: hasTutorial is already
        // false before the closing message scrolls by.
        game.run("tap field/itemManager/position0");
        Assert.False(dataManager.instance.saveObj.hasTutorial);
        log = watch(game, 12);
        Assert.Contains(log, l => l.EndsWith("txtRender: ざぶとんを置いたよ！"));
        Assert.Contains("Firebase: event tutorial_complete {}", log);
        // Both tutorial objects are destroyed once it completes.
        Assert.Equal(0, GameRun.count<tutorialControler>());
        Assert.Equal(0, GameRun.count<tutorialManager>());
    }

    /// <summary>
    /// With the tutorial off and an hour away, within 34 s the ticker shows the visit count, a
    /// time-of-day greeting and the last story line, with chat lines only later; turning comments
    /// off stops it.
    /// </summary>
    [Fact]
    public void commentsTickerRunsOnceTheTutorialIsOver()
    {
        var game = new GameRun().start();
        dataManager.instance.saveObj.hasTutorial = false;
        game.run("quit");
        // saveSystemData writes the moved closeAppTime to disk after the quit, so the restart
        // reads the hour away.
        dataManager.instance.systemSaveObj.closeAppTime = DateTime.Now.AddHours(-1).ToBinary().ToString();
        dataManager.instance.saveSystemData();

        game.start(1);
        var log = watch(game, 34);
        // openCloseApp counts openings; its value after this restart is the number shown in the
        // message.
        int visits = dataManager.instance.saveObj.openCloseApp;
        Assert.Contains(log, l => l.EndsWith("txtRender: おすもういえへの" + visits + "回目のほうもんだよ"));
        // Any one greeting passes, since which one shows depends on the clock when the test runs.
        string[] greetings = { "おはようございます！", "いい朝だね", "こんにちは！おひるごはんの時間だよ", "おやつの時間だよ", "こんばんは！", "夜ごはんは ちゃんこにしよう", "夜ふかしは ほどほどにね", "まだ起きてるの？" };
        Assert.Contains(log, l => greetings.Any(g => l.EndsWith("txtRender: " + g)));
        Assert.Contains(log, l => l.EndsWith("txtRender: 第1話のおすもうさん、おなかすいてたね")); // 33 s: the last story
        string[] chat = { "ごっつぁんです", "ちゃんこ おいしいね", "どすこい！", "きょうも けいこがんばろう" };
        // No chat line by 34 s, so chat comes only after the fixed lines.
        Assert.DoesNotContain(log, l => chat.Any(c => l.EndsWith("txtRender: " + c)));
        Assert.Contains(watch(game, 22), l => chat.Any(c => l.EndsWith("txtRender: " + c))); // 55 s: a chat line

        // controlBtn2 is the comments switch; turning it off stops the ticker for the next 60 s.
        game.run("tap Canvas/mainBtns/menuBtn", "wait 1", "tap Canvas/mainBtns/infoPanelBtn", "wait 1", "tap Canvas/infoPanel/controlBtn2");
        Assert.False(commentManager.instance.onComment);
        Assert.DoesNotContain(watch(game, 60), l => l.Contains("txtRender"));
    }

    /// <summary>
    /// openCloseApp at 99 makes this restart the hundredth, which adds the celebration lines before
    /// the usual ticker.
    /// </summary>
    [Fact]
    public void theHundredthVisitIsCelebratedAndTheTickerRuns()
    {
        var game = new GameRun().start();
        dataManager.instance.saveObj.hasTutorial = false;
        dataManager.instance.saveObj.openCloseApp = 99;
        game.run("quit");
        dataManager.instance.systemSaveObj.closeAppTime = DateTime.Now.AddHours(-1).ToBinary().ToString();
        dataManager.instance.saveSystemData();

        game.start(1);
        var log = watch(game, 34);
        Assert.Equal(100, dataManager.instance.saveObj.openCloseApp);
        Assert.Contains(log, l => l.EndsWith("txtRender: 祝！100回目のおすもういえ！"));
        // Any one of the three lines is accepted.
        string[] omedetou = { "おめでとう！", "やったね！", "すごいすごい！" };
        Assert.Contains(log, l => omedetou.Any(o => l.EndsWith("txtRender: " + o)));
        Assert.Contains(log, l => l.EndsWith("txtRender: 第1話のおすもうさん、おなかすいてたね")); // the ticker runs on
    }

    /// <summary>
    /// Pausing saves the close time and the food left; moving the close time 400 s back before
    /// resuming makes the game make up those seconds, so the helping is eaten, the free flyer wait
    /// drops and presentTime grows.
    /// </summary>
    [Fact]
    public void timeAwayIsMadeUpOnResume()
    {
        var game = new GameRun().start();
        game.closeStory().run("tap field/setFood/table0/food", "wait 1");
        gameManager.instance.flyerCountDown(); // the free flyer's 600 s wait (the flyer panel starts it when a free flyer is used)
        game.run("pause");
        Assert.NotEqual("", dataManager.instance.systemSaveObj.closeAppTime);
        Assert.Equal(1, dataManager.instance.saveObj.beforeHasFoodCount); // one helping left on the plate
        Assert.Equal(1, saveMsgPack.load<saveData>().beforeHasFoodCount);   // and saved

        // 400 s plus the 2 s wait in the next run gives about 402 s away; the ranges below leave a
        // little room for the real clock.
        dataManager.instance.systemSaveObj.closeAppTime = DateTime.Now.AddSeconds(-400).ToBinary().ToString();
        int presentTime = dataManager.instance.saveObj.presentTime;
        game.log();
        game.run("wait 2", "resume", "wait 1");   // away: no frames, the real clock runs on
        Assert.Contains(game.log(), l => l.StartsWith("sound: hyoushigi"));
        Assert.InRange(gameManager.instance.closeToOpenSeconds, 402, 404);
        Assert.Equal(1, fieldSean.instance.CTP_eatFoodCount);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectOfType<field_setFood>().GetComponentsInChildren<field_food>(), f => f.hasFood);
        // The free flyer wait started at 600 s: 600 - 402 is about 198, inside 195 to 200.
        Assert.InRange(dataManager.instance.systemSaveObj.freeFlayerTime, 195, 200);
        Assert.InRange(dataManager.instance.saveObj.presentTime - presentTime, 402, 404);

        game.run("tap field/coinBox", "wait 1", "tap field/omochi", "wait 1", "look");
        Assert.Contains("look: money 40", game.log()); // 10 for the helping eaten meanwhile, 30 for omochi
    }

    /// <summary>
    /// On a restart rather than a resume, time away is added to presentTime once: 400 s back gives
    /// 400 to 402.
    /// </summary>
    [Fact]
    public void timeAwayCountsOnceTowardsThePresentOnRestart()
    {
        var game = new GameRun().start();
        game.run("quit");
        int presentTime = dataManager.instance.saveObj.presentTime;
        dataManager.instance.systemSaveObj.closeAppTime = DateTime.Now.AddSeconds(-400).ToBinary().ToString();
        dataManager.instance.saveSystemData();

        game.start(1);
        Assert.InRange(dataManager.instance.saveObj.presentTime - presentTime, 400, 402);
    }

    /// <summary>
    /// Sets a spread of save fields, waits past the 25 s autosave and checks the file, then
    /// restarts and checks that the game restored them; resetSaveData then deletes both files.
    /// </summary>
    [Fact]
    public void savedEvery25SecondsAndRestoredOnRestart()
    {
        var game = new GameRun().start();
        var s = dataManager.instance.saveObj;
        // state as playing leaves it: coins, the cushion bought and set, a second table, story 2, flyer tickets
        s.money = 300;
        dataManager.instance.addItemData(contentsType.item, 0);
        s.itemSituation[0] = itemSituation.SET;
        s.hasItemPos[0] = 0;
        s.tableCount = 2;
        dataManager.instance.addItemData(contentsType.story, 1);
        s.buyFlyerCount = 2;
        gameManager.instance.flyerCountDown();
        // 26 s passes one 25 s save, so the file holds 300 coins without a quit.
        game.run("wait 26");
        Assert.Equal(300, saveMsgPack.load<saveData>().money);
        // The free flyer wait began at 600 s, so after 26 s it is near 574, hence 570 to 580.
        Assert.InRange(saveMsgPack.load<systemData>().freeFlayerTime, 570, 580);

        game.run("quit");
        game.start();
        s = dataManager.instance.saveObj;
        Assert.Equal(300, gameManager.instance.money);
        Assert.Equal(itemSituation.SET, s.itemSituation[0]);
        Assert.NotNull(EngineHost.findPath("field/itemManager/position0").GetComponentInChildren<field_item>());
        Assert.True(EngineHost.findPath("field/setFood/table1").activeInHierarchy);
        Assert.True(s.hasStory.ContainsKey(1));
        Assert.Equal(2, s.buyFlyerCount);
        // Lower again after the quit and restart, since the countdown ran on.
        Assert.InRange(dataManager.instance.systemSaveObj.freeFlayerTime, 560, 575);

        // Resetting removes both save files and leaves a new save object with no coins.
        dataManager.instance.resetSaveData();
        Assert.False(saveMsgPack.hasFile<saveData>());
        Assert.False(saveMsgPack.hasFile<systemData>());
        Assert.Equal(0, dataManager.instance.saveObj.money);
    }

    /// <summary>
    /// Boost timers left at 5 and 8 s both reach 0 within 12 s of a restart, and the add-chara
    /// button can be used again.
    /// </summary>
    [Fact]
    public void bothFlyerBoostsLeftAtRestartRunOutTogether()
    {
        var game = new GameRun().start();
        dataManager.instance.systemSaveObj.freeAddCharaTime = 5;
        dataManager.instance.systemSaveObj.buyAddCharaTime = 8;
        game.run("quit");
        game.start(1);
        game.closeStory().run("wait 12");
        Assert.Equal(0, dataManager.instance.systemSaveObj.freeAddCharaTime);
        Assert.Equal(0, dataManager.instance.systemSaveObj.buyAddCharaTime);
        Assert.True(EngineHost.findPath("Canvas/clickAddChara/addCharaBtn").GetComponent<UnityEngine.UI.Button>().interactable);
    }

    /// <summary>
    /// With openCloseApp at 7 before the restart, the bunney comes between 10 and 20 s after the
    /// story closes; tapping it opens a store link and pays 100 coins.
    /// </summary>
    [Fact]
    public void bunneyComesOnTheSeventhOpeningAndPaysWhenTapped()
    {
        var game = new GameRun().start();
        dataManager.instance.saveObj.openCloseApp = 7;
        game.run("quit");
        game.start();
        game.closeStory().run("wait 10");
        Assert.Null(GameObject.FindWithTag("bunney"));
        game.run("wait 10");
        Assert.NotNull(GameObject.FindWithTag("bunney"));

        game.log();
        // The tap goes to its chara child; the look then shows +100 on the money popup and the
        // total.
        game.run("wait 6", "tap bunney(Clone)/chara", "wait 3", "look");
        var log = game.log();
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.osumousan.rhythm", log);
        Assert.Contains("look: Canvas/field_howGetMoney/getMoneyUI: +100", log);
        Assert.Contains("look: money 100", log);
        Assert.Null(GameObject.FindWithTag("bunney"));
    }

    /// <summary>
    /// Collecting the last chara brings the completion object after a short delay and stops time;
    /// button taps and Yes answers walk through its messages, and the last Yes starts time again
    /// and removes it.
    /// </summary>
    [Fact]
    public void collectingTheLastCharaShowsTheCompletionMessages()
    {
        var game = new GameRun().start();
        game.closeStory().run();
        // param holds one entry per chara, so its last index is the last chara.
        int last = dataManager.instance.charaState.param.Count - 1;
        // Index 0 is the first run's own chara, so the loop starts at 1.
        for (int i = 1; i < last; i++) dataManager.instance.addItemData(contentsType.chara, i); // the charas collected so far
        dataManager.instance.addItemData(contentsType.chara, last);
        game.run("wait 4");
        // Not there yet at 4 s; by 6 s time is stopped for it.
        Assert.Equal(0, GameRun.count<comleteOsumousan>());
        game.run("wait 2");
        Assert.True(gameManager.instance.isStopTime);

        const string btn = "tap managers/dataManager/completeObjWrap/completeObj(Clone)/btn";
        game.log();
        // Each button tap and Yes steps one message on; the first look shows the opening message
        // and the last look shows the closing question.
        game.run(btn, "look", "tap Canvas/yesNobox/wrap/Ybtn", btn, "tap Canvas/yesNobox/wrap/Ybtn", btn, "tap Canvas/yesNobox/wrap/Ybtn", btn, "look");
        var log = game.log();
        Assert.Contains(log, l => l.StartsWith("look: Canvas/yesNobox/wrap/mainTxt: コンプリートおめでとうございます。"));
        Assert.Contains("look: Canvas/yesNobox/wrap/mainTxt: 閉じてもいいですか？", log);
        game.run("tap Canvas/yesNobox/wrap/Ybtn");
        Assert.False(gameManager.instance.isStopTime);
        Assert.Equal(0, GameRun.count<comleteOsumousan>());
        Assert.Contains(watch(game, 6), l => l.EndsWith("txtRender: すべてのおすもうさんがあつまったよ！"));
    }

    /// <summary>
    /// Drags move the camera the opposite way to the finger and may overshoot the field's edge only
    /// while held, springing back after; pinch zoom springs back to its limit; a drag on a UI list
    /// leaves the camera still.
    /// </summary>
    [Fact]
    public void cameraDragsAndPinchesWithinTheFieldAndSpringsBack()
    {
        var game = new GameRun().start();
        game.closeStory().run("wait 1");
        Camera cam = Camera.main;
        // drag takes start and end screen points; 200 px to the left puts the camera near 13.7 on
        // x, with y kept at 12.
        game.run("drag 375 667 175 667"); // a finger to the left: the view goes right
        Assert.InRange(cam.transform.position.x, 13.5f, 13.9f);
        Assert.Equal(12f, cam.transform.position.y, 2);

        game.run("drag 375 667 -2000 667"); // pushed past the edge (x 16, +1 while held)...
        Assert.InRange(cam.transform.position.x, 16.5f, 17f);
        game.run("wait 3"); // ...springs back to it
        Assert.Equal(16f, cam.transform.position.x, 1);

        // pinch takes two start points and two end points: the fingers spread from 200 to 600 px
        // apart.
        game.run("pinch 275 667 475 667 75 667 675 667", "wait 3"); // spread: zoom in to the limit, then back to it
        Assert.Equal(4f, cam.orthographicSize, 0);

        game.run("tap Canvas/mainBtns/menuBtn", "wait 1", "tap Canvas/mainBtns/levelPanelBtn", "wait 1");
        Vector3 before = cam.transform.position;
        // An optional last argument names the UI object the drag starts on.
        game.run("drag 375 667 175 667 Canvas/levelPanel/inner/scrollRect"); // scrolling a list leaves the field still
        Assert.Equal(before, cam.transform.position);
    }

    /// <summary>A UI element that follows the finger, as a draggable element's drag handler does.</summary>
    public class followFinger : MonoBehaviour, UnityEngine.EventSystems.IDragHandler
    {
        /// <summary>
        /// Moves by the drag delta in screen pixels on each event, so a 200 px drag to the left
        /// moves it 200 to the left.
        /// </summary>
        public void OnDrag(UnityEngine.EventSystems.PointerEventData data) { transform.position += (Vector3)data.delta; }
    }

    /// <summary>
    /// The level list content gets followFinger, and a drag on it must reach OnDrag and move it
    /// with the finger by 200 px.
    /// </summary>
    [Fact]
    public void aDragOverAUiObjectGivesItsHandlerTheFingersMoves()
    {
        var game = new GameRun().start();
        game.closeStory().run("wait 1", "tap Canvas/mainBtns/menuBtn", "tap Canvas/mainBtns/levelPanelBtn", "wait 1");
        Transform content = EngineHost.findPath("Canvas/levelPanel/inner/scrollRect/content").transform;
        content.gameObject.AddComponent<followFinger>();
        Vector3 before = content.position;
        game.run("drag 375 667 175 667 Canvas/levelPanel/inner/scrollRect/content");
        // Precision 1 allows for rounding in the float sum of the deltas.
        Assert.Equal(before.x - 200, content.position.x, 1);
    }
}
