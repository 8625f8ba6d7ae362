// The field scene (fieldSean), as its Unity scene asset would hold it: the managers, the field (waiting
// line, tables, item positions, coin box, chikuwa, omochi, camera), the UI, the prefabs the scripts
// instantiate, and the inspector values. World positions lie in the field the code assumes (x -5..28, y 3..21).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// Builds the whole scene in a fixed order: array sizes, the managers root, the world under
    /// "field", then the Canvas with its UI, panels and prefabs. After that, wire links the three
    /// roots, and only then are objects switched off and listeners and animation events added. Most
    /// lookups use GetComponentInChildren without includeInactive, so they only find what they need
    /// while it is still active.
    /// </summary>
    static void field()
    {
        // Writes the array-size table before any component of this scene is created.
        sizes();
        // Root with no parent; every manager component below is its own child object under it.
        GameObject managers = make("managers", null);
        add<dataManager>("dataManager", managers.transform);
        add<admobManager>("admobManager", managers.transform);   // before gameManager: a present that its load() shows listens to the ad events
        // The gameManager reference is kept, because the set calls below and later UI steps write
        // its inspector values by field name.
        var game = add<gameManager>("gameManager", managers.transform);
        set(game, "freeFlyerNextWaitTime", 600);
        set(game, "freeFlyerAutoClickTime", 60);
        set(game, "buyFlyerAutoClickTime", 120);
        set(game, "autoClickCharaAddSpeed", 0.5f);
        set(game, "roomAddFlyerTime", 10);
        set(game, "buyFliyerMaxCount", 3);
        set(game, "presentGetMoney", 100);
        set(game, "omochiGetMoney", 30);
        set(game, "omochiNextShowTime", 600);
        set(game, "buyItemsIAP", new[] { "osumousan_flyer", "osumousan_coin1", "osumousan_coin2", "osumousan_coin3" });
        set(game, "charaSharePrice", 50);
        set(game, "secondStoryOpenCharaCount", 8);
        set(game, "appStoreUrl", "https://apps.example.com/osumousan");
        set(game, "androidStoreUrl", "https://play.example.com/osumousan");
        set(game, "presentPrefabName", "present");
        set(game, "presentPos", new[] { new Vector3(3, 8, 0), new Vector3(20, 8, 0) });
        set(game, "socialShareImgName", "share");
        set(game, "bunneyPrefabName", "bunney");
        add<timeManager>("timeManager", managers.transform);
        // Kept so the icon-ad prefab can be stored on it further down.
        var ads = add<adsManager>("adsManager", managers.transform);
        add<IAPManager>("IAPManager", managers.transform);
        // Kept because its audio sources are created as its own children.
        var sound = add<soundManager>("soundManager", managers.transform);
        set(sound, "bgmEffectSouceName", new[] { "kotori" });
        // Each name is used twice: as the child object's name and as the soundManager field that
        // receives that AudioSource.
        foreach (string n in new[] { "bgmSource", "bgmEffect", "bgmSource2" }) set(sound, n, add<AudioSource>(n, sound.transform));
        set(sound, "seSources", new[] { add<AudioSource>("se0", sound.transform), add<AudioSource>("se1", sound.transform), add<AudioSource>("se2", sound.transform) });
        add<shareManager>("shareManager", managers.transform);
        add<hyoukaApp>("hyoukaApp", managers.transform);

        // The world is built before the Canvas and gets gameManager so it can hand over the bunny
        // roots and the money wrap.
        fieldObjects(game);

        // Every UI object hangs below this Canvas, and Game.isUi relies on that: it treats an
        // object as UI when a Canvas is among its parents.
        GameObject canvas = make("Canvas", null, typeof(Canvas));
        var comments = add<commentManager>("commentManager", canvas.transform);
        set(comments, "txtColor", new[] { Color.white, Color.black });
        var niko = add<nikonikoText>("nikonikoText", canvas.transform);
        set(comments, "nikonikoText", niko);
        set(niko, "canvas", canvas.GetComponent<Canvas>());
        set(niko, "myTransForm", niko.transform);
        // Made without a parent and given its own transform as "rect" before prefab() wires and
        // registers it.
        GameObject nikoLine = make("nikonikoTextPrefab", null, typeof(Outline), typeof(nikonikoTextPrefab));
        set(nikoLine.GetComponent<nikonikoTextPrefab>(), "rect", nikoLine.transform);
        set(niko, "prefab", prefab(nikoLine));
        add<yesNobox>("yesNobox", canvas.transform);
        // Each script gets an object named after its type. The paths read later, such as
        // "clickAddChara/timeTxt", depend on these names.
        foreach (Type t in new[] { typeof(hasMoney), typeof(field_howGetMoney), typeof(animateMenuPanels), typeof(mainBtns), typeof(clickAddChara),
            typeof(levelUpPopUp), typeof(sherePopUp), typeof(storyBord) })
            make(t.Name, canvas.transform, t);
        // one flyer button: shown after the first goal (gameManager), off while a flyer runs (clickAddChara), opens the flyer panel (mainBtns)
        Button flyerBtn = add<Button>("flyerPanelBtn", canvas.GetComponentInChildren<mainBtns>().transform);
        set(game, "flyerBtn", flyerBtn.gameObject);
        set(canvas.GetComponentInChildren<clickAddChara>(), "flyerBtn", flyerBtn);
        // animateMenuPanels receives each panel under the field named like the panel object.
        var menu = canvas.GetComponentInChildren<animateMenuPanels>();
        // The order of this list matters: storeIcons is passed panels[0] as the store and
        // panels[1] as the set-goods panel.
        var panels = new List<GameObject>();
        // Each tuple holds the object name, the script type and the panelName written to
        // menuPanel.type. setGoodsPanel shares panelName.store with the store.
        foreach (var (n, t, type) in new[] { ("store", typeof(storePanel), panelName.store), ("setGoodsPanel", typeof(setGoodsPanel), panelName.store),
            ("charaPanel", typeof(charaPanel), panelName.chara), ("storyPanel", typeof(storyPanel), panelName.story), ("flyerPanel", typeof(flyerPanel), panelName.flyer),
            ("levelPanel", typeof(levelUpPanel), panelName.level), ("infoPanel", typeof(infoPanel), panelName.info), ("buyCoinPanel", typeof(buyCoinPanel), panelName.buyCoin) })
        {
            GameObject panel = make(n, canvas.transform, t);
            ((menuPanel)panel.GetComponent(t)).type = type;
            // setGoodsPanel is not handed to animateMenuPanels; storeIcons later moves it inside
            // the store.
            if (n != "setGoodsPanel") set(menu, n, panel);
            panels.Add(panel);
        }
        // The panel is found by its object name, and its three buyCoinContent children become its
        // array in that order.
        Transform coinShop = panels.Find(p => p.name == "buyCoinPanel").transform;
        set(coinShop.GetComponent<buyCoinPanel>(), "buyCoinContents", new[] { add<buyCoinContent>("buyCoinContents0", coinShop), add<buyCoinContent>("buyCoinContents1", coinShop), add<buyCoinContent>("buyCoinContents2", coinShop) });
        // the flyer animation plays over the field after the flyer panel has closed
        var flyerAnim = add<flyerAnime>("flyerAnime", canvas.transform);
        set(flyerAnim, "freeSprites", new[] { "flyer_free_01", "flyer_free_02" });
        set(flyerAnim, "buySprites", new[] { "flyer_buy_01", "flyer_buy_02" });
        set(flyerAnim, "animeSpeed", 0.2f);
        set(flyerAnim, "loopCount", 10);
        add<recommendAd>("recommendAd", canvas.transform);
        // Needs the panel order above: store first, setGoodsPanel second.
        storeIcons(canvas, panels[0], panels[1]);
        set(game, "moneyUI", canvas.GetComponentInChildren<hasMoney>());
        set(game, "shereEventBtn", add<Button>("shereEventBtn", canvas.transform));
        set(game, "shereEventTxt", add<Text>("shereEventTxt", ((Component)get(game, "shereEventBtn")).transform));
        set(game, "shareWrap", make("shareWrap", canvas.transform));
        set(game, "howGetMoney", canvas.GetComponentInChildren<field_howGetMoney>());
        set(game, "fieldGetMoney", canvas.GetComponentInChildren<field_howGetMoney>());
        set(game, "loaderPrefab", prefab(make("loader", null, typeof(assetLoader))));
        // The tag is set before the object goes through prefab(), so the stored prefab carries it.
        GameObject nendIcon = make("nendIcon", null, typeof(NendUnityPlugin.AD.NendAdIcon));
        nendIcon.tag = "nendIcon";
        set(ads, "nendPrefab", prefab(nendIcon));
        // Registers the prefabs that are loaded by path. The gameManager names "present" and
        // "bunney" set above match two of these paths.
        prefabs();
        panelParts(canvas);

        // GameObject.Find("field") reaches the root made by fieldObjects. The steps below read
        // references such as box.mainTxt and flyer's timeTxt, so they come after this.
        wire(canvas, managers, GameObject.Find("field"));
        var box = canvas.GetComponentInChildren<yesNobox>();
        // worldPositionStays is false, so each text and button keeps its local layout inside wrap.
        foreach (Component c in new Component[] { box.mainTxt, box.YbtnTxt, box.NbtnTxt, box.Ybtn, box.NBtn }) c.transform.SetParent(box.wrap.transform, false);
        // The flyer's timeTxt is moved under countDownGameObj.
        var flyer = canvas.GetComponentInChildren<flyerPanel>(true);
        ((Text)get(flyer, "timeTxt")).transform.SetParent(((GameObject)get(flyer, "countDownGameObj")).transform, false);
        // the store's button cancels a setting in progress (field_itemManager.clickStoreBtnEvent), as set in the inspector
        ((Button)get(canvas.GetComponentInChildren<mainBtns>(), "storeBtn")).onClick.AddListener(GameObject.Find("field").GetComponentInChildren<field_itemManager>().clickStoreBtnEvent);
        // Passing true also reaches scroll lists under objects that are inactive.
        foreach (ScrollRect list in canvas.GetComponentsInChildren<ScrollRect>(true)) list.gameObject.AddComponent<scrollRectCheckDrug>();
        // The UI starts with no panel open. This runs after every lookup that needed the panels
        // active.
        foreach (GameObject panel in panels) panel.SetActive(false);
        // These paths rely on the names given earlier: the type name for clickAddChara, and the
        // add name for flyerAnime.
        foreach (string n in new[] { "clickAddChara/timeTxt", "flyerAnime/freeRender", "flyerAnime/buyRender", "flyerAnime/blackBg" }) child(canvas.transform, n).SetActive(false);
        canvas.GetComponentInChildren<sherePopUp>().gameObject.SetActive(false);
        canvas.GetComponentInChildren<storyBord>().gameObject.SetActive(false);
        panelIcons(canvas);
        // clickAddChara is still active at this point, so the plain lookup finds it.
        var addChara = canvas.GetComponentInChildren<clickAddChara>();
        ((Button)get(addChara, "addCharaBtn")).onClick.AddListener(addChara.add);
        ((miniObj_clickAddChara)get(addChara, "miniObj")).gameObject.SetActive(false);
        // Runs last. Its lookups pass true because miniObj and the panels are already switched off
        // by then.
        animationEvents(canvas);
    }

    /// <summary>How many of each array the scene holds: sized to the data.</summary>
    static void sizes()
    {
        // Each key is a script type and one of its array fields joined by a dot, for example 21
        // entries for storyPanel.storyPrefab. The value is that array's length.
        arraySizes["fieldSean.defaultCharaWalk"] = 2;
        arraySizes["fieldSean.defaultCharaEat"] = 2;
        arraySizes["fieldSean.levelPanelSprite"] = 8;
        arraySizes["fieldSean.numSprite"] = 10;
        arraySizes["commentManager.sprites"] = 4;
        arraySizes["levelUpMenuContents.completeTxt"] = 3;
        arraySizes["levelUpMenuContents.numSprite"] = 2;
        arraySizes["levelUpMenuPanelIcon.clearTxt"] = 1;
        arraySizes["storyPanel.storyPrefab"] = 21;
        arraySizes["storePanel.adPrefab"] = 1;
        arraySizes["charaPanel.charaPrefab"] = 10;
        arraySizes["infoPanel.controlBtnRender"] = 3;
        arraySizes["infoPanel.controlBtn"] = 3;
        arraySizes["infoPanel.controlBtnSprite"] = 6;
        arraySizes["createItemPopUp.mySituationSprite"] = 4;
        arraySizes["createItemPopUp.chara"] = 4;
        arraySizes["createFoodPopUp.mySituationSprite"] = 4;
        arraySizes["createItemPopUpFor2.mySituationSprite"] = 4;
        arraySizes["clickAddChara.freeAutoClcikSprite"] = 2;
        arraySizes["clickAddChara.buyAutoClcikSprite"] = 2;
        arraySizes["field_coinBox.coinSprite"] = 4;
        arraySizes["field_eat.finishTransitPos"] = 1;
        arraySizes["soundManager.snapShot"] = 4;
    }

    /// <summary>
    /// Builds every world object under one "field" root: the camera, the waiting line, the coin
    /// box, the item positions, the pets, the tables, fieldSean and the bunny roots.
    /// </summary>
    static void fieldObjects(gameManager game)
    {
        GameObject field = make("field", null);
        // x 11, y 12 sits near the middle of the field's x -5..28, y 3..21.
        var cameraObj = make("Main Camera", field.transform, new Vector3(11, 12, -10), typeof(Camera), typeof(field_cameraDandP));
        cameraObj.tag = "MainCamera";
        var cam = cameraObj.GetComponent<Camera>();
        // A half-height of 9 around y 12 shows y 3..21 at the start. This equals the single
        // maxZoomLimit value set below.
        cam.orthographicSize = 9f;
        // Zoom runs from 4 to 11. moveArea and the one moveList entry each hold four values.
        var camMove = cameraObj.GetComponent<field_cameraDandP>();
        set(camMove, "cam", cam);
        set(camMove, "maxZoom", 11f);
        set(camMove, "minZoom", 4f);
        set(camMove, "zoomBoundsRange", 1f);
        set(camMove, "moveBoundsRange", 1f);
        set(camMove, "defaultZ", -10f);
        set(camMove, "moveArea", new[] { 18f, 22f, 6f, 0f });
        set(camMove, "maxZoomLimit", new List<float> { 9f });
        set(camMove, "moveAreaLimit", new List<field_cameraDandP.moveList> { new field_cameraDandP.moveList(new[] { 16f, 16f, 8f, 6f }) });

        // 待ち行列: 入口 (x -2) から列の先頭 (x 6) へ
        GameObject line = make("waitingPos", field.transform);
        // waitingPos.finalPos is set by hand only on the first slot below, and fieldPos.chara is
        // not set anywhere in this file; both are added to skip.
        skip.Add("waitingPos.finalPos");
        skip.Add("fieldPos.chara");
        // Links each slot to the one made before it. After the loop it holds waiting4, which the
        // eat slots then take as their beforeObj.
        waitingPos before = null;
        // Five slots at x -2, 0, 2, 4, 6 (i = 4 gives -2 + 8 = 6), all at y 5.
        for (int i = 0; i < 5; i++)
        {
            var wp = make("waiting" + i, line.transform, new Vector3(-2 + i * 2, 5, 0), typeof(BoxCollider2D), typeof(waitingPos)).GetComponent<waitingPos>();
            // Each slot is a 0.5 by 0.5 trigger, so it detects overlap without blocking movement.
            wp.GetComponent<BoxCollider2D>().isTrigger = true;
            wp.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            // Only waiting0 gets a finalPos, at x -4, two units beyond the first slot.
            if (before == null) set(wp, "finalPos", make("finalPos", field.transform, new Vector3(-4, 5, 0)));
            wp.beforeObj = before;
            before = wp;
        }

        // コイン箱: field_coinBox.randomPos がコインを落とす所 (x 5.74..8.6, y -4.6) を受ける
        var coinBox = make("coinBox", field.transform, new Vector3(7.2f, -4.6f, 0), typeof(BoxCollider2D), typeof(field_coinBox)).GetComponent<field_coinBox>();
        coinBox.tag = "coin_box";
        // A width of 4 centred on x 7.2 spans x 5.2..9.2, which covers the drop range 5.74..8.6.
        coinBox.GetComponent<BoxCollider2D>().size = new Vector2(4, 1);
        coinBox.scorePos = new Vector2(0.1f, 0.95f);
        // Shared by every balloon's pool below, tagged "coin" like the falling coin.
        GameObject itemPosCoin = prefab(make("itemPosCoin", null, typeof(SpriteRenderer), typeof(field_itemPosCoin)));
        itemPosCoin.tag = "coin";
        GameObject coin = prefab(make("coin", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(field_coin)));
        coin.tag = "coin";
        set(coinBox, "coin", coin);
        set(coinBox, "coinPool", add<Pool>("coinPool", coinBox.transform));

        // Owns all ten positions and the off-screen exit point.
        var items = make("itemManager", field.transform, typeof(field_itemManager)).GetComponent<field_itemManager>();
        set(items, "item", prefab(make("item", null, typeof(SpriteRenderer), typeof(field_item))));
        var positions = new List<field_itemPosition>();
        for (int i = 0; i < 10; i++)
        {
            // 室内 3 つ、室外 7 つ (field_itemManager.itemCountForPosition: 3, 敷地拡張後 10)
            Vector3 p = i < 3 ? new Vector3(4 + i * 6, 18, 0) : new Vector3(22 + (i - 3) % 2 * 4, 4 + (i - 3) / 2 * 4, 0);
            var pos = make("position" + i, items.transform, p, typeof(BoxCollider2D), typeof(field_itemPosition)).GetComponent<field_itemPosition>();
            pos.GetComponent<BoxCollider2D>().isTrigger = true;
            pos.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            // Each position's waiting spot lies 1.5 to the left of it, at the same y.
            var wait = make("waiting", pos.transform, new Vector3(p.x - 1.5f, p.y, 0), typeof(BoxCollider2D), typeof(fieldPos));
            wait.GetComponent<BoxCollider2D>().isTrigger = true;
            wait.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            set(pos, "coinBoxBalloon", make("balloon", pos.transform, new Vector3(p.x, p.y + 2, 0), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(field_itemPosCoinBox)).GetComponent<field_itemPosCoinBox>());
            // The balloon is found back by its child name "balloon", so that name must match the
            // make call above.
            var balloon = pos.transform.Find("balloon").GetComponent<field_itemPosCoinBox>();
            set(balloon, "coinBox", coinBox);
            set(balloon, "pool", balloon.gameObject.AddComponent<Pool>());
            set(balloon, "prefab", itemPosCoin);
            positions.Add(pos);
        }
        set(items, "positions", positions.ToArray());
        // x -6 lies outside the field's x range, which starts at -5.
        GameObject noPosition = make("noPosition", items.transform, new Vector3(-6, 4, 0));
        set(items, "noPosition", new[] { noPosition });
        foreach (field_itemPosition pos in positions) pos.finishTransitPos = new[] { noPosition };   // 遊び終わったら画面の外へ

        GameObject chikuwa = make("chikuwa", field.transform, new Vector3(24, 17, 0), typeof(SpriteRenderer), typeof(Animator), typeof(field_chikuwa));
        GameObject omochi = make("omochi", field.transform, new Vector3(26, 17, 0), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(field_omochi));
        set(chikuwa.GetComponent<field_chikuwa>(), "omochi", omochi.GetComponent<field_omochi>());
        // The settings types are private nested types, so NonPublic is required. value() then
        // fills their fields by name.
        Type chikuwaAnime = typeof(field_chikuwa).GetNestedType("chikuwaAnimeSetting", System.Reflection.BindingFlags.NonPublic);
        set(chikuwa.GetComponent<field_chikuwa>(), "slow", new[] { value(chikuwaAnime, "name", "chikuwa_sleep"), value(chikuwaAnime, "name", "chikuwa_yawn") });
        set(chikuwa.GetComponent<field_chikuwa>(), "other", new[] { value(chikuwaAnime, "name", "chikuwa_jump", "endTime", 3f), value(chikuwaAnime, "name", "chikuwa_walk", "endTime", 3f) });
        // The sleep pose stands at x 24.5, between chikuwa (24) and omochi's usual spot (26).
        Type omochiAnime = typeof(field_omochi).GetNestedType("omochiAnimeSetting", System.Reflection.BindingFlags.NonPublic);
        set(omochi.GetComponent<field_omochi>(), "animSetting", new[] { value(omochiAnime, "name", "omochi_room1", "pos", new Vector3(26, 17, 0)), value(omochiAnime, "name", "omochi_room", "pos", new Vector3(26, 17, 0)) });
        set(omochi.GetComponent<field_omochi>(), "sleepSetting", value(omochiAnime, "name", "omochi_sleep", "pos", new Vector3(24.5f, 17, 0)));
        set(omochi.GetComponent<field_omochi>(), "isShowChikuwaAfterSetting", value(omochiAnime, "name", "omochi_sit", "pos", new Vector3(26, 17, 0)));

        GameObject food = prefab(make("food", null, typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(field_food)));
        var setFood = make("setFood", field.transform, typeof(field_setFood)).GetComponent<field_setFood>();
        var tables = new List<field_table>();
        // Three tables at x 6, 12, 18, y 11, each with a food plate 0.5 above it.
        for (int i = 0; i < 3; i++)
        {
            GameObject t = make("table" + i, setFood.transform, new Vector3(6 + i * 6, 11, 0), typeof(SpriteRenderer));
            var plate = make("food", t.transform, new Vector3(6 + i * 6, 11.5f, 0), typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(field_food)).GetComponent<field_food>();
            var eats = new List<field_eat>();
            for (int j = 0; j < 2; j++)
            {
                // Two eat spots per table at y 10, at x 5 and 7, 11 and 13, 17 and 19.
                var eat = make("eat" + j, t.transform, new Vector3(5 + i * 6 + j * 2, 10, 0), typeof(BoxCollider2D), typeof(field_eat)).GetComponent<field_eat>();
                eat.GetComponent<BoxCollider2D>().isTrigger = true;
                eat.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                // Every eat spot points to waiting4, the end of the waiting line at x 6.
                eat.beforeObj = before;
                set(eat, "coinBox", coinBox);
                set(eat, "nextPos", items);
                eats.Add(eat);
            }
            // field_table is added after its plate and eat spots exist, so all three references
            // can be given at once.
            var table = t.AddComponent<field_table>();
            set(table, "eatPos", eats.ToArray());
            set(table, "setFoodManager", setFood);
            set(table, "foodscript", plate);
            tables.Add(table);
        }
        set(setFood, "table", tables.ToArray());
        set(setFood, "food", food);
        set(setFood, "chikuwa", chikuwa.GetComponent<field_chikuwa>());
        // Together with fieldSean's SetAsFirstSibling below, this leaves fieldSean first and
        // setFood second under "field".
        setFood.transform.SetAsFirstSibling();

        // Linked to the food manager and the camera controller. Its room sprite is centred where
        // the camera starts.
        var item2 = make("itemManager2", field.transform, typeof(field_itemManagerFor2)).GetComponent<field_itemManagerFor2>();
        set(item2, "foodManager", setFood);
        set(item2, "zoomAndMoveManager", camMove);
        set(item2, "room", make("room", field.transform, new Vector3(11, 12, 1), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());

        // Gets timings, character limits and spawn timings, and is linked to most field objects
        // made above.
        var sean = make("fieldSean", field.transform, typeof(fieldSean)).GetComponent<fieldSean>();
        sean.transform.SetAsFirstSibling();
        set(sean, "eatTime", 5f);
        set(sean, "playTime", 8f);
        set(sean, "maxCharaCount", 30);
        set(sean, "maxAutoCharaCount_field", 5);
        set(sean, "autoCharaStartSpownTime", 10);
        set(sean, "autoCharaSpownTime", 20);
        set(sean, "maxAutoCharaCount_default", 5);
        set(sean, "loadAutoCharaStartSpownTime", 60);
        set(sean, "loadAutoCharaSpownTime", 120);
        set(sean, "charaSpownMaxClickCount", 5);
        set(sean, "waitingPosPerent", line);
        set(sean, "charaPool", sean.gameObject.AddComponent<Pool>());
        set(sean, "mainCamera", cam);
        set(sean, "setFoodManager", setFood);
        set(sean, "fieldItemPosManager", items);
        set(sean, "edgeCol", make("edge", field.transform, typeof(EdgeCollider2D)).GetComponent<EdgeCollider2D>());
        // The character prefab, tagged "chara", from which fieldSean's pool spawns copies.
        GameObject chara = prefab(make("chara", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(chara)));
        chara.tag = "chara";
        set(sean, "chara", chara);
        GameObject newIcon = prefab(make("newCharaIcon", null, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(field_NewCharaIcon)));
        newIcon.tag = "new";
        newIcon.GetComponent<BoxCollider2D>().isTrigger = true;
        set(sean, "newCharaIcon", newIcon);
        // A UI Image prefab sharing the tag "new" with the field icon.
        GameObject newPanelIcon = prefab(make("newIconPanel", null, typeof(Image)));
        newPanelIcon.tag = "new";
        sean.newIconPanel = newPanelIcon;

        // Four roots at x 14, 8, 2, -4, all at y 17.
        var roots = new List<GameObject>();
        // バニー: 画面の右から入って上の方を通り、左へ出ていく
        for (int i = 0; i < 4; i++) roots.Add(make("bunneyRoot" + i, field.transform, new Vector3(14 - i * 6, 17, 0)));
        set(game, "bunneyMoveRoot", roots.ToArray());
        set(game, "fieldGetMoneyWrap", make("fieldGetMoneyWrap", field.transform));
    }

    /// <summary>The store's goods icons (one per item, food, item2; locked until unlocked), the set-goods
    /// panel's icons, and the pop-up window that the pop-ups' contents move into when shown.</summary>
    static void storeIcons(GameObject canvas, GameObject store, GameObject setGoods)
    {
        // The window starts inactive. Its "pool" child holds the three pop-up contents.
        GameObject window = make("popUpWindow", canvas.transform, typeof(Animator), typeof(popUp));
        set(window.GetComponent<popUp>(), "inner", make("inner", window.transform));
        // The pool is inactive, so everything under it is too, and the lookup below must pass
        // true.
        GameObject pool = make("pool", window.transform);
        pool.SetActive(false);
        set(window.GetComponent<popUp>(), "pool", pool);
        window.SetActive(false);
        var panel = store.GetComponent<storePanel>();
        set(panel, "popUp", add<createItemPopUp>("popUp", pool.transform));
        set(panel, "popUpFood", add<createFoodPopUp>("popUpFood", pool.transform));
        set(panel, "popUp2", add<createItemPopUpFor2>("popUp2", pool.transform));
        // Each popUpContents gets the same window, whichever of the three it is.
        foreach (popUpContents contents in pool.GetComponentsInChildren<popUpContents>(true)) set(contents, "popUp", window.GetComponent<popUp>());
        // Counts per list: 4 items, 3 foods, 6 second items, and 4 set-goods icons.
        panel.itemPrefab = icons<menuPanelIcons>(store, "itemPrefab", 4);
        panel.foodPrefab = icons<menuPanelIcons>(store, "foodPrefab", 3);
        panel.itemPrefab2 = icons<menuPanelIcons>(store, "itemPrefab2_", 6);
        setGoods.GetComponent<setGoodsPanel>().itemPrefab = icons<menuPanelIconsSetItem>(setGoods, "itemPrefab", 4);
        // the set-goods page lies in the store (its close closes the store), opened by the store's button
        setGoods.transform.SetParent(store.transform, false);
        // The button only opens the page; closing goes through the store it now lies in.
        add<Button>("setGoodsBtn", store.transform).onClick.AddListener(() => setGoods.SetActive(true));
    }

    /// <summary>
    /// Makes count children named name plus index, for example itemPrefab0..3. Each has an "item"
    /// child with an Image, and they are returned in creation order.
    /// </summary>
    static T[] icons<T>(GameObject panel, string name, int count) where T : MonoBehaviour
    {
        var list = new List<T>();
        for (int i = 0; i < count; i++)
        {
            GameObject go = make(name + i, panel.transform, typeof(T));
            GameObject item = make("item", go.transform);
            set(go.GetComponent<T>(), "item", item);
            set(go.GetComponent<T>(), "ItemSprite", add<Image>("ItemSprite", item.transform));
            // Store icons start locked: content hidden, complete mark off, button not
            // interactable.
            if (go.GetComponent<T>() is menuPanelIcons icon)
            {
                icon.price = add<Text>("price", item.transform);
                icon.completeObj = make("completeObj", item.transform);
                icon.completeObj.SetActive(false);
                item.SetActive(false);
                icon.btn = add<Button>("btn", go.transform);
                icon.btn.interactable = false;
                // The lambda reads icon.myID when clicked, so an ID set after this runs is the one
                // used.
                icon.btn.onClick.AddListener(() => icon.clickIcon(icon.myID));
            }
            else if (go.GetComponent<T>() is menuPanelIconsSetItem setIcon)
            {
                setIcon.btn = add<Button>("btn", go.transform);
                setIcon.btn.onClick.AddListener(() => setIcon.clickIcon(setIcon.myID));
                // Set-goods icons start with their whole object inactive.
                go.SetActive(false);
            }
            list.Add(go.GetComponent<T>());
        }
        return list.ToArray();
    }

    /// <summary>The prefabs that Resources.Load reaches.</summary>
    static void prefabs()
    {
        // The tutorial object carries its own Canvas, and its background holds the image, both
        // texts and the next button.
        GameObject tutorialObj = make("tutorialManager", null, typeof(Canvas), typeof(tutorialManager), typeof(tutorialControler));
        var tutorialCtrl = tutorialObj.GetComponent<tutorialControler>();
        GameObject tutorialBg = make("bgObj", tutorialObj.transform);
        set(tutorialCtrl, "bgObj", tutorialBg);
        set(tutorialCtrl, "imgRdr", add<Image>("imgRdr", tutorialBg.transform));
        set(tutorialCtrl, "txtRdr", add<Text>("txtRdr", tutorialBg.transform));
        set(tutorialCtrl, "txtRdr_big", add<Text>("txtRdr_big", tutorialBg.transform));
        set(tutorialCtrl, "nextBtn", make("nextBtn", tutorialBg.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        // The registered path, with its folder, is the path used to load the tutorial.
        GameObject tutorial = prefab(tutorialObj);
        tutorial.tag = "tutorial";
        registerResource("tutorial/tutorialManager", tutorial);
        GameObject present = prefab(make("present", null, typeof(BoxCollider2D), typeof(field_present)));
        present.tag = "present";
        registerResource("present", present);
        // The bunny's references are set on the object before prefab() runs, and the same object
        // is registered under "bunney".
        GameObject bunney = make("bunney", null, typeof(cm_charaController));
        bunney.tag = "bunney";
        var bunneyChara = make("chara", bunney.transform, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(cm_chara)).GetComponent<cm_chara>();
        set(bunneyChara, "render", bunneyChara.GetComponent<SpriteRenderer>());
        set(bunneyChara, "iconRender", add<SpriteRenderer>("icon", bunneyChara.transform));
        set(bunney.GetComponent<cm_charaController>(), "chara", bunneyChara);
        // Added to skip like the other fields the scene leaves unset.
        skip.Add("cm_charaController.fieldGetMoneyWrap"); // given by gameManager (init)
        skip.Add("cm_charaController.fieldGetMoney");
        prefab(bunney);
        registerResource("bunney", bunney);
        registerResource("chooseShareBtn", prefab(make("chooseShareBtn", null, typeof(Canvas), typeof(shareChooseBox))));
        registerResource("other/completeObj", prefab(make("completeObj", null, typeof(Canvas), typeof(comleteOsumousan))));
    }

    /// <summary>An inspector value of a [Serializable] struct: its fields by name.</summary>
    static object value(Type t, params object[] fieldsAndValues)
    {
        // Activator returns the struct boxed. Each SetValue writes into that same box, which is
        // what gets returned. Example: ("name", "omochi_sleep", "pos", v) makes two SetValue
        // calls.
        object o = Activator.CreateInstance(t);
        // Arguments come in name/value pairs. Each name must be a public field of t, because
        // GetField without binding flags finds no other.
        for (int i = 0; i < fieldsAndValues.Length; i += 2) t.GetField((string)fieldsAndValues[i]).SetValue(o, fieldsAndValues[i + 1]);
        return o;
    }

    static void registerResource(string path, GameObject go) { EngineHost.registerResource(path, go); }

    /// <summary>
    /// Wires the object first, then returns what EngineHost.prefab gives. Callers use that returned
    /// object.
    /// </summary>
    static GameObject prefab(GameObject go)
    {
        wire(go);
        return EngineHost.prefab(go);
    }

    /// <summary>The animation events that the clips would fire.</summary>
    static void animationEvents(GameObject canvas)
    {
        // The popup's Animator is optional here (?.), while every levelUpMenuPanelIcon's Animator
        // is used directly.
        canvas.GetComponentInChildren<levelUpPopUp>(true).GetComponent<Animator>()?.addEvent("showPopUp", "endStartAnime", 1f);
        foreach (levelUpMenuPanelIcon icon in canvas.GetComponentsInChildren<levelUpMenuPanelIcon>(true)) icon.GetComponent<Animator>().addEvent("showSmallClear", "finishAnime", 1f);
        // The object was switched off earlier, so true is needed to find it. It gets a new
        // Animator here.
        canvas.GetComponentInChildren<miniObj_clickAddChara>(true).gameObject.AddComponent<Animator>().addEvent("enable", "finishAnime", 2f);
    }
}
