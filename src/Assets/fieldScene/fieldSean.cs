/*
 * Keeps the population of field characters. It spawns them from a pooled object into waiting slots
 * or random spots, picks each new character's ID by lotteries over owned and not-yet-owned IDs,
 * and keeps dataManager's saved per-ID field counts in step with spawns and removals. On startup
 * (Start) and on each resume (OnApplicationPause to _load), it first runs
 * closeToOpenAppCountCharaEatFoodPlayItemCount. That pass turns the time the app was closed into
 * CTP_ counts of characters to add or remove, food eaten and items played, which are then applied
 * to the field. When the field empties, a timed auto-spawn loop drops characters in from above the
 * camera view. One instance is published through the static instance property, which other
 * components use for timing values and for the delay and loop coroutine helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class fieldSean : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; any later instance destroys its own GameObject.
    /// </summary>
    public static fieldSean instance { get; private set; }

    [SerializeField] [Space(10)] [Header("おすもうさんの設定")] private float eatTime;
    public int CharaSpownMaxClickCount { get { return this.charaSpownMaxClickCount; } }
    public float EatTime { get { return this.eatTime; } }
    public float PlayTime { get { return this.playTime; } }
    [SerializeField] private float playTime;

    [SerializeField][Header("フィールド上のキャラ最大数")] private int maxCharaCount;
    public int nowCharaCount { get; private set; }

    [SerializeField] [Space(10)] [Header("[フィールド] 自動で出現できるキャラの最大数")] private int maxAutoCharaCount_field;
    [SerializeField] [Header("[フィールド] 0人から自動で出現が開始される時間")] private int autoCharaStartSpownTime;
    [SerializeField] [Header("[フィールド] 自動で出現のループタイム")] private int autoCharaSpownTime;

    [SerializeField] [Space(10)] [Header("[アプリ閉じた時] 自動で出現できるキャラの最大数")] private int maxAutoCharaCount_default;
    /// <summary>
    /// Cap for the offline calculation, separate from maxAutoCharaCount_field, which caps the live
    /// auto-spawn loop.
    /// </summary>
    private int maxAutoCharaCount;
    [SerializeField] [Header("[アプリ閉じた時] 自動で出現が開始される時間")] private int loadAutoCharaStartSpownTime;
    [SerializeField] [Header("[アプリ閉じた時] 自動で出現のループタイム")] private int loadAutoCharaSpownTime;

    [SerializeField] [Space(10)] [Header("ほいほいの数")] private int charaSpownMaxClickCount;

    [SerializeField] [Space(15)] private GameObject chara;
    [SerializeField] private GameObject waitingPosPerent;
    [SerializeField] private Pool charaPool;

    [SerializeField] [Space(15)] public Sprite defaultCharaIdle;
    public Sprite[] defaultCharaWalk;
    public Sprite[] defaultCharaEat;

    [SerializeField] [Space(15)] private EdgeCollider2D edgeCol;

    [SerializeField] private Camera mainCamera;
    [SerializeField] private GameObject newCharaIcon;

    [Space(15f)]
    public Sprite[] levelPanelSprite;

    [Space(15f)]
    public Sprite[] numSprite;

    [SerializeField]
    [Space(15f)]
    private field_setFood setFoodManager;

    [SerializeField]
    private field_itemManager fieldItemPosManager;

    /// <summary>
    /// Filled together in Awake from the children of waitingPosPerent, so index i of waitings and
    /// of waitingsPos refers to the same slot.
    /// </summary>
    List<waitingPos> waitings = new List<waitingPos>();
    List<Vector2> waitingsPos = new List<Vector2>();
    /// <summary>
    /// Clamp bounds for outSideSpownChara: index 0 and 2 are the y maximum and minimum, index 1 and
    /// 3 the x maximum and minimum.
    /// </summary>
    float[] edgeColPos = new float[] { 21f, 28f, 3.2f, -5f };

    public GameObject newIconPanel;

    /// <summary>
    /// Number of spawns in the current auto-spawn run; autoSpownChara only starts a run while this
    /// is 0.
    /// </summary>
    int autoSpownCount;

    /// <summary>
    /// Reused by chooseNewCharaID; being a struct, it reaches callers as a copy.
    /// </summary>
    chooseCharaID chosenChara = default;

    /// <summary>
    /// Set after an unowned ID is drawn, so the owned and unowned lists are rebuilt on the next
    /// core draw.
    /// </summary>
    bool charaIDAlgorithmCore_nextNeedCheck;
    /// <summary>
    /// Set while an add-chara timer is within 7 of its start; while set, a timer dropping below 4
    /// lets the core algorithm run, which clears it.
    /// </summary>
    bool neverShowReacharaFlyer;
    /// <summary>
    /// Consecutive owned draws; below 3 another owned draw is forced, and an unowned draw resets it
    /// to 0.
    /// </summary>
    int waitForNextCharaInterval;

    Vector2 setCharaSaveLoadCurrent = Vector2.zero;

    List<int> charaIDAlgorithmCore_nowHasChara = new List<int>();
    List<int> charaIDAlgorithmCore_notHasChara = new List<int>();

    public bool isCallCharaWaitionPos { get; set; }

    /// <summary>
    /// Results of the last offline calculation: characters to add, food eaten, items played,
    /// characters saved on the field and characters to remove. Each calculation resets all five
    /// first.
    /// </summary>
    public int CTP_addCharaCount { get; private set; }
    public int CTP_eatFoodCount { get; private set; }
    public int CTP_playItemCount { get; private set; }
    public int CTP_nowCharaCount { get; private set; }
    public int CTP_deleteCharaCount { get; private set; }

    /// <summary>
    /// Stays true until Start's offline pass has run, so a resume arriving earlier does not run the
    /// calculation a second time.
    /// </summary>
    bool firstOpen = true;

    private void Awake()
    {
        this.nowCharaCount = 0;

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }

        this.maxAutoCharaCount = this.maxAutoCharaCount_default;

        // Slot order here is the order in which setLoadingChara and setSaveLoadingChara fill free
        // slots.
        foreach (Transform child in this.waitingPosPerent.transform)
        {
            this.waitings.Add(child.gameObject.GetComponent<waitingPos>());
            this.waitingsPos.Add(child.gameObject.transform.position);
        }
        this.charaPool.setObjectPool(this.chara, this.charaPool.gameObject);
        setMaxAutoCharaCount(dataManager.instance.saveObj.tableCount);

        // Builds the owned and unowned ID lists before the first ID draw.
        nowHasOrNotHasDirection();
    }

    IEnumerator Start()
    {
        // Must finish first, because everything below reads the CTP_ counts it sets.
        yield return StartCoroutine(closeToOpenAppCountCharaEatFoodPlayItemCount());

        firstOpen = false;

        // Offline removals are taken from the saved counts before those characters are spawned.
        if (this.CTP_deleteCharaCount > 0 && dataManager.instance.saveObj.hasCharaField.Count > 0)
        {
            bool logicError = CTP_nowCharaCount <= this.CTP_deleteCharaCount;

            // When removals meet or exceed the saved total, every saved entry is dropped.
            if (logicError)
            {
                dataManager.instance.saveObj.hasCharaField.Clear();
            }
            else
            {
                // Otherwise removals come off entries in key order until used up: with {0:3, 5:2}
                // and 4 to remove, entry 0 goes to 0 and entry 5 to 1. Entries left at 0 stay in
                // the dictionary and spawn nothing.
                int correctionValue = this.CTP_deleteCharaCount;

                // The keys are copied so that values can be written while the loop runs.
                List<int> keys = new List<int>(dataManager.instance.saveObj.hasCharaField.Keys);

                foreach (int _charaID in keys)
                {
                    if (dataManager.instance.saveObj.hasCharaField[_charaID] > 0)
                    {
                        int removeCount = dataManager.instance.saveObj.hasCharaField[_charaID];

                        if (correctionValue < removeCount)
                        {
                            removeCount = correctionValue;
                        }

                        dataManager.instance.saveObj.hasCharaField[_charaID] -= removeCount;
                        correctionValue -= removeCount;
                    }

                    if (correctionValue <= 0)
                    {
                        break;
                    }
                }
            }
        }

        // Waits one frame before spawning.
        yield return null;

        if (dataManager.instance.saveObj.hasCharaField.Count > 0)
        {
            // Saved characters come back with their stored IDs and without changing the saved
            // counts.
            foreach (KeyValuePair<int, int> pair in dataManager.instance.saveObj.hasCharaField)
            {
                this.setSaveLoadingChara(pair.Value, pair.Key);
            }
        }

        // Offline arrivals get freshly drawn IDs through setChara, which also records them.
        this.setLoadingChara(this.CTP_addCharaCount);

        StartCoroutine(setFoodManager.load());

        StartCoroutine(fieldItemPosManager.load());

        // A first launch adds five characters; before the first story is finished, the field is
        // topped up to five.
        if (dataManager.instance.isFirstAcessApp)
        {
            this.setLoadingChara(5);
        }
        else
        {
            if (!dataManager.instance.saveObj.finishFirstStory)
            {
                if (this.nowCharaCount < 5)
                {
                    this.setLoadingChara(5 - this.nowCharaCount);
                }
            }
        }

        // An empty field starts the auto-spawn loop.
        if (this.nowCharaCount == 0)
        {
            this.autoSpownChara();
        }
    }

    void OnApplicationPause(bool isPause)
    {
        // Runs the offline pass again on every resume, but only after Start has done it once.
        bool isLoad = !isPause && !firstOpen;

        if (isLoad)
        {
            load();
        }
    }

    void load()
    {
        StartCoroutine(_load());
    }

    IEnumerator _load()
    {
        yield return StartCoroutine(closeToOpenAppCountCharaEatFoodPlayItemCount());
        StartCoroutine(setFoodManager.load());
        StartCoroutine(fieldItemPosManager.load());

        // Removals come from waiting slots first, last slot first, and then from active children
        // of this object. charaDecrement keeps nowCharaCount and the saved counts in step.
        if (CTP_deleteCharaCount > 0)
        {
            int correctionValue = this.CTP_deleteCharaCount;

            for (int i = this.waitings.Count - 1; i >= 0; i--)
            {
                // A negative ID means the slot held no character, and that slot does not count
                // toward the removals.
                int _charaID = this.waitings[i].destroyChara();

                if (_charaID >= 0)
                {
                    this.charaDecrement(_charaID);
                    correctionValue--;
                }

                if (correctionValue <= 0)
                {
                    break;
                }
            }

            if (correctionValue > 0)
            {
                foreach (Transform child in this.gameObject.transform)
                {
                    if (!child.gameObject.activeInHierarchy)
                    {
                        continue;
                    }

                    chara _chara = child.gameObject.GetComponent<chara>();
                    _chara.destroyChara();
                    this.charaDecrement(_chara.CharaID);
                    correctionValue--;

                    if (correctionValue <= 0)
                    {
                        break;
                    }
                }
            }
        }

        // Characters flagged startDestroy are removed if anything arrived, food was eaten, or the
        // absence was longer than EatTime.
        bool charaMove = CTP_addCharaCount > 0
            || CTP_eatFoodCount > 0
            || gameManager.instance.closeToOpenSeconds > instance.EatTime;

        if (charaMove)
        {
            foreach (Transform child in this.gameObject.transform)
            {
                if (!child.gameObject.activeInHierarchy)
                {
                    continue;
                }

                chara _chara = child.gameObject.GetComponent<chara>();

                if (_chara.startDestroy)
                {
                    _chara.destroyChara();
                }
            }
        }

        this.setLoadingChara(CTP_addCharaCount);

        // Cleared so that the same arrivals are not applied again.
        CTP_addCharaCount = 0;
    }

    public List<int> getHasCharaID()
    {
        return setFoodManager.getHasCharaID();
    }

    IEnumerator closeToOpenAppCountCharaEatFoodPlayItemCount()
    {
        int maybeEatFoodCount = 0;
        int maybeCharaCount = 0;

        CTP_addCharaCount = 0;
        CTP_eatFoodCount = 0;
        CTP_playItemCount = 0;
        CTP_nowCharaCount = 0;
        CTP_deleteCharaCount = 0;

        if (dataManager.instance.saveObj.hasCharaField.Count > 0)
        {
            foreach (int num in dataManager.instance.saveObj.hasCharaField.Values)
            {
                CTP_nowCharaCount += num;
            }
        }

        // The absence is derived only when it is not already set. The stored close time is a
        // DateTime binary value held as a string, and it is cleared after use so the same absence
        // is counted once.
        if (gameManager.instance.closeToOpenSeconds == 0)
        {
            if (dataManager.instance.systemSaveObj.closeAppTime != string.Empty)
            {
                string closeTime = dataManager.instance.systemSaveObj.closeAppTime;
                System.DateTime lastClose = System.DateTime.FromBinary(System.Convert.ToInt64(closeTime));
                gameManager.instance.closeToOpenSeconds = (int)System.Math.Floor((System.DateTime.Now - lastClose).TotalSeconds);
                dataManager.instance.systemSaveObj.closeAppTime = string.Empty;
            }
        }

        // Both operands are ints, so the division truncates: (3600 − 600) / 300 = 10 arrivals.
        // Short absences give 0 or less, which is clamped to 0 below.
        maybeCharaCount = UnityEngine.Mathf.FloorToInt((gameManager.instance.closeToOpenSeconds - loadAutoCharaStartSpownTime) / loadAutoCharaSpownTime);

        if (maybeCharaCount < 0)
        {
            maybeCharaCount = 0;
        }

        // Food is eaten only if some was held and the absence exceeded eatTime. The cap is one
        // food per saved or arriving character and no more than was held: 3 saved plus 10 arriving
        // with 5 food gives 5.
        if (dataManager.instance.saveObj.beforeHasFoodCount > 0 && gameManager.instance.closeToOpenSeconds > this.eatTime)
        {
            maybeEatFoodCount = UnityEngine.Mathf.Clamp(CTP_nowCharaCount + maybeCharaCount, 0, dataManager.instance.saveObj.beforeHasFoodCount);

            if (maybeEatFoodCount > 0)
            {
                // When no characters were saved, the arrival start delay is taken off the eating
                // time.
                int _loadAutoCharaStartSpownTime = CTP_nowCharaCount == 0 ? loadAutoCharaStartSpownTime : 0;

                // One food per eatTime seconds, capped: 3600 s at eatTime 60 gives 60, which is
                // clamped to 5.
                CTP_eatFoodCount = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.FloorToInt((gameManager.instance.closeToOpenSeconds - _loadAutoCharaStartSpownTime) / this.eatTime), 0, maybeEatFoodCount);

                if (dataManager.instance.saveObj.hasItemPos.Count > 0)
                {
                    // Items played use eatTime + playTime per round under the same cap, and only
                    // when item positions were saved.
                    CTP_playItemCount = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.FloorToInt((gameManager.instance.closeToOpenSeconds - _loadAutoCharaStartSpownTime) / (this.eatTime + this.playTime)), 0, maybeEatFoodCount);
                }
            }

            // Saved plus arriving minus eaten, capped at maxAutoCharaCount, then made relative to
            // the saved count: 3 + 10 − 5 = 8 under a cap of 16 gives 8 − 3 = 5 to add. A negative
            // result becomes a removal count: 10 saved, 0 arriving and 5 eaten give −5, so 5 are
            // removed.
            CTP_addCharaCount = UnityEngine.Mathf.Clamp(CTP_nowCharaCount + maybeCharaCount - CTP_eatFoodCount, -100, this.maxAutoCharaCount);
            CTP_addCharaCount -= CTP_nowCharaCount;

            if (CTP_addCharaCount < 0)
            {
                CTP_deleteCharaCount = CTP_addCharaCount * -1;
                CTP_addCharaCount = 0;
            }
        }

        // If nothing was eaten, arrivals are recomputed against the room left under the cap,
        // replacing the value above: 3 saved, 10 arriving and a cap of 16 give 10. If the field is
        // already over the cap, the clamp's upper bound is negative, and the result is forced to
        // 0.
        if (maybeCharaCount > 0 && CTP_eatFoodCount == 0)
        {
            CTP_addCharaCount = UnityEngine.Mathf.Clamp(maybeCharaCount, 0, this.maxAutoCharaCount - CTP_nowCharaCount);

            if (CTP_addCharaCount < 0)
            {
                CTP_addCharaCount = 0;
            }
        }

        // Completes in the same frame; the coroutine form only lets callers wait on it.
        yield break;
    }

    /// <summary>
    /// Spawns maxCount characters with newly drawn IDs, filling free waiting slots first and then
    /// placing the rest at random points, where they start moving. A character with isFocus set is
    /// not bound to its slot and does not count toward maxCount. A maxCount of 0 or less does
    /// nothing.
    /// </summary>
    void setLoadingChara(int maxCount)
    {
        if (maxCount <= 0)
        {
            return;
        }

        int setCount = 0;
        chara _chara = null;

        for (int i = 0; i < this.waitings.Count; i++)
        {
            // A null charaID marks a free slot.
            if (this.waitings[i].charaID == null)
            {
                _chara = setChara(waitingsPos[i]);

                if (!_chara.isFocus)
                {
                    this.waitings[i].loadingInit(_chara.gameObject);
                    this.waitings[i].chara = _chara.gameObject;
                    this.waitings[i].charaID = _chara.MyID;
                    setCount++;
                }
            }

            if (setCount == maxCount)
            {
                break;
            }
        }

        if (setCount >= maxCount)
        {
            return;
        }

        // The remainder spawns within x −4.5..24 and y 3..21.
        for (int i = setCount; i < maxCount; i++)
        {
            this.setCharaSaveLoadCurrent.x = UnityEngine.Random.Range(-4.5f, 24f);
            this.setCharaSaveLoadCurrent.y = UnityEngine.Random.Range(3f, 21f);
            _chara = setChara(setCharaSaveLoadCurrent);
            _chara.autoMove();
        }
    }

    /// <summary>
    /// Raises nowCharaCount, takes an object from charaPool and assigns it an ID. Passing −1 draws
    /// the ID through chooseNewCharaID, which also records it. A caller passing an ID has already
    /// drawn it, as outSideSpownChara does.
    /// </summary>
    chara setChara(Vector2 pos, int charaIDKey = -1, bool isNewChara = false)
    {
        this.nowCharaCount++;

        if (charaIDKey == -1)
        {
            chooseCharaID chosen = this.chooseNewCharaID();
            charaIDKey = chosen.charaID;
            isNewChara = chosen.isNew;
        }

        GameObject setObject = this.charaPool.GetInstance();

        setObject.transform.position = pos;

        chara newSetObject = setObject.GetComponent<chara>();

        newSetObject.setCharaID(charaIDKey);

        // A newly acquired ID gets the marker icon as a child of the character.
        if (isNewChara)
        {
            GameObject icon = Instantiate(newCharaIcon, newCharaIcon.transform.position, Quaternion.identity);
            icon.transform.SetParent(setObject.transform, false);
        }

        // Every spawn counts toward the chara goal, and IDs above 0 also count toward the reaChara
        // goal.
        dataManager.instance.checkLevelUp(levelDataGoal.chara, 1, true);

        if (charaIDKey > 0)
        {
            dataManager.instance.checkLevelUp(levelDataGoal.reaChara, 1, true);
        }

        return newSetObject;
    }

    /// <summary>
    /// Same slot-then-random placement as setLoadingChara, but for a known ID and over x −3..29, y
    /// 3..25. Start uses it to respawn saved characters.
    /// </summary>
    public void setSaveLoadingChara(int maxCount, int charaID)
    {
        if (maxCount <= 0)
        {
            return;
        }

        int setCount = 0;
        chara _chara = null;

        for (int i = 0; i < this.waitings.Count; i++)
        {
            if (this.waitings[i].charaID == null)
            {
                _chara = this.setCharaSaveLoad(waitingsPos[i], charaID);

                if (!_chara.isFocus)
                {
                    this.waitings[i].loadingInit(_chara.gameObject);
                    this.waitings[i].chara = _chara.gameObject;
                    this.waitings[i].charaID = _chara.MyID;
                    setCount++;
                }
            }

            if (setCount == maxCount)
            {
                break;
            }
        }

        if (setCount >= maxCount)
        {
            return;
        }

        for (int i = setCount; i < maxCount; i++)
        {
            this.setCharaSaveLoadCurrent.x = UnityEngine.Random.Range(-3f, 29f);
            this.setCharaSaveLoadCurrent.y = UnityEngine.Random.Range(3f, 25f);
            _chara = this.setCharaSaveLoad(setCharaSaveLoadCurrent, charaID);
            _chara.autoMove();
        }
    }

    /// <summary>
    /// Unlike setChara, this draws no ID, leaves the saved counts alone and checks no level goals.
    /// </summary>
    public chara setCharaSaveLoad(Vector2 pos, int charaIDKey)
    {
        this.nowCharaCount++;

        GameObject setObject = this.charaPool.GetInstance();

        setObject.transform.position = pos;

        chara newSetObject = setObject.GetComponent<chara>();

        newSetObject.setCharaID(charaIDKey);

        return newSetObject;
    }

    /// <summary>
    /// Each call adds one to the total character count, and the second-story pop-up fires on the
    /// call where the total equals the threshold. The drawn ID goes to addItemData, which reports
    /// whether it is new, and its saved field count is incremented, starting at 1 for an absent
    /// entry.
    /// </summary>
    public chooseCharaID chooseNewCharaID()
    {
        dataManager.instance.saveObj.totalCharaCount++;

        if (!dataManager.instance.saveObj.showSecondStory)
        {
            if (dataManager.instance.saveObj.totalCharaCount == gameManager.instance.SecondStoryOpenCharaCount)
            {
                gameManager.instance.uCanWatchSecondStoryPopUp();
            }
        }
        this.chosenChara.charaID = this.getNewCharaID();
        this.chosenChara.isNew = dataManager.instance.addItemData(contentsType.chara, this.chosenChara.charaID);

        if (this.chosenChara.isNew)
        {
            soundManager.instance.PlaySe("new_osumousan", soundManger_clipState.SE);
        }

        if (dataManager.instance.saveObj.hasCharaField.ContainsKey(this.chosenChara.charaID))
        {
            dataManager.instance.saveObj.hasCharaField[this.chosenChara.charaID]++;
        }
        else
        {
            dataManager.instance.saveObj.hasCharaField[this.chosenChara.charaID] = 1;
        }

        return this.chosenChara;
    }

    /// <summary>
    /// Returns 0 unless more than one placeable ID exists. While either add-chara timer is above 0:
    /// within 7 of a timer's start, nothing is drawn and neverShowReacharaFlyer is set; otherwise
    /// the core algorithm runs if appearanceRate is below 39, or if a timer is below 4 with the
    /// flag set. Still 0 after that, a 15-in-43 chance picks any owned ID. With no timer running,
    /// lottery values 71..87 (17 of 138) call the core algorithm.
    /// </summary>
    public int getNewCharaID()
    {
        int newCharaID = 0;

        if (dataManager.instance.saveObj.setPositionCanDoCharaID.Count > 1)
        {
            int appearanceRate = this.choseRandomCountForChara();

            int lottery = Random.Range(0, 138);

            if (dataManager.instance.systemSaveObj.freeAddCharaTime > 0 || dataManager.instance.systemSaveObj.buyAddCharaTime > 0)
            {
                if (dataManager.instance.systemSaveObj.freeAddCharaTime > gameManager.instance.StartFreeAddCharaTime - 7
                    || dataManager.instance.systemSaveObj.buyAddCharaTime > gameManager.instance.StartBuyAddCharaTime + dataManager.instance.saveObj.roomAddFlyerTime - 7)
                {
                    neverShowReacharaFlyer = true;
                }
                else if (appearanceRate < 39
                    || (dataManager.instance.systemSaveObj.freeAddCharaTime < 4 && this.neverShowReacharaFlyer)
                    || (dataManager.instance.systemSaveObj.buyAddCharaTime < 4 && this.neverShowReacharaFlyer))
                {
                    newCharaID = this.charaIDAlgorithmCore();

                    this.neverShowReacharaFlyer = false;
                }

                if (newCharaID == 0 && this.charaIDAlgorithmCore_nowHasChara.Count > 1)
                {
                    int lottery2 = Random.Range(0, 43);

                    if (15 > lottery2)
                    {
                        newCharaID = charaIDAlgorithmCore_nowHasChara[UnityEngine.Random.Range(0, charaIDAlgorithmCore_nowHasChara.Count)];
                    }
                }
            }
            else
            {
                if (lottery > 70 && lottery < 88)
                {
                    newCharaID = this.charaIDAlgorithmCore();
                }
            }
        }

        return newCharaID;
    }

    /// <summary>
    /// The upper bound drops by 7 per table: tableCount 5 gives a draw of 0..65, which makes
    /// appearanceRate below 39 more likely.
    /// </summary>
    int choseRandomCountForChara()
    {
        int maxLottery = 101;
        maxLottery -= dataManager.instance.saveObj.tableCount * 7;

        return UnityEngine.Random.Range(0, maxLottery);
    }

    int charaIDAlgorithmCore()
    {
        int charaID = 0;

        int lottery = UnityEngine.Random.Range(0, 151);

        // The cached lists are rebuilt when their combined size differs from the placeable list's
        // size, or after the last draw picked an unowned ID.
        if (charaIDAlgorithmCore_nowHasChara.Count + charaIDAlgorithmCore_notHasChara.Count != dataManager.instance.saveObj.setPositionCanDoCharaID.Count || charaIDAlgorithmCore_nextNeedCheck)
        {
            nowHasOrNotHasDirection();
            charaIDAlgorithmCore_nextNeedCheck = false;
        }

        // && binds tighter than ||. An owned ID is drawn when the lottery lands in 11..139 with
        // more than one owned ID, when fewer than 3 owned draws came in a row with more than one
        // owned ID, or when no unowned ID is left.
        if (lottery > 10 && lottery < 140 && charaIDAlgorithmCore_nowHasChara.Count > 1 || (charaIDAlgorithmCore_nowHasChara.Count > 1 && waitForNextCharaInterval < 3) || charaIDAlgorithmCore_notHasChara.Count == 0)
        {
            // The range starts at 1, so index 0 of the owned list is never drawn here.
            charaID = this.charaIDAlgorithmCore_nowHasChara[UnityEngine.Random.Range(1, charaIDAlgorithmCore_nowHasChara.Count)];
            waitForNextCharaInterval++;
        }
        else
        {
            charaID = this.charaIDAlgorithmCore_notHasChara[UnityEngine.Random.Range(0, charaIDAlgorithmCore_notHasChara.Count)];
            charaIDAlgorithmCore_nextNeedCheck = true;
            waitForNextCharaInterval = 0;
        }

        return charaID;
    }

    void nowHasOrNotHasDirection()
    {
        // Owned IDs are hasChara's keys; unowned IDs are the placeable IDs minus those.
        charaIDAlgorithmCore_nowHasChara = new List<int>(dataManager.instance.saveObj.hasChara.Keys);
        charaIDAlgorithmCore_notHasChara = new List<int>(dataManager.instance.saveObj.setPositionCanDoCharaID);

        charaIDAlgorithmCore_notHasChara.RemoveAll(charaIDAlgorithmCore_nowHasChara.Contains);
    }

    /// <summary>
    /// Without a position, the spawn point is a viewport point just above the top edge (y 1.02) at
    /// x 0.3..1.1, converted to world space and clamped into edgeColPos. The ID is drawn here and
    /// passed into setChara so it is drawn once. The caller receives that ID and whether it is new.
    /// </summary>
    public chooseCharaID outSideSpownChara(Vector2? pos = null)
    {
        var outSideEdgeSpownPos = Vector2.zero;

        if (pos == null)
        {
            Vector3 newPos = Vector3.zero;

            newPos.x = UnityEngine.Random.Range(0.3f, 1.1f);
            newPos.y = 1.02f;

            newPos = Camera.main.ViewportToWorldPoint(newPos);

            outSideEdgeSpownPos.x = UnityEngine.Mathf.Clamp(newPos.x, edgeColPos[3], edgeColPos[1]);
            outSideEdgeSpownPos.y = UnityEngine.Mathf.Clamp(newPos.y, edgeColPos[2], edgeColPos[0]);
        }

        chooseCharaID _chooseCharaID = this.chooseNewCharaID();
        chara _chara = this.setChara(pos == null ? outSideEdgeSpownPos : pos.Value, _chooseCharaID.charaID, _chooseCharaID.isNew);

        _chara.autoMove();

        return _chooseCharaID;
    }

    public void autoSpownChara()
    {
        // Starts a run only when the field is below maxAutoCharaCount_field and no run has spawned
        // yet.
        if (this.nowCharaCount < this.maxAutoCharaCount_field && autoSpownCount == 0)
        {
            StartCoroutine(_autoSpownChara());
        }
    }

    IEnumerator _autoSpownChara()
    {
        yield return new WaitForSeconds(this.autoCharaStartSpownTime);

        WaitForSeconds autoSpownTime = new WaitForSeconds(this.autoCharaSpownTime);

        while (true)
        {
            // The count rises before the check, so a run spawns exactly maxAutoCharaCount_field
            // characters: with 3, counts 1 to 3 spawn, and count 4 resets to 0 and ends the run.
            this.autoSpownCount++;

            if (autoSpownCount > this.maxAutoCharaCount_field)
            {
                this.autoSpownCount = 0;
                yield break;
            }

            this.outSideSpownChara();

            yield return autoSpownTime;
        }
    }

    /// <summary>
    /// Always lowers nowCharaCount. The saved count for the ID drops, and its entry is removed at
    /// 0. An ID with no saved entry returns before the empty-field check, so only a recorded ID
    /// restarts auto-spawn and shows the noOsumousan tutorial.
    /// </summary>
    public void charaDecrement(int _charaID)
    {

        this.nowCharaCount--;

        if (!dataManager.instance.saveObj.hasCharaField.ContainsKey(_charaID))
        {
            return;
        }

        dataManager.instance.saveObj.hasCharaField[_charaID]--;

        if (dataManager.instance.saveObj.hasCharaField[_charaID] <= 0)
        {
            dataManager.instance.saveObj.hasCharaField.Remove(_charaID);
        }

        if (this.nowCharaCount == 0)
        {
            this.autoSpownChara();
            gameManager.instance.tutorial(tutorialType.noOsumousan);
        }
    }

    /// <summary>
    /// True once 15 or fewer slots are left: a maximum of 50 with 36 present leaves 14.
    /// </summary>
    public bool isSoonMaxChara()
    {
        int freeSlots = this.maxCharaCount - this.nowCharaCount;

        return freeSlots <= 15;
    }
    public bool isCharaMax()
    {
        return this.maxCharaCount <= this.nowCharaCount;
    }

    /// <summary>
    /// Each table adds 2 to the offline cap: 3 tables with a default of 10 give 16.
    /// </summary>
    public void setMaxAutoCharaCount(int count)
    {
        maxAutoCharaCount = count * 2 + maxAutoCharaCount_default;
    }

    /// <summary>
    /// Adds every character ID the item allows to the placeable list, skipping IDs already there.
    /// </summary>
    public void setPositionToChara(int itemID)
    {
        var canCharaIDList = dataManager.instance.itemState.param[itemID].playCharaID;
        foreach (int charaID in canCharaIDList)
        {
            if (!dataManager.instance.saveObj.setPositionCanDoCharaID.Contains(charaID))
            {
                dataManager.instance.saveObj.setPositionCanDoCharaID.Add(charaID);
            }
        }
    }

    /// <summary>
    /// Removes the item's IDs from the placeable list, except the ID equal to
    /// charaState.param[0].sprite, which always stays.
    /// </summary>
    public void removePositionToChara(int itemID)
    {
        var canCharaIDList = dataManager.instance.itemState.param[itemID].playCharaID;
        foreach (int charaID in canCharaIDList)
        {
            if (charaID == dataManager.instance.charaState.param[0].sprite)
            {
                continue;
            }

            if (dataManager.instance.saveObj.setPositionCanDoCharaID.Contains(charaID))
            {
                dataManager.instance.saveObj.setPositionCanDoCharaID.Remove(charaID);
            }            
        }
    }

    /// <summary>
    /// Calls action at once and then every waitTime seconds until the coroutine is stopped; the
    /// wait object is created once and reused.
    /// </summary>
    public IEnumerator loop(float waitTime, UnityEngine.Events.UnityAction action)
    {
        WaitForSeconds wait = new WaitForSeconds(waitTime);

        while (true)
        {
            action();
            yield return wait;
        }
    }

    /// <summary>
    /// Calls action once after waitTime. It runs on whichever component starts it, and that
    /// component can stop it.
    /// </summary>
    public IEnumerator delay(float waitTime, UnityEngine.Events.UnityAction action)
    {
        yield return new WaitForSeconds(waitTime);

        action();
    }

    /// <summary>
    /// Result of an ID draw, where isNew is what addItemData reported for the ID.
    /// </summary>
    public struct chooseCharaID
    {
        public bool isNew;
        public int charaID;
    }
}
