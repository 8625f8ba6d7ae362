/*
 * Drives a shop panel of coin packs whose buttons hand purchases to IAPManager and whose labels
 * come from the store's item names and prices. Awake links each content to ClickBuyBtn and
 * subscribes IAPEvent, so Awake must run before any store event reaches the panel. Enabling the
 * panel fills labels and coin counts through showContentTxt unless the device is offline. A click
 * disables all buttons until an updateUI event for that item, or for an empty name, turns them
 * back on. MyCoin caches each pack's coin count parsed from its store name, which getCoin serves
 * to callers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
public class buyCoinPanel : menuPanel
{
    [SerializeField] private buyCoinContent[] buyCoinContents;

    /// <summary>
    /// Coin count per content index; 0 means not yet parsed, which lets showContentTxt fill each
    /// entry once.
    /// </summary>
    private int[] MyCoin;

    /// <summary>
    /// Maps content index to IAP key; every loop indexes this by content index, so buyCoinContents
    /// may hold at most three entries.
    /// </summary>
    int[] myIAPKeys = new int[] { (int)IAPType.initCoin1, (int)IAPType.initCoin2, (int)IAPType.initCoin3 };

    /// <summary>
    /// Matches every non-digit, so Replace keeps only the digits of a name.
    /// </summary>
    Regex regexInt = new Regex(@"[^0-9]");
    public override void Awake()
    {
        base.Awake();
        MyCoin = new int[buyCoinContents.Length];

        for (int i = 0; i < buyCoinContents.Length; i++)
        {
            // The content reports this index back to ClickBuyBtn.
            buyCoinContents[i].myID = i;
            MyCoin[i] = 0;
            buyCoinContents[i].btnClickAction = ClickBuyBtn;//delegate
        }

        IAPManager.instance.IAPEvent.AddListener(IAPEvent);
    }

    void OnEnable()
    {
        // Offline, only an alert is shown and the labels are not refreshed.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NativeMessenger.ShowAlert("インターネットに接続できません。", () =>
            {
                return;
            });
            return;
        }
        showContentTxt();
    }
    void ClickBuyBtn(int id)
    {
        //もうアイテムが設定（購入対象）されていて、nullではないか
        if (IAPManager.instance.isItemCanUse(gameManager.instance.BuyItemsIAP[myIAPKeys[id]]) || MyCoin[id] != 0)
        {
            // Buttons stay disabled until IAPEvent gets updateUI for this item.
            IAPManager.instance.IAPClickBuyBtnEvent.Invoke(myIAPKeys[id]);
            btnAllInteractable(false);
        }
        nowLoadingSetActive(true, id);
    }

    void IAPEvent(IAPType type, string itemName)
    {
        if (type == IAPType.initFail)
        {
            nowLoadingSetActive(true);
        }
        // Every other event type stops here; initFail has already shown loading on all contents.
        if (type != IAPType.updateUI) { return; }

        int id = itemNameCombertToMyKey(itemName);
        // An empty name still re-enables all buttons; its id is -1, so the per-content call only
        // logs an error.
        if (itemName == string.Empty || id >= 0)
        {
            nowLoadingSetActive(false, id);
            btnAllInteractable(true);
        }
    }

    //コンテンツ、価格に表示する文字の表示
    void showContentTxt()
    {
        for (int i = 0; i < buyCoinContents.Length; i++)
        {
            //IAPのIDを取ってくる
            int myKey = myIAPKeys[i];

            //もうアイテムが設定（購入対象）されていて、nullではないか
            if (!IAPManager.instance.isItemCanUse(gameManager.instance.BuyItemsIAP[myKey]))
            {
                // Items the store cannot use yet keep loading visible and their button disabled.
                nowLoadingSetActive(true, i);
            }
            else
            {
                nowLoadingSetActive(false, i);
            }

            // Skips contents already parsed, and all contents while the store lists are null.
            if (MyCoin[i] > 0 || IAPManager.instance.itemNames == null || IAPManager.instance.itemPrices == null) { continue; }//同じ表示何回もいらんやん
            //もうアイテムが設定（購入対象）されていて、nullではないか
            if (IAPManager.instance.itemNames[myKey] != string.Empty && IAPManager.instance.itemPrices[myKey] != string.Empty)
            {
                // For a name "100 coins (x)" the digits give 100; a name with digits inside the
                // parentheses would join them, and a name with no digits makes Int32.Parse throw.
                MyCoin[i] = combertIAPString(IAPManager.instance.itemNames[myKey]);
                buyCoinContents[i].gameObject.SetActive(true);
                //「100本」のname->「100」
                string[] stringSeparators = new string[] { "(", "（" };
                string[] result;

                // Cuts at the first half- or full-width parenthesis, so "100 coins (x)" shows "100
                // coins ".
                result = IAPManager.instance.itemNames[myKey].Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                var itemTxt = result[0];
                buyCoinContents[i].itemNameTxt.text = itemTxt;
                buyCoinContents[i].itemPriceTxt.text = IAPManager.instance.itemPrices[myKey];

            }
            else
            {
                // Items with no name or price are hidden.
                buyCoinContents[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns -1 for an empty or unknown name; a known item returns 0 until showContentTxt has
    /// parsed it.
    /// </summary>
    public int getCoin(string itemName)
    {
        if (itemName == string.Empty)
        {
            Debug.LogError("itemNameが空だよ");
            return -1;
        }
        else
        {
            int key = itemNameCombertToMyKey(itemName);
            if (key >= 0)
            {
                return MyCoin[key];
            }
            else
            {
                Debug.LogError("gameManager.instance.BuyItemsIAP内にitemNameに合うものが無いよ");
                return -1;
            }
        }
    }

    int itemNameCombertToMyKey(string itemName)
    {
        if (itemName == string.Empty)
        {
            Debug.LogError("itemNameが空だよ");
            return -1;
        }
        // Compares against the store IDs held for this panel's keys and returns the content index,
        // or -1.
        for (int i = 0; i < buyCoinContents.Length; i++)
        {
            if (itemName == gameManager.instance.BuyItemsIAP[myIAPKeys[i]])
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Shows loading and disables the button on every content.
    /// </summary>
    void nowLoadingSetActive(bool isShow)
    {
        for (int i = 0; i < buyCoinContents.Length; i++)
        {
            nowLoadingSetActive(true, i);
        }
    }
    void nowLoadingSetActive(bool isShow, int buyCoinContentScriptKey)
    {
        if (buyCoinContentScriptKey < 0 || buyCoinContentScriptKey > buyCoinContents.Length)
        {
            Debug.LogError("そんなkeyはないよ");
            return;
        }

        // Loading and button state are always opposite: shown loading means no clicks.
        buyCoinContents[buyCoinContentScriptKey].loading.SetActive(isShow);
        buyCoinContents[buyCoinContentScriptKey].btn.interactable = !isShow;
    }

    void btnAllInteractable(bool isActive)
    {
        for (int i = 0; i < buyCoinContents.Length; i++)
        {
            buyCoinContents[i].btn.interactable = isActive;
        }
    }
    int combertIAPString(string txt)
    {
        return Int32.Parse(regexInt.Replace(txt, String.Empty));
    }

}
