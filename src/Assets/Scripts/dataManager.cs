/*
 * Keeps the game's saved progress, loads its assets and runs level progression. `saveData` and
 * `systemData` are serializable records that `saveMsgPack` reads in `Awake`; a fresh instance is
 * created when no file exists. `dataManager` holds them as a singleton, fills first-run defaults
 * and rebuilds the level goal tables when they are empty. It then saves every 25 seconds and on
 * pause. The resource loaders build "folder/name" paths from a `contentsType` map, using one
 * shared `StringBuilder`. `checkLevelUp` advances goal counters and grants rewards through
 * `comvertToContentsTypeAndAddItemData` and `addItemData`, which records unlocks and raises
 * events.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#region SaveObjやEvent
/// <summary>
/// Game progress written through `saveMsgPack`. When no file exists, `load&lt;T&gt;` builds it with
/// `new T()`, so every field starts at its default, every dictionary starts empty,
/// `showLevelUpStory` is -1, `openCloseApp` is 1 and `hasTutorial` is true.
/// </summary>
[System.Serializable]
public class saveData {
    public int totalCharaCount;
    public int money;
    /// <summary>現在のレベル</summary>
    public int nowLevel;
    /// <summary>テーブル数</summary>
    /// <remarks>このカウントが変わった時だけテーブルイベント発火って事でつくった</remarks>
    public int tableCount;
    /// <summary>食品数（食品数減った場合、テーブル位置情報のリストを壊さないためだけに使う</summary>
    public int beforeHasFoodCount;
    /// <summary>いま部屋どこだっけ</summary>
    public string roomSpriteName;
    /// <summary>いくつ移動可能か、何拡大できるか</summary>
    /// <remarks>//[0]1=動かせる、 0=左右移動不可、1=上移動不可 bit演算してる</remarks>
    /// <remarks>//[1]床オブジェクトの数</remarks>
    public int moveAndZoom;
    /// <summary>建物開放の無料チラシの時にしようする</summary>
    public int roomAddFlyerTime;
    /// <summary>有料チラシ購入回数</summary>
    public int buyFlyerCount;
    /// <summary>復帰すると消える</summary>
    public bool finishFirstStory;


    /// <summary>ごはんあげるボタン取得などの猶予</summary>
    public int noGohan;
    /// <summary>最初のキャラ取得したら一回だけクッション追加</summary>
    public bool setCushionAfterHasChara;
    /// <summary>シェアを先に実装してたのでシェアイベントON/OFF保存してたやつ</summary>
    public bool endSocialShare;
    /// <summary>レビュー済み</summary>
    public bool endReview;
    /// <summary>「ある人」ボタンを表示するならtrue</summary>
    public bool showSecondStoryBtn;
    /// <summary>「ある人」の発生済みならtrue</summary>
    public bool showSecondStory;
    /// <summary>シェア人ボタン</summary>
    public bool shareSpecialBtn;
    /// <summary>シェア人イベント</summary>
    public bool shareSpecial;
    /// <summary>レビュー人ボタン</summary>
    public bool hyoukaSpecialBtn;
    /// <summary>レビュー人</summary>
    public bool hyoukaSpecial;
    /// <summary>チラシボタン取得</summary>
    public bool showFlyerBtn;
    /// <summary>重いキャラが置かれてからx秒後にプレゼント貢ぎパック登場</summary>
    public int presentTime;
    /// <summary>ちくわ2点とおもち2点買ったらプレゼント登場用 int値使い回し</summary>
    public int test;




    /// <summary>取得キャラ（key = resources.load(name).ID）でhasが持っている</summary>
    public Dictionary<int, bool> hasChara = new Dictionary<int, bool>();
    /// <summary>シェアをもらったキャラ</summary>
    public Dictionary<int, bool> endShareChara = new Dictionary<int, bool>();
    /// <summary>いま何フィールドにいる？>0の時はhasChara[]でusableChara=trueだけど>0の時はhasCharaFieldでfalse</summary>
    public Dictionary<int, int> hasCharaField = new Dictionary<int, int>();
    /// <summary>配置可能キャラ（rescorcesから呼び出すとき、key = resources.load(name).ID）</summary>
    public List<int> setPositionCanDoCharaID = new List<int>();

    /// <summary>取得アイテム（key = resources.load(name).ID）</summary>
    public Dictionary<int, bool> hasItem = new Dictionary<int, bool>();
    /// <summary>おもちゃの販売ステータス</summary>
    public Dictionary<int, itemSituation> itemSituation = new Dictionary<int, itemSituation>();

    /// <summary>取得アイテム（key = resources.load(name).ID）</summary>
    public Dictionary<int, bool> hasItemFor2 = new Dictionary<int, bool>();
    /// <summary>建物などの販売ステータス</summary>
    public Dictionary<int, itemSituation> itemSituationFor2 = new Dictionary<int, itemSituation>();

    /// <summary>取得食品（chikuwa,omochi等、key = resources.load(name).ID）</summary>
    public Dictionary<int, bool> hasFood = new Dictionary<int, bool>();
    /// <summary>食品の販売ステータス</summary>
    public Dictionary<int, itemSituation> foodSituation = new Dictionary<int, itemSituation>();

    /// <summary>ストーリー既読</summary>
    public Dictionary<int, bool> hasStory = new Dictionary<int, bool>();

    /// <summary>キャラと置物の位置情報リスト（0~index番目がキャラのvaluue、index+1以降が置物のvalue）。keyはオブジェクトの名前から取得したItemID(商品ID)</summary>
    public Dictionary<int, int> hasItemPos = new Dictionary<int, int>();
    /// <summary>bySaveDataTableField behaviourに使うテーブル位置情報のIDリスト</summary>
    /// <remarks>同一Gobjに複数のbySaveDataTableField behaviourがアタッチされていた場合にobjPosS()me getNameToItemIDだったため、そのbehaviourはその後の処理を行わないようにしている</remarks>
    public Dictionary<int, int> beforeHasPosCount = new Dictionary<int, int>();


    /// <summary>レベルアップにつかう。key=list[i].goal、value=hoge[list[i].goal],各leveldataのgoalがこのリストに追加される</summary>
    public Dictionary<int, int> levelGoalCount = new Dictionary<int, int>();
    /// <summary>list[i].goal</summary>
    public Dictionary<int, int> levelAryIndex = new Dictionary<int, int>();
    /// <summary>最大レベルまで上がってるのに、アプリ起動時に最終レベルのストーリー再生中（End!まだね？ってボタンアクセス）にバックグラウンド飛ばして復帰したらまたストーリー再生してしまったため丸措置</summary>
    public int showLevelUpStory = -1;

    /// <summary>どのチラシは今日買ったよ</summary>
    /// <remarks>これを使わないと恒久チラシ買ったときにその情報も残ってる為使えなくなる</remarks>
    public List<string> tsd = new List<string>();
    /// <summary>復帰すると消える</summary>
    public int openCloseApp = 1;
    /// <summary>復帰すると消える</summary>
    public bool hasTutorial = true;

    /// <summary>
    /// The parameterless constructor satisfies the `new()` constraint that `load&lt;T&gt;` needs to
    /// create a blank save.
    /// </summary>
    public saveData() {
    }
}
/// <summary>
/// A second save record, written by `saveSystemData` rather than by the autosave or the pause save,
/// and cleared together with the game save in `resetSaveData`.
/// </summary>
[System.Serializable]
public class systemData {
    public int freeFlayerTime;
    public int freeAddCharaTime;
    public int buyAddCharaTime;

    /// <summary>アプリ閉じた時を記録して、不正防止する場合はここ</summary>
    public string closeAppTime = string.Empty;
}

//simpleのやつにeventつけただけ
[Serializable]
public class NewEvent : UnityEvent<contentsType, int, bool> { }
/// <summary>
/// Raised through `gameManager.levelUpEvent` by `checkLevelUp` once every goal of a level is met,
/// with the result state and the `param` index of that level's complete entry.
/// </summary>
[Serializable]
public class LevelUpEvent : UnityEvent<levelUpState, int> { }
/// <summary>
/// Raised by `checkLevelUp` as soon as one goal's counter reaches its target, with that goal type
/// and its `param` index.
/// </summary>
[Serializable]
public class LevelStateEvent : UnityEvent<levelDataGoal, int> { }
[Serializable]
public class StopTimeEvent : UnityEvent<bool> { }
[Serializable]
public class TutorialEvent : UnityEvent<tutorialType, int> { }
#endregion

/// <summary>
/// Attach to one scene object. Other scripts reach it through `instance`, and the `status_*` assets
/// assigned in the inspector must be set before `Awake` runs, because `Awake` reads `levelState`
/// and `charaState`.
/// </summary>
public class dataManager : MonoBehaviour {
    /// <summary>アイテム情報</summary>
    public status_item itemState;
    /// <summary>アイテム情報2</summary>
    public status_itemFor2 itemStateFor2;
    /// <summary>キャラ情報</summary>
    public status_chara charaState;
    /// <summary>spriteやオブジェクトプール用の情報</summary>
    public chara_spriteData charaSprite;
    /// <summary>おさんぽスキップで表示するスプライト</summary>
    public defaultCharaPlaySprite defaultCharaPlaySprite;
    /// <summary>食品情報</summary>
    public status_food foodState;
    /// <summary>ストーリー情報</summary>
    public osumousan_main mainStory;
    /// <summary>レベル情報</summary>
    public status_level levelState;
    /// <summary>セーブデータオブジェクト</summary>
    [HideInInspector]
    public saveData saveObj;
    /// <summary>システムセーブデータオブジェクト</summary>
    [HideInInspector]
    public systemData systemSaveObj;
    /// <summary>セーブデータを削除オブジェクト</summary>
    public bool isResetSaveData;

    /// <summary>リソースパスに使う文字列など</summary>
    StringBuilder sb = new StringBuilder();

    /// <summary>complete typeのlevelAryIndexキー</summary>
    const int lastLevelKey = (int)levelDataGoal.complete;

    /// <summary>初めてアプリの起動をしました、つまりseveObj.hasChara.Countが0だったらtrue</summary>
    public bool isFirstAcessApp { get; private set; }

    /// <summary>
    /// Set by the first `dataManager` to wake; `checkLevelUp` and `addItemData` read the status
    /// tables through it.
    /// </summary>
    public static dataManager instance { get; private set; }
    void Awake() {
        if(instance == null) { instance = this; }
        else if(instance != this) { Destroy(gameObject); }

        // Both records must be loaded before `setUpdefaultSaveData`, which writes straight into
        // `saveObj`.
        saveObj = load<saveData>();
        systemSaveObj = load<systemData>();
        // `setUpdefaultSaveData` also sets the flag itself; this assignment stores its return
        // value, which is false on any later launch.
        isFirstAcessApp = setUpdefaultSaveData();
        // The autosave loop never ends, so saving continues for as long as this object lives.
        StartCoroutine(autoSave());

        #region レベル情報が壊れてたら修正
        // An empty `levelAryIndex` or `levelGoalCount` means no goals are being tracked, so they
        // are rebuilt from `nowLevel`.
        if (saveObj.levelAryIndex.Count == 0 || saveObj.levelGoalCount.Count == 0) {
            //なんかおかしい場合、一からやりなおす
            if(saveObj.nowLevel == levelState.param[levelState.param.Count - 1].level) { return; //もう最終レベル到達しているので不要
            }

            // Both tables are cleared so that a half-filled pair does not keep stale keys.
            saveObj.levelAryIndex.Clear();
            saveObj.levelGoalCount.Clear();
            // Registers the goals of the first level above `nowLevel`, in `param` order. For
            // example, with `nowLevel` 2 and level-3 entries table, item, complete: `table` gets
            // the current `tableCount`, `item` gets 0, and `complete` maps to its index.
            for (int i = 0; i < levelState.param.Count; i++) {
                if (levelState.param[i].level <= saveObj.nowLevel) { continue; } //クリア済みレベル

                // The complete entry closes a level's block of goals. Its index is the only thing
                // stored for it, and `checkLevelUp` later reads its level and rewards.
                if (levelState.param[i].goal == levelDataGoal.complete) {
                    //complete type
                    saveObj.levelAryIndex[lastLevelKey] = i;
                    break; //complete typeまで来たら終わり
                } else {
                    //table cont field item story目標レベル
                    saveObj.levelGoalCount[(int)levelState.param[i].goal] = (levelState.param[i].goal == levelDataGoal.table) ? saveObj.tableCount : 0; //lepTypeがテーブルだった場合現在テーブル数を代入（そのレベルのコンプ条件を満たしてしまうので）
                    // If two entries of one level share a goal type, the later one overwrites the
                    // earlier; every other goal starts counting from zero.
                    saveObj.levelAryIndex[(int)levelState.param[i].goal] = i;
                }
            }// for
        }// if
        #endregion
    }
    #region resoc系
    /// リソースパスに使うstringカスタムディクショナリ
    public Dictionary<int, string> resoucePath = new Dictionary<int, string>() {
        { (int)contentsType.story, "story" },
        { (int)contentsType.chara, "chara" },
        { (int)contentsType.food, "food" },
        { (int)contentsType.item, "item" },
        { (int)contentsType.item2, "item2" },
        { (int)contentsType.level, "level" },
        { (int)contentsType.chikuwa, "chikuwa" },
        { (int)contentsType.omochi, "omochi" },
        { (int)contentsType.flyer, "flyer" },
        { (int)contentsType.other, "other" },
    };
    #endregion

    /// <summary>初めて起動したらtrue</summary>
    public bool setUpdefaultSaveData() {
        // `tableCount` is 0 only in a save never set up, because this branch sets it to 1. Every
        // later launch returns false without changing anything.
        if(saveObj.tableCount == 0) {
            isFirstAcessApp = true;
            saveObj.tableCount = 1; //exlevを最初から配置できるキャラの数に使ってた

            #region テーブル位置情報
            // Index 0 of food and of `item2` is registered as not owned and `DISABLE`, so those
            // keys exist from the start.
            saveObj.hasFood[0] = false;
            saveObj.foodSituation[0] = itemSituation.DISABLE;

            saveObj.hasItemFor2[0] = false;
            saveObj.itemSituationFor2[0] = itemSituation.DISABLE;
            #endregion

            //ストーリー
            saveObj.hasStory[0] = true;

            //無料チラシ数
            saveObj.buyFlyerCount = 3;

            #region チャラ配置済みに
            // Characters are keyed by their `sprite` value from `charaState`, not by list
            // position; the first character starts out owned.
            saveObj.hasChara[charaState.param[0].sprite] = true;
            #endregion

            // Registers the first ten characters (`param` 0 through 9) as not yet shared, so
            // `charaState` needs at least ten entries.
            for(int i = 0; i <= 9; i++) {
                saveObj.endShareChara[charaState.param[i].sprite] = false;
            }

            //最初に配置できるキャラ
            saveObj.setPositionCanDoCharaID.Add(charaState.param[0].sprite);

            return true;
        } else { return false; }
    }

    /// <summary>セーブデータを削除して読み込み直す</summary>
    public void resetSaveData() {
        // Both files are cleared first, so the `load` calls that follow find no file and return
        // blank records.
        saveMsgPack.clearData<saveData>(); //本当に削除するから復旧しないのでちゃんとダイアログ出して確認してからにする必要あり
        saveMsgPack.clearData<systemData>();
        saveObj = load<saveData>();
        systemSaveObj = load<systemData>();
    }

    #region リソースの読み込み系
    /// <summary>フォルダからResourcesで探して返す</summary>
    /// <remarks>指定しない文字列はresourcesの直下にいく。</remarks>
    public GameObject loadPrefab(contentsType type, string name) {
            #region 単一リソース
            // Builds "folder/name" for mapped types, or just `name` for an unmapped one. For
            // example, `item` with "a" gives "item/a".
            if (resoucePath.ContainsKey((int)type)) {
            sb.Append(resoucePath[(int)type]);
            sb.Append("/");
            }
            sb.Append(name);
            GameObject prefab = Resources.Load<GameObject>(sb.ToString());

            // The builder is shared by all loaders and must be emptied after each path, or the
            // next path would start with this one.
            sb.Length = 0;

            // On a miss it logs and returns null, so callers must handle null.
            if (prefab == null) { Debug.LogError(name + "ってPrefabはないよ"); }
            return prefab;
            #endregion
    }
    /// <summary>フォルダからResourcesで探して返す</summary>
    /// <remarks>指定しない文字列はresourcesの直下にいく。</remarks>
    public Sprite loadSprite(contentsType type, string name) {
        #region 単一リソース
        // These fixed character frame names and the two panel names come from sprites held on
        // `fieldSean.instance`, not from `Resources`. Every other name falls through to a folder
        // lookup.
        if (type == contentsType.chara) {
            switch (name) {
                case "01_01_01": return fieldSean.instance.defaultCharaIdle;
                case "01_02_01": return fieldSean.instance.defaultCharaWalk[0];
                case "01_02_02": return fieldSean.instance.defaultCharaWalk[1];
                case "01_03_01": return fieldSean.instance.defaultCharaEat[0];
                case "01_03_02": return fieldSean.instance.defaultCharaEat[1];
            }
        } else if (type == contentsType.food && name == "food_01_1") { return fieldSean.instance.levelPanelSprite[0];
        } else if (type == contentsType.item && name == "allItem_01") { return fieldSean.instance.levelPanelSprite[2]; }

        // Unlike `loadPrefab`, the type's folder is always prefixed here.
        sb.Append(resoucePath[(int)type]);
        sb.Append("/");
        sb.Append(name);
        Sprite img = Resources.Load<Sprite>(sb.ToString());

        sb.Length = 0;
            // Returns null after logging when nothing is found at the path.
            if (img == null) {
                Debug.LogError(name + "って画像はないよ");
            }
            return img;
        #endregion
    }
    /// <summary>フォルダからResourcesで探して返す。</summary>
    /// <remarks>contentsは複数スプライトなら、指定しないとresocoure/直下にいき見つけられない</remarks>
    public Sprite[] loadSprites(contentsType type, string[] name) {
        /// <summary>返す用</summary>
        Sprite[] img = new Sprite[name.Length];
        // One `loadSprite` call per name, so the result has the same length and order as `name`,
        // with null entries for misses.
        for (int i = 0; i < img.Length; i++) {
            img[i] = loadSprite(type, name[i]);
        }
        return img;
    }
    /// <summary>フォルダからResourcesで探して返す</summary>
    /// <remarks>改行入るのホントキモヒョイ</remarks>
    public Sprite[] loadSliceSprite(contentsType type, string name) {
        /// <summary>返す用</summary>
        Sprite[] img  = Resources.LoadAll<Sprite>(resoucePath[(int)type] + "/" + name);

        // `LoadAll` returns every sub-sprite of a sliced texture; a miss gives an empty array,
        // which is logged and returned as is.
        if (img.Length == 0) {
            Debug.LogError(name + "って画像はないよ");
        }
        return img;
    }

    /// <summary>5秒経過したらエラーでそう</summary>
    public GameObject completeObjWrap;
    /// <summary>コンプリートオブジェクト呼び出し</summary>
    /// <remarks>簡単にするとこだけクラスにして下で指定してstartCoroutineしてるだけ</remarks>
    public IEnumerator LoadCompleteObject() {
        // Runs five seconds after being started, then shows the wrapper and loads
        // "other/completeObj" from `Resources`.
        yield return new WaitForSeconds(5);
        completeObjWrap.SetActive(true);
        sb.Append(resoucePath[(int)contentsType.other]);
        sb.Append("/");
        sb.Append("completeObj");
        ResourceRequest resReq = Resources.LoadAsync(sb.ToString());

        // The path string has already been taken, so the shared builder can be cleared before the
        // load finishes.
        sb.Length = 0;
        // Polls once per frame until the asynchronous load completes.
        while (!resReq.isDone) {
            yield return null;
        }

        //obj instance
        GameObject obj = Instantiate(resReq.asset) as GameObject;
        // Passing false keeps the prefab's local position, rotation and scale under the wrapper.
        obj.transform.SetParent(completeObjWrap.transform, false);
    }


    /// <summary>Resourcesの未使用リソース解放</summary>
    public void unloadSprite() {
        // Frees assets that nothing references any more, including sprites loaded through the
        // methods above.
        Resources.UnloadUnusedAssets();
    }

    #endregion

    /// <summary>
    /// Saves only when the app goes to the background, not when it resumes.
    /// </summary>
    void OnApplicationPause(bool isPause) { if (isPause) { save(); } }

    #region save系
    public void save() { saveMsgPack.save(saveObj); }
    public void saveSystemData() { saveMsgPack.save(systemSaveObj); }
    /// <summary>
    /// The save runs on the coroutine's first step, within the `StartCoroutine` call itself.
    /// </summary>
    IEnumerator saveAsync() {
        saveMsgPack.save(saveObj);
        yield break;
    }

    //オートセーブ用
    IEnumerator autoSave() {
        // A single `WaitForSeconds` is reused on every pass, so the loop saves once per 25
        // seconds.
        var saveTime = new WaitForSeconds(25f);
        while (true) {
            yield return saveTime;
            StartCoroutine(saveAsync());
        }
    }
    
    /// <summary>ファイルの中身が空だったらinstance</summary>
    T load<T>() where T : new() {
        // A missing file gives a new instance with default values instead of an exception.
        return (saveMsgPack.hasFile<T>()) ? saveMsgPack.load<T>() : new T();
    }
    #endregion

    #region レベルアップ
    /// <summary>レベルアップイベント管理</summary>
    /// <remarks>超引数なげんだよ　goalとイベント発生の番号ください</remarks>
    public void checkLevelUp(levelDataGoal type, int count, bool isAdd = true) {
        // Only goal types registered for the current level are tracked; any other type returns
        // immediately.
        int t = (int)type;
        if (!saveObj.levelGoalCount.ContainsKey(t)) { return; } //その値がセーブされてなかったらreturn
        int levelIndex = saveObj.levelAryIndex[t];
        // Counters stop changing once they reach their target. `isAdd` adds `count`; otherwise
        // `count` replaces the counter as an absolute value.
        if (saveObj.levelGoalCount[t] < levelState.param[levelIndex].count) {
            if (isAdd) { saveObj.levelGoalCount[t] += count; }
            else { saveObj.levelGoalCount[t] = count; }

            bool isRelease = false;
            // When a goal reaches its target (e.g. target 5, counter 3, add 2, giving 5), its
            // first reward is granted with `release_count[0]` as the content ID, and
            // `levelStateEvent` fires.
            if (saveObj.levelGoalCount[t] >= levelState.param[levelIndex].count) {
                comvertToContentsTypeAndAddItemData(levelState.param[levelIndex].release[0], levelState.param[levelIndex].release_count[0]);
                gameManager.instance.levelStateEvent.Invoke(levelState.param[levelIndex].goal, levelIndex);
                isRelease = true;
            }

            if (isRelease) {
                //CompLevelCheck
                bool[] isLevelCompAry = new bool[saveObj.levelGoalCount.Count];
                int indexCounter = 0;
                foreach (int key in saveObj.levelGoalCount.Keys) {
                    if (saveObj.levelGoalCount[key] >= levelState.param[saveObj.levelAryIndex[key]].count) {
                        isLevelCompAry[indexCounter] = true;
                    }
                    indexCounter++;
                }
                // Any goal still below its target ends the method, so the level rises only after
                // the last goal is met.
                foreach (bool b in isLevelCompAry) {
                    if (!b) {
                        //1つでも条件を満たしてないgoaltypeがあったら終了
                        return;
                    }
                }

                //最後まですべての目標のgoal条件を満たした場合
                int lastLevelIndex = saveObj.levelAryIndex[lastLevelKey];
                // The level is at its maximum when its complete entry is the last item in `param`.
                bool isMaxLevel = (lastLevelIndex == levelState.param.Count - 1) ? true : false; //最終レベルに到達した場合
                levelUpState resultState = (isMaxLevel) ? levelUpState.maxLevel : levelUpState.normal;  //レベルの状態 maxlevelだったら難易度上昇しない
                // `nowLevel` takes the level number stored on the complete entry.
                saveObj.nowLevel = levelState.param[lastLevelIndex].level;
                //レベルアップ報酬
                for (int i = 0; i < instance.levelState.param[lastLevelIndex].release.Length; i++) {
                    if (instance.levelState.param[lastLevelIndex].release[i] == levelDataGoal.empty) { continue; }//intリリースが0は無いものとして処理

                    comvertToContentsTypeAndAddItemData(instance.levelState.param[lastLevelIndex].release[i], instance.levelState.param[lastLevelIndex].release_count[i]);
                }

                gameManager.instance.levelUpEvent.Invoke(resultState, lastLevelIndex);
                googleAnalytics.levelUp(instance.levelState.param[lastLevelIndex].level);

                #region チュートリアル
                // Reaching the complete entry at index 3 triggers the end of the tutorial.
                if (lastLevelIndex == 3) {
                    gameManager.instance.tutorial(tutorialType.endTutorial); //1ブロック目
                }
                #endregion

                // The old goals are cleared before the next level's goals are registered. At the
                // maximum level they stay empty, which `Awake` relies on.
                saveObj.levelGoalCount.Clear();
                saveObj.levelAryIndex.Clear();
                if (isMaxLevel) { return; //最終レベルに到達したらこれ以上レベルアップしなくするためここでreturn
                } else {
                    //難易度上昇
                    for (int index = lastLevelIndex + 1; index < levelState.param.Count; index++) {
                        if (levelState.param[index].goal == levelDataGoal.complete) {
                            //complete typeだったら新しく登録して終了
                            saveObj.levelAryIndex[lastLevelKey] = index;
                            break;
                        }
                        int currenctCount = 0;
                        switch (levelState.param[index].goal) {
                            // `table` starts at the current table count and `reaChara` at the
                            // owned character count minus one; other goal types start at 0 unless
                            // handled below.
                            case levelDataGoal.table: currenctCount = saveObj.tableCount; break;
                            case levelDataGoal.reaChara: currenctCount = saveObj.hasChara.Count - 1; break;
                            case levelDataGoal.room:
                                // For `room`, counts `item2` entries of the table type up to and
                                // including the current room. With table-type rooms A, B, C and
                                // the current room B, the count is 2. An empty room name gives 0;
                                // in both of these cases a hint is shown after four seconds.
                                for (int i = 0; i < itemStateFor2.param.Count; i++) {
                                    #region ルーム情報が空だったとき（なんかバグって空になる事がある、空だからエディタだと完了を入せんのでヒントを出す）
                                    if (string.IsNullOrEmpty(saveObj.roomSpriteName)) {
                                        StartCoroutine(fieldSean.instance.delay(4f, () => { commentManager.instance.setAndShowTxt("[ヒント]次の目標に部屋があるから先に購入するといいよー"); }));
                                        break; //コメン入れて終了
                                    }
                                    #endregion
                                    if (itemStateFor2.param[i].type != (int)item2Mode.table) { continue; } //部屋じゃなかったら飛ばして次を参照
                                    currenctCount++;
                                    if (itemStateFor2.param[i].spriteImg == saveObj.roomSpriteName) { StartCoroutine(fieldSean.instance.delay(4f, () => { commentManager.instance.setAndShowTxt("[ヒント]次の目標に部屋があるから先に購入するといいよー"); }));
                                        break; //コメン入れて終了
                                    }
                                }
                            // Ends the switch; the `break` statements inside the loop only leave
                            // the room-counting loop.
                            break;
                        }
                        saveObj.levelGoalCount[(int)levelState.param[index].goal] = currenctCount;
                        saveObj.levelAryIndex[(int)levelState.param[index].goal] = index;
                    }
                }
            }
        }// if count
    }
    /// <summary>（レベルアップやら報酬やらで）一つでもできるなら各contentsにあつかってほしいのでその処理</summary>
    public void comvertToContentsTypeAndAddItemData(levelDataGoal type, int contentID) {
        // Turns a level goal type into the content type that stores it: `table`, `field` and
        // `room` all become `item2`. Any other goal type is logged and nothing is added.
        contentsType releaseType = contentsType.empty;
        switch (type) {
            case levelDataGoal.item: releaseType = contentsType.item; break;
            case levelDataGoal.food: releaseType = contentsType.food; break;
            case levelDataGoal.table:
            case levelDataGoal.field:
            case levelDataGoal.room: releaseType = contentsType.item2; break;
            case levelDataGoal.story: releaseType = contentsType.story; break;
            case levelDataGoal.money: releaseType = contentsType.money; break;
            default: Debug.LogError("このcontentsTypeがなくてセーブできないよ"); break;
        }
        if(releaseType != contentsType.empty) { addItemData(releaseType, contentID); }
    }

    /// <summary>hasに増えたcontentsの情報bool値を格納する</summary>
    /// <remarks>戻り値を見て処理をかえれば、超便利</remarks>
    public bool addItemData(contentsType newType, int contentID) {
        // Each branch records the content only if its key is not there yet, so a repeat unlock
        // returns false and raises no `newEvent`.
        string category = string.Empty;
        string name = string.Empty;
        bool isNew = false;
        switch (newType) {
            case contentsType.chara:
                category = levelDataGoal.chara.ToString();
                name = instance.charaState.param[contentID].name;
                if (!saveObj.hasChara.ContainsKey(contentID)) {
                    saveObj.hasChara[contentID] = true;
                    isNew = true;

                    #region このキャラでコンプですか？
                    // When owned characters match the character table in number, the completion
                    // object is loaded five seconds later.
                    if (saveObj.hasChara.Count == charaState.param.Count) {
                        //最後のhasChara書き込み処理で{}の方のisNextConプラスマイナス0にしちゃってるのでここはStartCoro
                        StartCoroutine(LoadCompleteObject());
                    }
                    #endregion
                }
                break;
            case contentsType.item:
                category = levelDataGoal.item.ToString();
                name = instance.itemState.param[contentID].name;
                if (!saveObj.hasItem.ContainsKey(contentID)) {
                    saveObj.hasItem[contentID] = true;
                    saveObj.itemSituation[contentID] = itemSituation.SALE;
                    isNew = true;
                }
                break;
            case contentsType.item2:
                int theType = instance.itemStateFor2.param[contentID].type;
                // The analytics category follows the `item2` sub-type; any other sub-type leaves
                // `category` empty, so no analytics event is sent.
                if (theType == (int)item2Mode.food) { category = levelDataGoal.table.ToString(); } 
                else if (theType == (int)item2Mode.table) { category = levelDataGoal.room.ToString(); }
                else if (theType == (int)item2Mode.field) { category = levelDataGoal.field.ToString(); }
                name = instance.itemStateFor2.param[contentID].name;
                if (!saveObj.hasItemFor2.ContainsKey(contentID)) {
                    saveObj.hasItemFor2[contentID] = true;
                    saveObj.itemSituationFor2[contentID] = itemSituation.SALE;
                    isNew = true;
                }
                break;
            case contentsType.food:
                category = levelDataGoal.food.ToString();
                name = instance.foodState.param[contentID].name;
                if (!saveObj.hasFood.ContainsKey(contentID)) {
                    saveObj.hasFood[contentID] = true;
                    saveObj.foodSituation[contentID] = itemSituation.SALE;
                    isNew = true;
                }
                break;
            case contentsType.story:
                category = levelDataGoal.story.ToString();
                // Stories are reported to analytics as their ID plus one, e.g. ID 0 as "1".
                name = (contentID + 1).ToString();

                if (!saveObj.hasStory.ContainsKey(contentID)) {
                    saveObj.hasStory[contentID] = true;
                    isNew = true;
                }
                // Unlocking the second-story ID while its button is flagged as shown calls
                // `gameManager` to stop showing that button, whether or not the story was already
                // owned.
                if (contentID == gameManager.instance.sharaServiceSecondStoryID) {
                    if (instance.saveObj.showSecondStoryBtn) {
                        gameManager.instance.uCanWatchSecondStoryBtn_neverShow();
                    }
                }
                break;
            // For money, the ID is the amount added. It counts as new on every call but never
            // raises `newEvent`.
            case contentsType.money:
                category = levelDataGoal.money.ToString();
                name = contentID.ToString();
                gameManager.instance.addAndShowMoney(contentID, false);
                isNew = true;
                break;
            // Unknown types are reset to `empty` so that no event is raised for them.
            default: newType = contentsType.empty; Debug.LogError("このcontentsTypeがなくてセーブできないよ"); break;
        }

        // `newEvent` fires only for a first unlock of a stored content type.
        if (newType != contentsType.empty && newType != contentsType.money && isNew) {
            gameManager.instance.newEvent.Invoke(newType, contentID, isNew); //new表示用。gameManager以外からも呼び出されるため、eventも場所考える必要あり
        }

        // Analytics is sent for every call that set a category, including repeat unlocks.
        if (category != string.Empty) { googleAnalytics.unlockItem(category, name); }

        return isNew;
    }
    #endregion

    #region buy flyerで使うdictionary user
    /// <summary>
    /// A linear search through the IDs recorded in `tsd`; it returns false when the list is empty.
    /// </summary>
    public bool isHasKeyBuyFlyer(string id) {
        for(int i = 0; i < saveObj.tsd.Count; i++) {
            if (saveObj.tsd[i] == id) {
                return true;
            }
        }
        return false;
    }
    /// <summary>広告でゲットしたチラシストックIDをセーブしちゃいま</summary>
    public void addKeyBuyFlyer(string id) {
        save(); //これ最初に置かないとチラシストックが全部なくなる
        // The save at the top runs before this check, so a null ID still writes the current state
        // but adds nothing; a new ID is written on the next save.
        if (id == null) { return; }; //nullなら表示するチラシ無いので追加しない
        saveObj.tsd.Add(id);
    }
    #endregion
}
