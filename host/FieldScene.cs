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
    static void field()
    {
        sizes();
        GameObject managers = make("managers", null);
        var data = add<dataManager>("dataManager", managers.transform);
        data.itemState = (status_item)asset(typeof(status_item));
        data.itemStateFor2 = (status_itemFor2)asset(typeof(status_itemFor2));
        data.charaState = (status_chara)asset(typeof(status_chara));
        data.charaSprite = (chara_spriteData)asset(typeof(chara_spriteData));
        data.defaultCharaPlaySprite = (defaultCharaPlaySprite)asset(typeof(defaultCharaPlaySprite));
        data.foodState = (status_food)asset(typeof(status_food));
        data.mainStory = (osumousan_main)asset(typeof(osumousan_main));
        data.levelState = (status_level)asset(typeof(status_level));
        var game = add<gameManager>("gameManager", managers.transform);
        set(game, "freeFlyerNextWaitTime", 600);
        set(game, "freeFlyerAutoClickTime", 60);
        set(game, "buyFlyerAutoClickTime", 120);
        set(game, "autoClickCharaAddSpeed", 2f);
        set(game, "roomAddFlyerTime", 10);
        set(game, "buyFliyerMaxCount", 3);
        set(game, "presentGetMoney", 100);
        set(game, "omochiGetMoney", 30);
        set(game, "omochiNextShowTime", 600);
        set(game, "buyItemsIAP", new[] { "osumousan_flyer", "osumousan_coin1", "osumousan_coin2", "osumousan_coin3" });
        set(game, "charaSharePrice", 50);
        set(game, "secondStoryOpenCharaCount", 5);
        set(game, "appStoreUrl", "https://apps.example.com/osumousan");
        set(game, "androidStoreUrl", "https://play.example.com/osumousan");
        set(game, "presentPrefabName", "present");
        set(game, "presentPos", new[] { new Vector3(3, 8, 0), new Vector3(20, 8, 0) });
        set(game, "socialShareImgName", "share");
        set(game, "bunneyPrefabName", "bunney");
        add<timeManager>("timeManager", managers.transform);
        add<admobManager>("admobManager", managers.transform);
        var ads = add<adsManager>("adsManager", managers.transform);
        add<IAPManager>("IAPManager", managers.transform);
        var sound = add<soundManager>("soundManager", managers.transform);
        set(sound, "bgmEffectSouceName", new[] { "kotori" });
        foreach (string n in new[] { "bgmSource", "bgmEffect", "bgmSource2" }) set(sound, n, add<AudioSource>(n, sound.transform));
        set(sound, "seSources", new[] { add<AudioSource>("se0", sound.transform), add<AudioSource>("se1", sound.transform), add<AudioSource>("se2", sound.transform) });
        add<shareManager>("shareManager", managers.transform);
        add<hyoukaApp>("hyoukaApp", managers.transform);

        fieldObjects(game);

        GameObject canvas = make("Canvas", null, typeof(Canvas));
        var comments = add<commentManager>("commentManager", canvas.transform);
        set(comments, "comment", asset(typeof(comment)));
        set(comments, "comment_maltiple", asset(typeof(comment_maltiple)));
        set(comments, "txtColor", new[] { Color.white, Color.black });
        var niko = add<nikonikoText>("nikonikoText", canvas.transform);
        set(comments, "nikonikoText", niko);
        set(niko, "canvas", canvas.GetComponent<Canvas>());
        set(niko, "myTransForm", niko.transform);
        GameObject nikoLine = make("nikonikoTextPrefab", null, typeof(nikonikoTextPrefab));
        set(nikoLine.GetComponent<nikonikoTextPrefab>(), "rect", nikoLine.transform);
        set(niko, "prefab", prefab(nikoLine));
        add<yesNobox>("yesNobox", canvas.transform);
        foreach (Type t in new[] { typeof(hasMoney), typeof(field_howGetMoney), typeof(animateMenuPanels), typeof(mainBtns), typeof(clickAddChara),
            typeof(levelUpPopUp), typeof(sherePopUp), typeof(storyBord) })
            make(t.Name, canvas.transform, t);
        var menu = canvas.GetComponentInChildren<animateMenuPanels>();
        var panels = new List<GameObject>();
        foreach (var (n, t, type) in new[] { ("store", typeof(storePanel), panelName.store), ("setGoodsPanel", typeof(setGoodsPanel), panelName.store),
            ("charaPanel", typeof(charaPanel), panelName.chara), ("storyPanel", typeof(storyPanel), panelName.story), ("flyerPanel", typeof(flyerPanel), panelName.flyer),
            ("levelPanel", typeof(levelUpPanel), panelName.level), ("infoPanel", typeof(infoPanel), panelName.info), ("buyCoinPanel", typeof(buyCoinPanel), panelName.buyCoin) })
        {
            GameObject panel = make(n, canvas.transform, t);
            ((menuPanel)panel.GetComponent(t)).type = type;
            if (n != "setGoodsPanel") set(menu, n, panel);
            panels.Add(panel);
        }
        set(game, "moneyUI", canvas.GetComponentInChildren<hasMoney>());
        set(game, "howGetMoney", canvas.GetComponentInChildren<field_howGetMoney>());
        set(game, "fieldGetMoney", canvas.GetComponentInChildren<field_howGetMoney>());
        set(game, "loaderPrefab", prefab(make("loader", null, typeof(assetLoader))));
        set(ads, "nendPrefab", prefab(make("nendIcon", null)));
        prefabs();

        wire(canvas, managers, GameObject.Find("field"));
        foreach (ScrollRect list in canvas.GetComponentsInChildren<ScrollRect>(true)) list.gameObject.AddComponent<scrollRectCheckDrug>();
        foreach (GameObject panel in panels) panel.SetActive(false);
        canvas.GetComponentInChildren<sherePopUp>().gameObject.SetActive(false);
        var view = canvas.GetComponentInChildren<storyBord_view>(true);
        ((GameObject)get(view, "pool")).transform.SetParent(view.transform.parent, false);
        animationEvents(canvas);
    }

    /// <summary>How many of each array the scene holds: sized to the data.</summary>
    static void sizes()
    {
        arraySizes["loadingFirstSean.proglessSprite"] = 4;
        arraySizes["fieldSean.defaultCharaWalk"] = 2;
        arraySizes["fieldSean.defaultCharaEat"] = 2;
        arraySizes["fieldSean.levelPanelSprite"] = 8;
        arraySizes["fieldSean.numSprite"] = 10;
        arraySizes["commentManager.sprites"] = 4;
        arraySizes["levelUpPanel.LevelIcons"] = 4;
        arraySizes["levelUpMenuContents.contetns"] = 3;
        arraySizes["levelUpMenuContents.completeTxt"] = 3;
        arraySizes["levelUpMenuContents.numSprite"] = 2;
        arraySizes["levelUpMenuPanelIcon.clearTxt"] = 1;
        arraySizes["levelUpPopUp.showGoalObj"] = 3;
        arraySizes["levelUpPopUp.showGoalTxt"] = 3;
        arraySizes["storyPanel.storyPrefab"] = 5;
        arraySizes["storyBord_view.storyContents"] = 3;
        arraySizes["storyBord_contents.balloons"] = 2;
        arraySizes["field_omochi.animSetting"] = 2;
        arraySizes["field_chikuwa.slow"] = 2;
        arraySizes["field_chikuwa.other"] = 2;
        arraySizes["storePanel.itemPrefab"] = 4;
        arraySizes["storePanel.foodPrefab"] = 3;
        arraySizes["storePanel.itemPrefab2"] = 6;
        arraySizes["storePanel.adPrefab"] = 1;
        arraySizes["setGoodsPanel.itemPrefab"] = 4;
        arraySizes["charaPanel.charaPrefab"] = 10;
        arraySizes["buyCoinPanel.buyCoinContents"] = 3;
        arraySizes["infoPanel.controlBtnRender"] = 3;
        arraySizes["infoPanel.controlBtn"] = 3;
        arraySizes["infoPanel.controlBtnSprite"] = 6;
        arraySizes["createItemPopUp.mySituationSprite"] = 4;
        arraySizes["createFoodPopUp.mySituationSprite"] = 4;
        arraySizes["createItemPopUpFor2.mySituationSprite"] = 4;
        arraySizes["clickAddChara.freeAutoClcikSprite"] = 2;
        arraySizes["clickAddChara.buyAutoClcikSprite"] = 2;
        arraySizes["field_coinBox.coinSprite"] = 4;
        arraySizes["field_eat.finishTransitPos"] = 1;
        arraySizes["field_itemPosition.finishTransitPos"] = 1;
        arraySizes["field_itemManager.noPosition"] = 1;
        arraySizes["soundManager.snapShot"] = 4;
    }

    static void fieldObjects(gameManager game)
    {
        GameObject field = make("field", null);
        var cameraObj = make("Main Camera", field.transform, new Vector3(11, 12, -10), typeof(Camera), typeof(field_cameraDandP));
        cameraObj.tag = "MainCamera";
        var cam = cameraObj.GetComponent<Camera>();
        cam.orthographicSize = 9f;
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
        skip.Add("waitingPos.finalPos"); // only the entrance has one: the others follow beforeObj
        GameObject line = make("waitingPos", field.transform);
        waitingPos before = null;
        for (int i = 0; i < 5; i++)
        {
            var wp = make("waiting" + i, line.transform, new Vector3(-2 + i * 2, 5, 0), typeof(BoxCollider2D), typeof(waitingPos)).GetComponent<waitingPos>();
            wp.GetComponent<BoxCollider2D>().isTrigger = true;
            wp.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            if (before == null) set(wp, "finalPos", make("finalPos", field.transform, new Vector3(-4, 5, 0)));
            wp.beforeObj = before;
            before = wp;
        }

        var coinBox = make("coinBox", field.transform, new Vector3(2, 15, 0), typeof(BoxCollider2D), typeof(field_coinBox)).GetComponent<field_coinBox>();
        coinBox.tag = "coin_box";
        GameObject coin = prefab(make("coin", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(field_coin)));
        coin.tag = "coin";
        set(coinBox, "coin", coin);
        set(coinBox, "coinPool", add<Pool>("coinPool", coinBox.transform));

        var items = make("itemManager", field.transform, typeof(field_itemManager)).GetComponent<field_itemManager>();
        set(items, "item", prefab(make("item", null, typeof(SpriteRenderer), typeof(field_item))));
        var positions = new List<field_itemPosition>();
        for (int i = 0; i < 6; i++)
        {
            Vector3 p = i < 3 ? new Vector3(4 + i * 6, 18, 0) : new Vector3(22 + (i - 3) * 2, 8 + (i - 3) * 4, 0);
            var pos = make("position" + i, items.transform, p, typeof(BoxCollider2D), typeof(field_itemPosition)).GetComponent<field_itemPosition>();
            pos.GetComponent<BoxCollider2D>().isTrigger = true;
            pos.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            set(pos, "coinBoxBalloon", make("balloon", pos.transform, new Vector3(p.x, p.y + 2, 0), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(field_itemPosCoinBox)).GetComponent<field_itemPosCoinBox>());
            var balloon = pos.transform.Find("balloon").GetComponent<field_itemPosCoinBox>();
            GameObject waiting = make("waiting", pos.transform, new Vector3(p.x - 1.5f, p.y, 0), typeof(BoxCollider2D), typeof(fieldPos));
            waiting.GetComponent<BoxCollider2D>().isTrigger = true;
            waiting.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            set(pos, "waiting", waiting);
            set(balloon, "coinBox", coinBox);
            set(balloon, "pool", balloon.gameObject.AddComponent<Pool>());
            set(balloon, "prefab", coin);
            positions.Add(pos);
        }
        set(items, "positions", positions.ToArray());

        GameObject chikuwa = make("chikuwa", field.transform, new Vector3(24, 17, 0), typeof(SpriteRenderer), typeof(Animator), typeof(field_chikuwa));
        GameObject omochi = make("omochi", field.transform, new Vector3(26, 17, 0), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(field_omochi));
        set(chikuwa.GetComponent<field_chikuwa>(), "omochi", omochi.GetComponent<field_omochi>());

        GameObject food = prefab(make("food", null, typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(field_food)));
        var setFood = make("setFood", field.transform, typeof(field_setFood)).GetComponent<field_setFood>();
        var tables = new List<field_table>();
        for (int i = 0; i < 3; i++)
        {
            GameObject t = make("table" + i, setFood.transform, new Vector3(6 + i * 6, 11, 0), typeof(SpriteRenderer));
            var plate = make("food", t.transform, new Vector3(6 + i * 6, 11.5f, 0), typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(field_food)).GetComponent<field_food>();
            var eats = new List<field_eat>();
            for (int j = 0; j < 2; j++)
            {
                var eat = make("eat" + j, t.transform, new Vector3(5 + i * 6 + j * 2, 10, 0), typeof(BoxCollider2D), typeof(field_eat)).GetComponent<field_eat>();
                eat.GetComponent<BoxCollider2D>().isTrigger = true;
                eat.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                eat.beforeObj = before;
                set(eat, "coinBox", coinBox);
                set(eat, "nextPos", items);
                eats.Add(eat);
            }
            var table = t.AddComponent<field_table>();
            set(table, "eatPos", eats.ToArray());
            set(table, "setFoodManager", setFood);
            set(table, "foodscript", plate);
            tables.Add(table);
        }
        set(setFood, "table", tables.ToArray());
        set(setFood, "food", food);
        set(setFood, "chikuwa", chikuwa.GetComponent<field_chikuwa>());
        setFood.transform.SetAsFirstSibling();

        var item2 = make("itemManager2", field.transform, typeof(field_itemManagerFor2)).GetComponent<field_itemManagerFor2>();
        set(item2, "foodManager", setFood);
        set(item2, "zoomAndMoveManager", camMove);
        set(item2, "room", make("room", field.transform, new Vector3(11, 12, 1), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());

        var sean = make("fieldSean", field.transform, typeof(fieldSean)).GetComponent<fieldSean>();
        sean.transform.SetAsFirstSibling();
        set(sean, "eatTime", 5f);
        set(sean, "playTime", 8f);
        set(sean, "maxCharaCount", 12);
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
        GameObject chara = prefab(make("chara", null, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(chara)));
        chara.tag = "chara";
        set(sean, "chara", chara);
        GameObject newIcon = prefab(make("newCharaIcon", null, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(field_NewCharaIcon)));
        newIcon.tag = "new";
        set(sean, "newCharaIcon", newIcon);
        GameObject newPanelIcon = prefab(make("newIconPanel", null, typeof(Image)));
        newPanelIcon.tag = "new";
        sean.newIconPanel = newPanelIcon;

        var roots = new List<GameObject>();
        // バニー: 画面の右から入って上の方を通り、左へ出ていく
        for (int i = 0; i < 4; i++) roots.Add(make("bunneyRoot" + i, field.transform, new Vector3(14 - i * 6, 17, 0)));
        set(game, "bunneyMoveRoot", roots.ToArray());
        set(game, "fieldGetMoneyWrap", make("fieldGetMoneyWrap", field.transform));
    }

    /// <summary>The prefabs that Resources.Load reaches.</summary>
    static void prefabs()
    {
        GameObject tutorialObj = make("tutorialManager", null, typeof(Canvas), typeof(tutorialManager), typeof(tutorialControler));
        var tutorialCtrl = tutorialObj.GetComponent<tutorialControler>();
        GameObject tutorialBg = make("bgObj", tutorialObj.transform);
        set(tutorialCtrl, "bgObj", tutorialBg);
        set(tutorialCtrl, "imgRdr", add<Image>("imgRdr", tutorialBg.transform));
        set(tutorialCtrl, "txtRdr", add<Text>("txtRdr", tutorialBg.transform));
        set(tutorialCtrl, "txtRdr_big", add<Text>("txtRdr_big", tutorialBg.transform));
        set(tutorialCtrl, "nextBtn", make("nextBtn", tutorialBg.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        GameObject tutorial = prefab(tutorialObj);
        tutorial.tag = "tutorial";
        registerResource("tutorial/tutorialManager", tutorial);
        GameObject present = prefab(make("present", null, typeof(BoxCollider2D), typeof(field_present)));
        present.tag = "present";
        registerResource("present", present);
        GameObject bunney = make("bunney", null, typeof(cm_charaController));
        bunney.tag = "bunney";
        var bunneyChara = make("chara", bunney.transform, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(cm_chara)).GetComponent<cm_chara>();
        set(bunneyChara, "render", bunneyChara.GetComponent<SpriteRenderer>());
        set(bunneyChara, "iconRender", add<SpriteRenderer>("icon", bunneyChara.transform));
        set(bunney.GetComponent<cm_charaController>(), "chara", bunneyChara);
        skip.Add("cm_charaController.fieldGetMoneyWrap"); // given by gameManager (init)
        skip.Add("cm_charaController.fieldGetMoney");
        prefab(bunney);
        registerResource("bunney", bunney);
        registerResource("chooseShareBtn", prefab(make("chooseShareBtn", null, typeof(Canvas), typeof(shareChooseBox))));
        registerResource("other/completeObj", prefab(make("completeObj", null, typeof(Canvas), typeof(comleteOsumousan))));
    }

    static void registerResource(string path, GameObject go) { EngineHost.registerResource(path, go); }

    static GameObject prefab(GameObject go)
    {
        wire(go);
        return EngineHost.prefab(go);
    }

    /// <summary>The animation events that the clips would fire.</summary>
    static void animationEvents(GameObject canvas)
    {
        canvas.GetComponentInChildren<levelUpPopUp>(true).GetComponent<Animator>()?.addEvent("showPopUp", "endStartAnime", 1f);
    }
}
