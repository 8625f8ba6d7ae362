/*
 * Lists character icons, revealing owned ones and marking new ones with a badge. Awake binds each
 * icon to a character entry and subscribes to newEvent; OnEnable reveals owned characters from the
 * save data. Clicking an icon opens the popup and, if that character is still new, raises newEvent
 * with false, which returns to newIconEvent to clear the flag and remove the badge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class charaPanel : menuPanel {
  
    [SerializeField] protected createCharaPopUp popUp;
    public menuPanelIcons[] charaPrefab;
    public Text getCharaCount;
    public Text totalCharaCount;


    public override void Awake()
    {
        base.Awake();
        totalCharaCount.text = charaPrefab.Length.ToString();

        for (int i = 0; i < charaPrefab.Length; i++)
        {
            // Icons past the number of character entries get no ID, sprite or click listener.
            if (i < dataManager.instance.charaState.param.Count)
            {
                // The ID is the sprite index, which the popup and save data also use.
                charaPrefab[i].myID = dataManager.instance.charaState.param[i].sprite;
                charaPrefab[i].ItemSprite.sprite = dataManager.instance.loadSprite(contentsType.chara, dataManager.instance.charaSprite.chara[dataManager.instance.charaState.param[i].sprite].idleImgName);
                charaPrefab[i].tapIcon.AddListener(clickIcon);
            }
        }
        gameManager.instance.newEvent.AddListener(newIconEvent);
    }

    void OnEnable() {
        getCharaCount.text = dataManager.instance.saveObj.hasChara.Count.ToString();
        foreach (int key in dataManager.instance.saveObj.hasChara.Keys)
        {
            if (charaPrefab[key].item.activeInHierarchy)
            {
                return;
            }

            charaPrefab[key].item.SetActive(true);
            charaPrefab[key].btn.interactable = true;
            // A true value in hasChara marks a character not yet viewed, so it gets a "new" badge.
            if (dataManager.instance.saveObj.hasChara[key])
            {
                GameObject newicon = Instantiate(fieldSean.instance.newIconPanel, fieldSean.instance.newIconPanel.transform.position, Quaternion.identity) as GameObject;
                newicon.transform.SetParent(charaPrefab[key].gameObject.transform, false);
            }
        }
        // Collects garbage and unloads sprites after the icons are set up.
        System.GC.Collect();
        dataManager.instance.unloadSprite();
    }
    void newIconEvent(contentsType type, int id, bool isShow)
    {
        if (type != contentsType.chara) { return; }
        if (isShow)
        {
            GameObject newicon = Instantiate(fieldSean.instance.newIconPanel, fieldSean.instance.newIconPanel.transform.position, Quaternion.identity) as GameObject;
            newicon.transform.SetParent(charaPrefab[id].gameObject.transform, false);
            charaPrefab[id].item.SetActive(true);
            charaPrefab[id].btn.interactable = true;
            getCharaCount.text = dataManager.instance.saveObj.hasChara.Count.ToString();
        }
        else
        {
            // Clearing the flag keeps the badge from being recreated the next time the panel is
            // enabled.
            dataManager.instance.saveObj.hasChara[id] = false;
            foreach (Transform child in charaPrefab[id].gameObject.transform)
            {
                // Only children tagged "new" are badges; other children of the icon stay.
                if (child.tag == "new")
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    //画像クリック
    void clickIcon(menuPanelIcons icon)
    {
        popUp.createContents(icon.myID);
        popUp.showContents();
        if (dataManager.instance.saveObj.hasChara[icon.myID])
        {
            // Routed through the shared event so every listener, including this panel's
            // newIconEvent, sees the badge cleared.
            gameManager.instance.newEvent.Invoke(contentsType.chara, icon.myID, false);
        }
    }
}
