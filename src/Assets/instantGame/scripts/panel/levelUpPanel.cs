/*
 * Builds and drives a horizontally scrolling level-up panel from the rows of
 * dataManager.instance.levelState.param. In those rows, each run of goal rows is closed by a
 * complete row, and each run fills the small-goal slots of one LevelIcons entry. Awake lays out
 * every icon once and finds the current level's icon (lastWrapIndex) and its first row
 * (startLevelAry); levelUpEvent advances both when a level is finished. levelStateEvent forces the
 * panel open, locks scrolling and plays a clear animation through clearState, which later closes
 * the panel itself unless the player scrolled. isAnime, shared by these paths, blocks closing and
 * the static clear state while an animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class levelUpPanel : menuPanel
{
    [SerializeField] private GameObject parent;
    [SerializeField] private levelUpMenuContents[] LevelIcons;
    [SerializeField] private Text nowCountTxt;
    [SerializeField] private Text totalCountTxt;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private levelUpPopUp levelUpPopUp;
    /// <summary>
    /// Index into LevelIcons of the level in progress, equal to the number of complete rows whose
    /// level the saved level has reached.
    /// </summary>
    private int lastWrapIndex = 0;
    /// <summary>
    /// Index into levelState.param of the first goal row of the level in progress; the rows from
    /// here up to the next complete row map in order onto LevelIcons[lastWrapIndex].contetns.
    /// </summary>
    private int startLevelAry = 0;
    /// <summary>
    /// True while a clear animation is pending or playing; close() does nothing and updateTxtCount
    /// skips the static clear state while it is set.
    /// </summary>
    private bool isAnime = false;
    /// <summary>
    /// Page that was open when levelStateEvent forced the level panel open; it is reopened after
    /// the automatic close and reset to empty afterwards.
    /// </summary>
    private panelName currentPanel = panelName.empty;
    /// <summary>
    /// Shared buffer: each user empties it after building its string, and setSmallGoalTxt appends
    /// without clearing first, so it must be empty on entry.
    /// </summary>
    private System.Text.StringBuilder sb = new System.Text.StringBuilder();
    private Vector3 scrollRectContentsOriginalPos = Vector3.zero;
    private Coroutine closeWaitCorutine = null;
    /// <summary>
    /// Width of one icon's share of the scroll content, content width divided by icon count; e.g.
    /// 3000 wide with 10 icons gives 300.
    /// </summary>
    private float oneWrapSize;

    public override void Awake ()
    {
        base.Awake ();

        totalCountTxt.text = LevelIcons.Length.ToString();

        // Walks every row once: goal rows fill the next slot of the current icon, and each
        // complete row finishes that icon and moves on to the next.
        int tmpContetnsIndex = 0;
        int tmpLevelUpIconIAry = 0;
        bool isFront = false;
        for (int i = 0; i < dataManager.instance.levelState.param.Count; i++) {

            levelDataGoal type = dataManager.instance.levelState.param [i].goal;

            if (type == levelDataGoal.complete) {
                
                // Hides the slots this level did not use, since a level may have fewer goals than
                // the icon has slots.
                for (int n = tmpContetnsIndex; n < LevelIcons [tmpLevelUpIconIAry].contetns.Length; n++) {
                    LevelIcons [tmpLevelUpIconIAry].contetns [n].inner.SetActive (false);
                }

                // Splits the level number into two digit sprites; e.g. 12 gives tens 1 and ones 2,
                // and 7 gives tens 0 and ones 7.
                int nowLevel = tmpLevelUpIconIAry + 1;
                int tmpTen = 0;
                int tmpOne = 0;
                if (nowLevel >= 10) {
                    tmpTen = nowLevel / 10;
                    tmpOne = nowLevel - tmpTen * 10;
                } else {
                    tmpOne = nowLevel;
                }

                LevelIcons [tmpLevelUpIconIAry].numSprite [0].sprite = fieldSean.instance.numSprite [tmpTen];
                LevelIcons [tmpLevelUpIconIAry].numSprite [1].sprite = fieldSean.instance.numSprite [tmpOne];

                // Icons start hidden; myOnEnable and iconsOpen show them when the panel opens.
                LevelIcons [tmpLevelUpIconIAry].gameObject.SetActive (false);
                for (int n = 0; n < LevelIcons [tmpLevelUpIconIAry].completeTxt.Length; n++) {
                    // Reward labels come from the complete row's own release and release_count
                    // arrays; a reward with no text gets a null label.
                    string txt = getCompleteTxt (dataManager.instance.levelState.param [i].release [n], dataManager.instance.levelState.param [i].release_count [n]);
                    if (txt != string.Empty) {
                        LevelIcons [tmpLevelUpIconIAry].completeTxt [n].text = txt;
                    } else {
                        LevelIcons [tmpLevelUpIconIAry].completeTxt [n].text = null;
                    }
                }
                    
                tmpContetnsIndex = 0;
                tmpLevelUpIconIAry++;

                // Until the front is found, each complete row whose level the saved level has
                // reached moves startLevelAry past it and counts one more finished icon; the
                // complete row whose level is one above the saved level sets isFront, so goal rows
                // after it show "?" and get no progress.
                if (isFront == false) {
                    // NOTE: dataManager.instance.levelState.param[i].levelはあくまで, i番目の目標の達成範囲を示す
                    if (dataManager.instance.saveObj.nowLevel >= dataManager.instance.levelState.param [i].level) {
                        startLevelAry = i + 1;
                        lastWrapIndex++;
                    } else if ((dataManager.instance.saveObj.nowLevel + 1) == dataManager.instance.levelState.param [i].level) {
                        isFront = true;
                    }
                }
                continue;
            }

            // Goal rows before isFront is set get their real target count; later ones get "?".
            contentsDefaultLoad (LevelIcons [tmpLevelUpIconIAry].contetns [tmpContetnsIndex], dataManager.instance.levelState.param [i], (isFront == false));

            if (isFront == false) {
                updateTxtCount (LevelIcons [tmpLevelUpIconIAry].contetns [tmpContetnsIndex], dataManager.instance.levelState.param [i], i);
            }
            tmpContetnsIndex++;
        }

        nowCountTxt.text = dataManager.instance.saveObj.nowLevel.ToString();

        //最終目標以外の時は, イベントを繰り返しで
        if (dataManager.instance.saveObj.nowLevel < LevelIcons.Length) {
            gameManager.instance.levelUpEvent.AddListener(levelUpEvent);
            gameManager.instance.levelStateEvent.AddListener(levelStateEvent);
        }

        // Stored so scrollToPos can reset the content to this origin before each offset.
        scrollRectContentsOriginalPos = scrollRect.content.transform.localPosition;
        oneWrapSize = (scrollRect.content.sizeDelta.x / LevelIcons.Length);
    }

    public void myOnEnable ()
    {
        // Activates a window of three icons around the current one, shifted inward at either end;
        // e.g. with 10 icons, index 0 shows 0 to 2 and index 9 shows 7 to 9. The rest appear one
        // per frame through iconsOpen.
        int start = lastWrapIndex - 1;
        int end = lastWrapIndex + 1;
        if (lastWrapIndex == 0) {
            start = 0;
            end++;
        } else if(lastWrapIndex >= LevelIcons.Length - 1){
            start--;
            end = LevelIcons.Length - 1;
        }

        for (int i = start; i <= end; i++) {
            LevelIcons[i].gameObject.SetActive (true);
        }

        //今のアイコンだけ数字取得
        int tmpContetnsIndex = 0;
        bool isFront = false;
        // Refreshes remaining counts for the current level's block only, stopping after its
        // complete row; once every level is done there is no current block.
        if (lastWrapIndex < LevelIcons.Length) {
            for (int i = startLevelAry; i < dataManager.instance.levelState.param.Count; i++) {
                if (isFront) {
                    break;
                }

                if (dataManager.instance.levelState.param [i].goal == levelDataGoal.complete) {
                    
                    isFront = true;
                    continue;
                }

                updateTxtCount (LevelIcons [lastWrapIndex].contetns [tmpContetnsIndex], dataManager.instance.levelState.param [i], i);
                tmpContetnsIndex++;
            }
        }

        scrollToPos (lastWrapIndex);
        StartCoroutine (iconsOpen ());
    }

    public void myOnDisable ()
    {
        // Cancels a pending automatic close so it cannot fire after the panel is hidden, and
        // undoes the scroll lock and animation flag set by levelStateEvent.
        if(closeWaitCorutine != null)StopCoroutine(closeWaitCorutine);
        isAnime = false;
        scrollRect.horizontal = true;

        for (int i = 0; i < LevelIcons.Length; i++) {
            LevelIcons[i].gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Turns on one icon per frame rather than all at once.
    /// </summary>
    private IEnumerator iconsOpen ()
    {
        for (int i = 0; i < LevelIcons.Length; i++) {
            LevelIcons[i].gameObject.SetActive (true);
            yield return null;
        }
    }

    public void scrollToPos (int index)
    {
        // Resets to the stored origin first so offsets do not accumulate. Index 0 keeps the
        // origin; a middle index shifts left by index widths minus 18, e.g. 300-wide icons at
        // index 3 shift by 882; the last index or beyond snaps to the right end.
        scrollRect.content.transform.localPosition = scrollRectContentsOriginalPos;

        if (index > 0 && index < LevelIcons.Length - 1) {
            //中央にする
            scrollRect.content.transform.localPosition -= new Vector3 ((oneWrapSize * index) - 18, 0, 0);
        } else if (index >= LevelIcons.Length - 1) {
            //右端にする
            scrollRect.horizontalNormalizedPosition = 1;
        }
    }

    private void updateTxtCount (levelUpMenuPanelIcon script, status_level.Param content, int index)
    {
        //すでに完クリ済みだった時
        if (script.completeObj.activeInHierarchy) {
            return;
        }

        string num = string.Empty;
        int goalCount = dataManager.instance.levelState.param [index].count;
        // Progress is read per goal type from levelGoalCount, defaulting to 0 when that type has
        // no entry yet.
        int nowSaveCount = dataManager.instance.saveObj.levelGoalCount.ContainsKey ((int)content.goal) ? dataManager.instance.saveObj.levelGoalCount [(int)content.goal] : 0;
        // A slot counts as done when saved progress meets the target or its level is already
        // passed; otherwise the remaining count is shown, e.g. target 5 with 2 saved shows 3.
        if (nowSaveCount >= goalCount || dataManager.instance.levelState.param[index].level <= dataManager.instance.saveObj.nowLevel) {
            num = 0.ToString ();
            // While an animation runs, clearState plays the clear effect instead.
            if (!isAnime) {
                script.showSateClearSmallGoal ();
            }
        } else {
            num = (content.count - nowSaveCount).ToString ();
        }
            
        script.howCountTxt.text = num;
    }

    public void clearState (levelUpMenuPanelIcon script, status_level.Param content, int index)
    {
        // Blocks close() until the clear animation finishes.
        isAnime = true;
        	
        script.howCountTxt.text = 0.ToString ();
        scrollToPos (lastWrapIndex);
        script.showClearSmallGoal ();
        script.finishEvent.AddListener (() => {
            // Removes itself so the handler runs once per animation.
            script.finishEvent.RemoveAllListeners ();

            isAnime = false;
            scrollRect.horizontal = true;

            //ここで, スクロールが動いてないかチェック
            float beforeScroll = scrollRect.horizontalNormalizedPosition;
            closeWaitCorutine = StartCoroutine (fieldSean.instance.delay (2.0f, () => {
                if (beforeScroll != scrollRect.horizontalNormalizedPosition || currentPanel == panelName.level) {
                    currentPanel = panelName.empty;
                    return;
                }

                // Read before close() because close() shows the pop-up and resets showLevelUpStory
                // to -1; the previous page is reopened only when a pop-up was pending at this
                // point.
                int levelUpStory = dataManager.instance.saveObj.showLevelUpStory;
                close ();
                if (currentPanel != panelName.empty && levelUpStory != -1) {
                    this.animateMenuPanels.show (currentPanel);
                }
                currentPanel = panelName.empty;
            }));
        });
    }
        
    //小目標セットの間
    public void contentsDefaultLoad (levelUpMenuPanelIcon script, status_level.Param content, bool isNotComplete = true)
    {
        setSmallGoalTxt (script, content, isNotComplete);

        // Fills each reward label from release, hiding labels whose reward type has no text; money
        // uses thousands separators, e.g. 12345 becomes "12,345" before the coin suffix.
        for (int i = 0; i < script.clearTxt.Length; i++) {
            
            string txt = string.Empty;
            switch(content.release[i]) {
            case levelDataGoal.item:
                txt = "新しいアイテム";
                break;
            case levelDataGoal.table:
                txt = "新しいテーブル";
                break;
            case levelDataGoal.food:
                txt = "新しいたべもの";
                break;
            case levelDataGoal.field:
                txt = "フィールド拡張";
                break;
            case levelDataGoal.room:
                txt = "新しい部屋";
                break;
            case levelDataGoal.money:
                sb.Length = 0;
                sb.AppendFormat ("{0:#,0}", content.release_count [i]);
                sb.Append ("コイン");
                txt = sb.ToString ();
                sb.Length = 0;
                break;
            }

            if (txt == string.Empty) {
                script.clearTxt [i].gameObject.SetActive (false);
            } else {
                script.clearTxt [i].text = txt;
            }
        }

        // Shows the full target for reached levels and "?" for later ones; updateTxtCount later
        // replaces it with the remaining count.
        if (isNotComplete) {
            script.howCountTxt.text = content.count.ToString ();
        } else {
            script.howCountTxt.text = "?";
        }
    }

    private void setSmallGoalTxt (levelUpMenuPanelIcon script, status_level.Param content, bool isNotComplete = true)
    {
        // Builds the instruction as the target count, or "?", followed by a goal-specific suffix;
        // a goal type with no case yields just the number and leaves the sprite and label
        // unchanged.
        if (isNotComplete) {
            sb.Append (content.count);
        } else {
            sb.Append ("?");
        }
			
        switch (content.goal) {
        case levelDataGoal.chara:
            script.ItemSprite.sprite = fieldSean.instance.defaultCharaIdle;
            script.whoTxt.text = "お相撲さん";
            sb.Append ("人集めよう！");
            break;
        case levelDataGoal.food:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [0];
            script.whoTxt.text = "りょうり";
            sb.Append ("皿提供しよう！");
            break;
        case levelDataGoal.reaChara:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [1];
            script.whoTxt.text = "レアキャラ";
            sb.Append ("人集めよう！");
            break;
        case levelDataGoal.item:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [2];
            script.whoTxt.text = "アイテム";
            sb.Append ("個購入しよう！");
            break;
        case levelDataGoal.table:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [3];
            script.whoTxt.text = "テーブル";
            sb.Append ("個設置しよう！");
            break;
        case levelDataGoal.story:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [4];
            script.whoTxt.text = "ストーリー";
            sb.Append ("つ観よう！");
            break;
        case levelDataGoal.field:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [5];
            script.whoTxt.text = "敷地";
            sb.Append ("つ拡張しよう！");
            break;
        case levelDataGoal.room:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [6];
            script.whoTxt.text = "新しい部屋";
            sb.Append ("つ購入しよう！");
            break;
        case levelDataGoal.flyer:
            script.ItemSprite.sprite = fieldSean.instance.levelPanelSprite [7];
            script.whoTxt.text = "チラシ";
            sb.Append ("回配ろう！");
            break;
        }

        script.howTxt.text = sb.ToString ();
        sb.Length = 0;
    }


    //報酬セットの間 for panel
    private string getCompleteTxt (levelDataGoal content, int value)
    {
        // Same reward texts as contentsDefaultLoad plus story; unlisted types return an empty
        // string, which Awake turns into a null label.
        string txt = string.Empty;
        switch (content) {
        case levelDataGoal.item:
            txt = "新しいアイテム";
            break;
        case levelDataGoal.table:
            txt = "新しいテーブル";
            break;
        case levelDataGoal.food:
            txt = "新しいたべもの";
            break;
        case levelDataGoal.field:
            txt = "フィールド拡張";
            break;
        case levelDataGoal.room:
            txt = "新しい部屋";
            break;
        case levelDataGoal.story:
            txt = "新しいストーリー";
            break;
        case levelDataGoal.money:
            sb.Length = 0;
            sb.AppendFormat ("{0:#,0}", value);
            sb.Append ("コイン");
            txt = sb.ToString ();
            sb.Length = 0;
            break;
        }
        return txt;
    }

    ///////////////////////////////////////////////////
    //ここから, 一回限りのイベント

    public void levelStateEvent (levelDataGoal type, int index)
    {
        // Handles only events whose goal type matches the row at index.
        if (dataManager.instance.levelState.param [index].goal != type) {
            return;
        }
        isAnime = true;
        // Remembers the open page so clearState can return to it after closing.
        currentPanel = animateMenuPanels.nowOpenPage;
        animateMenuPanels.show (panelName.level);
        scrollRect.horizontal = false;

        //カウントの位置を調べる. 
        int tmpContetnsIndex = 0;
        // The slot is found by position within the current block: the first row of the matching
        // type from startLevelAry decides which slot animates, and reaching a complete row first
        // means the type is not in this level.
        for (int i = startLevelAry; i < dataManager.instance.levelState.param.Count; i++) {
            if (dataManager.instance.levelState.param [i].goal == levelDataGoal.complete) {
                return;
            }
            if (dataManager.instance.levelState.param [i].goal == type) {
                clearState (LevelIcons [lastWrapIndex].contetns [tmpContetnsIndex], dataManager.instance.levelState.param [i], i);
                break;
            }
            tmpContetnsIndex++;
        }
    }

    public void showLevelUpPopUp ()
    {
        // -1 means no pop-up is pending; resetting it after init makes each pop-up show once.
        if (dataManager.instance.saveObj.showLevelUpStory == -1) {
            return;
        }
        levelUpPopUp.init (dataManager.instance.saveObj.showLevelUpStory);
        dataManager.instance.saveObj.showLevelUpStory = -1;
    }


    ///////////////////////////////////////////////////
    //以下, 触る必要無し

    private void levelUpEvent (levelUpState type, int completeIndex)
    {
        // On standby or complete, records the finished row's index as the pending pop-up, moves to
        // the next icon and rewrites that icon's goal texts with real counts instead of "?"; its
        // remaining counts are filled in by updateTxtCount on the next myOnEnable.
        nowCountTxt.text = dataManager.instance.saveObj.nowLevel.ToString();

        if (type == levelUpState.standby || type == levelUpState.complete) {
            dataManager.instance.saveObj.showLevelUpStory = completeIndex;
            lastWrapIndex++;

            if (lastWrapIndex < LevelIcons.Length) {
                startLevelAry = completeIndex + 1;
                int tmpContetnsIndex = 0;
                for (int i = startLevelAry; i < dataManager.instance.levelState.param.Count; i++) {
                    if (dataManager.instance.levelState.param [i].goal == levelDataGoal.complete) {
                        return;
                    }
                    setSmallGoalTxt (LevelIcons [lastWrapIndex].contetns [tmpContetnsIndex], dataManager.instance.levelState.param [i]);
                    tmpContetnsIndex++;
                }
            }
        }
    }

    public override void close ()
    {
        // Ignored while animating; otherwise any pending level-up pop-up is shown before the base
        // close runs.
        if (isAnime)return;
        
        showLevelUpPopUp ();

        base.close ();
    }
}
