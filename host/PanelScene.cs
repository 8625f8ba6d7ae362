// The parts of the chara, story and level panels, the story board, the level-up pop-up and the main buttons
// as their prefabs hold them: each panel's own pop-up, the story pages with their balloons, the level
// panel's inner object, the tabs, and the icons' buttons (their onClick set in the inspector).
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>Before wire(): the objects whose fields wire() would otherwise point at another panel's parts.</summary>
    static void panelParts(GameObject canvas)
    {
        // charaPanel: its own pop-up (popUp frame, contents in the pool while hidden) and the chara/help tabs
        var chara = canvas.GetComponentInChildren<charaPanel>(true);
        var frame = add<popUp>("popUp", chara.transform);
        GameObject pool = make("pool", chara.transform);
        pool.SetActive(false);
        set(frame, "pool", pool);
        var charaPopUp = add<createCharaPopUp>("charaPopUp", pool.transform);
        set(charaPopUp, "popUp", frame);
        set(chara, "popUp", charaPopUp);
        var shareBtn = make("shareBtn", charaPopUp.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        set(charaPopUp, "shareBtn", shareBtn);
        set(charaPopUp, "shareBtnTxt", add<Text>("txt", shareBtn.transform));
        var tabs = add<changePanelDepth>("tabs", chara.transform);
        set(tabs, "wrap1", make("chara", tabs.transform));
        set(tabs, "wrap1Btn", add<Button>("tab", tabs.transform.Find("chara")));
        set(tabs, "wrap2", make("help", tabs.transform));
        set(tabs, "wrap2Btn", add<Button>("tab", tabs.transform.Find("help")));

        // storyBord: the back button shows with its holder; the pager buttons stay on the board; the pages wait in the pool
        var bord = canvas.GetComponentInChildren<storyBord>(true);
        GameObject backBtnObj = make("backBtnObj", bord.transform);
        set(bord, "backBtnObj", backBtnObj);
        set(bord, "backBtn", add<Button>("backBtn", backBtnObj.transform));
        var view = add<storyBord_view>("storyView", bord.transform);
        set(bord, "storyView", view);
        set(view, "storyBord", bord);
        set(view, "txtSpeed", 0.05f);
        set(view, "nextBtn", add<Button>("nextBtn", bord.transform));
        set(view, "previousBtn", add<Button>("previousBtn", bord.transform));
        GameObject pages = make("pool", bord.transform);
        pages.SetActive(false);
        set(view, "pool", pages);
        set(view, "storyContentsTitle", storyPage("storyContentsTitle", view.transform));
        set(view, "storyContents", new[] { storyPage("storyContents0", pages.transform), storyPage("storyContents1", pages.transform), storyPage("storyContents2", pages.transform) });

        // the level panel stays active (it listens for goals); the menu shows and hides its inner object, which
        // holds what is seen and tells the panel when it shows; the level icons and the pop-up carry their animators
        var level = canvas.GetComponentInChildren<levelUpPanel>(true);
        GameObject inner = make("inner", level.transform, typeof(levelPanel_Inner));
        set(inner.GetComponent<levelPanel_Inner>(), "wrap", level);
        set(canvas.GetComponentInChildren<animateMenuPanels>(true), "levelPanel", inner);
        foreach (string n in new[] { "nowCountTxt", "totalCountTxt" }) set(level, n, add<Text>(n, inner.transform));
        set(level, "backBtn", make("backBtn", inner.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        var scroll = add<ScrollRect>("scrollRect", inner.transform);
        scroll.content = (RectTransform)make("content", scroll.transform).transform;
        set(level, "scrollRect", scroll);
        var pop = canvas.GetComponentInChildren<levelUpPopUp>(true);
        pop.gameObject.AddComponent<Animator>();
        pop.showGoalObj = new GameObject[3];
        pop.showGoalTxt = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            pop.showGoalObj[i] = make("showGoalObj" + i, pop.transform);
            pop.showGoalTxt[i] = add<Text>("txt", pop.showGoalObj[i].transform);
        }
        pop.storyBtn = make("storyBtn", pop.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        pop.storyBtnTxt = add<Text>("txt", pop.storyBtn.transform);
        var levels = new levelUpMenuContents[4];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = add<levelUpMenuContents>("LevelIcons" + i, scroll.content);
            var goals = new levelUpMenuPanelIcon[3];
            for (int j = 0; j < goals.Length; j++)
                goals[j] = make("contetns" + j, levels[i].transform, typeof(Animator), typeof(levelUpMenuPanelIcon)).GetComponent<levelUpMenuPanelIcon>();
            levels[i].contetns = goals;
        }
        set(level, "LevelIcons", levels);

        // mainBtns: the NEW mark is a prefab
        GameObject newIcon = prefab(make("newIcon", null, typeof(Image)));
        newIcon.tag = "new";
        set(canvas.GetComponentInChildren<mainBtns>(true), "newIcon", newIcon);
    }

    /// <summary>A story page: picture, narration, and two balloons (wrap holding its text).</summary>
    static storyBord_contents storyPage(string name, Transform parent)
    {
        var page = add<storyBord_contents>(name, parent);
        var balloons = new storyBord_contents.balloonStatus[2];
        for (int i = 0; i < balloons.Length; i++)
        {
            GameObject wrap = make("balloon" + i, page.transform);
            balloons[i] = new storyBord_contents.balloonStatus { wrap = (RectTransform)wrap.transform, txt = add<storyBord_text>("txt", wrap.transform) };
            if (i > 0) wrap.SetActive(false);
        }
        set(page, "balloons", balloons);
        set(page, "narationTxt", add<storyBord_text>("naration", page.transform));
        return page;
    }

    /// <summary>After wire(): the icons start locked and hidden, and their buttons call clickIcon as the inspector set them.</summary>
    static void panelIcons(GameObject canvas)
    {
        foreach (menuPanelIcons[] icons in new[] { canvas.GetComponentInChildren<charaPanel>(true).charaPrefab, canvas.GetComponentInChildren<storyPanel>(true).storyPrefab })
            for (int i = 0; i < icons.Length; i++)
            {
                menuPanelIcons icon = icons[i];
                int id = i;
                icon.item.SetActive(false);
                icon.btn.interactable = false;
                icon.btn.onClick.AddListener(() => icon.clickIcon(id));
            }
        foreach (levelUpMenuPanelIcon goal in canvas.GetComponentsInChildren<levelUpMenuPanelIcon>(true)) goal.completeObj.SetActive(false);
        canvas.transform.Find("charaPanel/popUp").gameObject.SetActive(false);
        canvas.GetComponentInChildren<levelUpPopUp>(true).gameObject.SetActive(false);
        var level = canvas.GetComponentInChildren<levelUpPanel>(true);
        level.gameObject.SetActive(true);
        level.transform.Find("inner").gameObject.SetActive(false);
    }
}
