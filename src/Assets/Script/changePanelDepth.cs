/*
 * Two overlapping panels swap depth: either button sends one wrapper to the back, and nowPanel
 * tracks which one is in front so the next click swaps again.
 */
using UnityEngine;
using UnityEngine.UI;
public class changePanelDepth : MonoBehaviour {

    [SerializeField] GameObject wrap1;//button:chara
    [SerializeField] Button wrap1Btn;
    [SerializeField] GameObject wrap2;//button:help
    [SerializeField] Button wrap2Btn;

    private int nowPanel = (int)changePanelState.chara;


    void Awake()
    {
        wrap1Btn.onClick.AddListener(clickBtn);
        wrap2Btn.onClick.AddListener(clickBtn);
    }
    void clickBtn()
    {
        if (nowPanel == (int)changePanelState.help)
        {
            // In Unity UI the first sibling is drawn first, so it sits behind the other wrapper.
            wrap2.transform.SetAsFirstSibling();
            nowPanel = (int)changePanelState.chara;
        }
        else
        {
            wrap1.transform.SetAsFirstSibling();
            nowPanel = (int)changePanelState.help;
        }
    }
}
