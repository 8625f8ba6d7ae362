/*
 * Runs the tutorial's save-data progression. On start it either destroys itself when the save says
 * no tutorial is pending, or subscribes to the game manager's tutorial event and replays the step
 * that matches saved progress. Steps arrive through tutorialEvent, which updates save fields such
 * as noGohan and setCushionAfterHasChara. The noOsumousan step starts a once-per-second poll that
 * calls endTutorial when more than one character is on the field. endTutorial clears every
 * listener on the shared event, clears hasTutorial, grants the cushion item and destroys this
 * object ten seconds later.
 */
using UnityEngine;
using System.Collections;

public class tutorialManager : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprites;

    /// <summary>
    /// Item ID treated as the cushion; it is compared with itemID, granted through addItemData and
    /// looked up in hasItemPos.
    /// </summary>
    private int cushionId = 0;
    /// <summary>
    /// Seeded from saveObj.noGohan in Start and incremented before each comparison, so a saved 0
    /// runs the first noGohan step and a saved 1 runs the second.
    /// </summary>
    private int noGohan = 0;

    void Start()
    {
        if (!dataManager.instance.saveObj.hasTutorial)
        {
            // Returning right after Destroy means no listener is ever added.
            Destroy(gameObject);
            // 動かさない
            return;
        }

        gameManager.instance.tutorialEvent.AddListener(tutorialEvent);
        noGohan = dataManager.instance.saveObj.noGohan;

        // Resume order, for example: story finished and saved noGohan 1 replays noGohan, which
        // grants the cushion; noGohan 2 or more with no placed cushion goes to buyItem, which does
        // nothing here; otherwise noOsumousan starts the poll.
        if (!dataManager.instance.saveObj.finishFirstStory)
            // ゲーム開始時、ストーリー再生（tutorialControler.Awakeで再生済み）
            return;
        else if (noGohan < 2)
            tutorialEvent(tutorialType.noGohan);
        else if(!dataManager.instance.saveObj.hasItemPos.ContainsValue(cushionId))
            tutorialEvent(tutorialType.buyItem, cushionId);
        else
            tutorialEvent(tutorialType.noOsumousan);
    }

    /// <summary>
    /// itemID defaults to 0, which equals cushionId, so a call without an ID passes the cushion
    /// checks.
    /// </summary>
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
                break;

            case tutorialType.noGohan:
                // Incremented first, then compared; a third or later call changes nothing.
                noGohan++;
                if (noGohan == 1)
                {
                    // The save counter moves too, so the next launch resumes at the following
                    // step.
                    dataManager.instance.saveObj.noGohan++;
                    dataManager.instance.saveObj.finishFirstStory = true;
                }
                else if (noGohan == 2)
                {
                    dataManager.instance.addItemData(contentsType.item, cushionId);
                    dataManager.instance.saveObj.noGohan++;
                }
                break;

            case tutorialType.buyItem:
                break;

            case tutorialType.setItem:
                if (itemID == cushionId)
                {
                    // Records whether at least one character was on the field when the cushion was
                    // placed.
                    if (fieldSean.instance.nowCharaCount > 0)
                        dataManager.instance.saveObj.setCushionAfterHasChara = true;
                    else
                        dataManager.instance.saveObj.setCushionAfterHasChara = false;
                }
                break;

            case tutorialType.noOsumousan:
                if (!dataManager.instance.saveObj.setCushionAfterHasChara)
                {
                    // Setting the flag before starting the poll keeps a repeated noOsumousan event
                    // from starting a second coroutine.
                    dataManager.instance.saveObj.setCushionAfterHasChara = true;
                    StartCoroutine(emptyAfterGetOsumousan());
                }
                break;


            case tutorialType.endTutorial:
                if (!dataManager.instance.saveObj.setCushionAfterHasChara)
                    dataManager.instance.saveObj.setCushionAfterHasChara = true;
                endTutorial();
                break;
        }
    }

    private IEnumerator emptyAfterGetOsumousan()
    {
        var waitTime = new WaitForSeconds(1.0f);

        while (true)
        {
            // Requires at least two characters on the field, checked once per second.
            if (fieldSean.instance.nowCharaCount > 1)
            {
                endTutorial();
                yield break;
            }
            yield return waitTime;
        }
    }

    private void endTutorial()
    {
        // Removes every listener on the shared event, not only this object's own.
        gameManager.instance.tutorialEvent.RemoveAllListeners();
        dataManager.instance.saveObj.hasTutorial = false;
        dataManager.instance.addItemData(contentsType.item, cushionId);
        // Destroy runs inside the delayed callback, so this object stays alive for the ten
        // seconds.
        StartCoroutine(fieldSean.instance.delay(10.0f, () =>
        {
            commentManager.instance.loopStart();
            googleAnalytics.endTutorial();
                Destroy(gameObject);
        }));
    }
}
