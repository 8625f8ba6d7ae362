/*
 * Pages through one story. It finds the rows of dataManager.instance.mainStory.param that carry a
 * story id and shows them one at a time through the next and previous buttons. The first row goes
 * to the title contents and every later row to storyContents[0]. contentsDirection reparents
 * whichever one is needed under this object and parks the rest in the pool. Reaching the last row
 * calls back into storyBord for the back and share buttons, and a page offset drives music changes
 * for the special story.
 */
using UnityEngine;
using UnityEngine.UI;
public class storyBord_view : MonoBehaviour {
    [SerializeField]
    private float txtSpeed;
    [SerializeField]
    private storyBord_contents storyContentsTitle;
    [SerializeField]
    private storyBord_contents[] storyContents;
    [SerializeField]
    private GameObject pool;
    [SerializeField]
    private Button nextBtn;
    [SerializeField]
    private Button previousBtn;
    [SerializeField]
    private storyBord storyBord;

    private int pageCounter;
    private int maxPage;
    /// <summary>
    /// Index of the story's first row in mainStory.param, or -1 until one is found; maxPage holds
    /// the index of its last matching row.
    /// </summary>
    private int startKey = -1;
    private bool finishShow;
    private int currentContentsType;
    /// <summary>
    /// Pages moved from the first page, kept equal to pageCounter minus startKey and compared with
    /// the page counts on soundManager.
    /// </summary>
    private int ifSpecialStoryCount = 0;
    private void Awake()
    {
        nextBtn.onClick.AddListener(() => pagerBtn(1));
        previousBtn.onClick.AddListener(() => pagerBtn(-1));
    }
    public void setStoryAndShow(int storyID)
    {
        startKey = -1;
        pageCounter = 0;
        finishShow = false;
        // Every row is scanned: startKey is set by the first row whose id matches, and maxPage
        // follows each later match.
        for (var i = 0; i < dataManager.instance.mainStory.param.Count; i++)
        {
            if (storyID != dataManager.instance.mainStory.param[i].id)
            {
                continue;
            }
            if (dataManager.instance.mainStory.param[i].id == storyID){
                if(startKey == -1)
                {
                    startKey = i;
                }
                maxPage = i;
            }
            else
            {
                break;
            }
        }
        pageCounter = startKey;
        ifSpecialStoryCount = 0;
        contentsDirection(pageCounter);
    }
    private void complete()
    {
        finishShow = true;
        storyBord.backBtnShow();
        storyBord.shareBtnSetActive(true);
    }
    private void pagerBtn(int num)
    {
        pageCounter += num;
        // Going past either end restores the counter and returns without redrawing or touching the
        // music or buttons.
        if(pageCounter > maxPage)
        {
            pageCounter = maxPage;
            return;
        }
        if (pageCounter < startKey)
        {
            pageCounter = startKey;
            return;
        }
        ifSpecialStoryCount += num;
        contentsDirection(pageCounter);

        if (dataManager.instance.mainStory.param[pageCounter].id == soundManager.instance.special_bgm_story)
        {
            // For example, with change count 5 and end count 9: offset 4 stops the second BGM and
            // 5 starts "story_sound". Offset 8 starts "taiketsu" and 9 stops it again. Moving
            // backwards over these offsets fires the same calls.
            if(soundManager.instance.special_bgm_end_pageCount == ifSpecialStoryCount || soundManager.instance.special_bgm_change_pageCount - 1 == ifSpecialStoryCount)
            {
                soundManager.instance.StopBgm2();
            }
            if(soundManager.instance.special_bgm_end_pageCount - 1 == ifSpecialStoryCount)
            {
                soundManager.instance.PlayBgm2("taiketsu",soundManger_clipState.BGM);
            }
            if(soundManager.instance.special_bgm_change_pageCount == ifSpecialStoryCount)
            {
                soundManager.instance.PlayBgm2("story_sound", soundManger_clipState.BGM);
            }

        }
        // The share button is hidden one page before the end and shown again by complete on the
        // last page.
        if(pageCounter == maxPage - 1)
        {
            storyBord.shareBtnSetActive(false);
        }
        if (pageCounter == maxPage)
        {
            complete();
        }
    }
    private void contentsDirection(int pageCounter)
    {
        // -1 selects the title contents and 0 the first entry of storyContents.
        // currentContentsType starts at 0, so the first title page always triggers a reparent.
        int contentsIdx = (pageCounter == startKey) ? -1 : 0;
        if(currentContentsType != contentsIdx && transform.childCount > 0)
        {
            foreach (Transform item in gameObject.transform)
            {
                item.SetParent(pool.transform);
            }
        }


        if(contentsIdx == -1)
        {
            if(currentContentsType != contentsIdx)
            {
                storyContentsTitle.transform.SetParent(transform);
            }

            storyContentsTitle.setContents(dataManager.instance.mainStory.param[pageCounter].txt);
        }
        else
        {
            if (currentContentsType != contentsIdx)
            {
                storyContents[contentsIdx].transform.SetParent(transform);
            }
            // finishShow turns true once the last page has been reached, so pages revisited after
            // that pass true here.
            storyContents[contentsIdx].setContents(dataManager.instance.mainStory.param[pageCounter].txt,
                dataManager.instance.loadSprite(contentsType.story, dataManager.instance.mainStory.param[pageCounter].imgName),
                dataManager.instance.mainStory.param[pageCounter].who,
                dataManager.instance.mainStory.param[pageCounter].balloonType,
                txtSpeed,
                finishShow
            );
        }
        currentContentsType = contentsIdx;
    }

}
