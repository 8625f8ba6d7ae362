/*
 * Presents the tutorial's picture pages and comment messages. Awake hides the background,
 * subscribes to the tutorial event and requests the first story if it is unfinished, and Start
 * resumes later steps from save data. On finishFirstStory it builds the resource path, hooks
 * nextBtn and shows one tutorial_state row per click; when rows run out it shows comment row 0.
 * Other steps show comment_tutorial rows 1 to 5 through commentManager, and setItem for the
 * cushion also requests endTutorial.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using System;

public class tutorialControler : MonoBehaviour
{
    [SerializeField]
    Sprite[] sprites;
    [SerializeField]
    GameObject bgObj;
    [SerializeField]
    Button nextBtn;
    [SerializeField]
    Text txtRdr_big;
    [SerializeField]
    Text txtRdr;
    [SerializeField]
    Image imgRdr;
    [SerializeField]
    comment_tutorial comment;
    [SerializeField]
    tutorial_state tutorial_state;

    private int cushionId = 0;
    /// <summary>
    /// Starts at 0 on each load, unlike tutorialManager's counter, which is seeded from the save.
    /// </summary>
    private int noGohan = 0;

    /// <summary>
    /// Marker in the sheet data meaning no image or no text for that cell.
    /// </summary>
    static readonly string stringInit = "_STRING_INT";
    static readonly string resouceChidePath = "tutorial";

    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Starts at -1 so the first pager(1) shows row 0.
    /// </summary>
    int pageCounter = -1;
    string currentImgName = string.Empty;
    /// <summary>
    /// Built once on finishFirstStory and prefixed to every loadResouce name.
    /// </summary>
    string resoucePath = string.Empty;

    void Awake()
    {
        bgObj.SetActive(false);

        gameManager.instance.tutorialEvent.AddListener(tutorialEvent);

        if (!dataManager.instance.saveObj.finishFirstStory)
            gameManager.instance.tutorial(tutorialType.firstAccessApp);
    }

    void Start()
    {
        if (!dataManager.instance.saveObj.finishFirstStory)
            return;

        // The cushion missing from itemSituation, or marked hidden, replays the noGohan step; a
        // known cushion that isn't placed replays setItem, which also requests endTutorial.
        if (!dataManager.instance.saveObj.itemSituation.ContainsKey(cushionId) ||
            (dataManager.instance.saveObj.itemSituation.ContainsKey(cushionId) &&
            (int)dataManager.instance.saveObj.itemSituation[cushionId] == (int)saveDataType.itemSituationType.hidden))
            tutorialEvent(tutorialType.noGohan, cushionId);
        else if(!dataManager.instance.saveObj.hasItemPos.ContainsValue(cushionId))
            tutorialEvent(tutorialType.setItem, cushionId);
    }

    private void tutorialEvent(tutorialType type, int itemID = 0)
    {
        switch (type)
        {
            case tutorialType.firstAccessApp:
                if (dataManager.instance.saveObj.finishFirstStory)
                    break;

                // ストーリー再生
                gameManager.instance.showStory(storyID: 0);
                googleAnalytics.startTutorial();
                break;

            case tutorialType.finishFirstStory:
                if (dataManager.instance.saveObj.finishFirstStory)
                    break;

                dataManager.instance.saveObj.finishFirstStory = true;

                // Builds the other-contents root plus "/tutorial"; resetting Length lets
                // loadResouce reuse the builder.
                sb.Append(dataManager.instance.resoucePath[(int)contentsType.other]);
                sb.Append("/");
                sb.Append(resouceChidePath);
                resoucePath = sb.ToString();
                sb.Length = 0;

                nextBtn.onClick.AddListener(clickBtn);

                // With no page data the object is destroyed, though bgObj is still activated on
                // this frame.
                if (tutorial_state != null)
                    pager(1);
                else
                    Destroy(gameObject);

                bgObj.SetActive(true);
                break;

            case tutorialType.noGohan:
                noGohan++;
                // First call shows row 1, second shows row 2, later calls show nothing.
                if (noGohan == 1)
                {
                    setTxts(comment.param[1]);
                }
                else if (noGohan == 2)
                {
                    setTxts(comment.param[2]);
                }
                break;

            case tutorialType.buyItem:
                if (itemID == cushionId)
                    setTxts(comment.param[3]);
                break;

            case tutorialType.setItem:
                if (itemID == cushionId)
                {
                    // Rows 4 and 5 are queued back to back before endTutorial is requested.
                    setTxts(comment.param[4]);
                    setTxts(comment.param[5]);
                    gameManager.instance.tutorial(tutorialType.endTutorial);
                }
                break;
        }
    }

    void clickBtn()
    {
        pager(1);
    }
    void pager(int addCount)
    {
        pageCounter += addCount;
        combert(pageCounter);
    }

    void combert(int idx)
    {
        // Once idx passes the last row, every later pager call ends up in endContents.
        if (tutorial_state.param.Count > idx)
        {
            var txt = tutorial_state.param[idx].commentChara;
            var imgName = tutorial_state.param[idx].commentImg;
            showContents(imgName, txt);
        }
        else
            endContents();
    }

    void showContents(string imgName, string txt)
    {
        bool isBottomBox = false;
        // A page with an image uses the small bottom text box; one without uses the big box and
        // clears the image.
        if (imgName != stringInit)
        {
            // The sprite reloads only when the name changes, and UnloadUnusedAssets then frees the
            // one it replaced.
            if (currentImgName != imgName)
            {
                currentImgName = imgName;
                imgRdr.sprite = loadResouce<Sprite>(imgName);
                Resources.UnloadUnusedAssets();
            }

            isBottomBox = true;
        }
        else
        {
            imgRdr.sprite = null;
        }

        txtRdr.gameObject.SetActive(isBottomBox);
        txtRdr_big.gameObject.SetActive(!isBottomBox);

        if (isBottomBox)
        {
            if (txt == stringInit)
                txtRdr.text = null;
            else
                txtRdr.text = txt;
        }
        else
        {
            if (txt == stringInit)
                txtRdr_big.text = null;
            else
                txtRdr_big.text = txt;
        }
    }

    void endContents()
    {
        bgObj.SetActive(false);
        setTxts(comment.param[0]);
    }

    private void endTutorial()
    {
        dataManager.instance.saveObj.hasTutorial = false;
        gameManager.instance.tutorialEvent.RemoveAllListeners();
        StartCoroutine(fieldSean.instance.delay(10.0f, () =>
        {
            commentManager.instance.loopStart();
        }));
        googleAnalytics.endTutorial();
        Destroy(gameObject);
    }

    public T loadResouce<T>(string name) where T : UnityEngine.Object
    {
        sb.Append(resoucePath);
        sb.Append("/");
        sb.Append(name);
        // Resources.Load takes paths without an extension, so ".png" is stripped; Replace acts on
        // the whole built path.
        sb.Replace(".png", string.Empty);

        T result = Resources.Load<T>(sb.ToString());
        sb.Length = 0;
        return result;
    }

    /// <summary>
    /// comment, commentChara and commentImg are parallel arrays; a commentImg of -1 means no
    /// sprite, otherwise it indexes sprites.
    /// </summary>
    void setTxts(comment_tutorial.Param content)
    {
        for (int i = 0; i < content.comment.Length; i++)
        {
            var sprite = content.commentImg[i] > -1 ?
                sprites[content.commentImg[i]] : null;

            commentManager.instance.setAndShowTxt(
                content.comment[i], content.commentChara[i], sprite);
        }
    }
}
