/*
 * Runs the info panel: review, share and information links, toggles for BGM, SE and comments, and
 * two optional banners. The toggles keep local flags. OnEnable reloads these flags from
 * soundManager and commentManager each time the panel opens, so the icons match; clicks push the
 * new state back. The Start coroutine first loads bannerInfo and stops if that fails. It then
 * loads each banner sprite and wires a banner's click only when its sprite loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class infoPanel : menuPanel
{
    //--- btn
    [SerializeField] private Button appStoreUrlBtn;
    [SerializeField] private Button shareBtn;
    [SerializeField] private Button InfoBtn;
    [SerializeField] private Button banner1Btn;
    [SerializeField] private Button banner2Btn;

    //--- render
    [SerializeField] private Image banner1Render;
    [SerializeField] private Image banner2Render;
    /// <summary>
    /// Indexed by btnIdx, while controlBtnSprite is indexed by spriteIdx, so the inspector order
    /// must follow both enums.
    /// </summary>
    [SerializeField] private Image[] controlBtnRender;

    //--- control
    [SerializeField] Button[] controlBtn;
    [SerializeField] Sprite[] controlBtnSprite;

    enum btnIdx
    {
        BGM,
        SE,
        COMMENT,
    }
    enum spriteIdx
    {
        on_sound,
        off_sound,
        on_comment,
        off_comment,
    }

    /// <summary>
    /// Local copies of the manager settings, refreshed by OnEnable and flipped by the toggle
    /// clicks.
    /// </summary>
    bool onBgm = true;
    bool onSe = true;
    bool onCommnet = true;

    //bannerManager
    bannerInfo info;

    public override void Awake()
    {
        base.Awake();

        appStoreUrlBtn.onClick.AddListener(() =>
        {
            gameManager.instance.hyoukaChoser();
        });
        shareBtn.onClick.AddListener(() =>
        {
            gameManager.instance.socialShareChoser();
        });
        InfoBtn.onClick.AddListener(() =>
        {
            Application.OpenURL(gameManager.instance.InfomationUrl);
		});
		//control
		controlBtn[(int)btnIdx.BGM].onClick.AddListener(clickBgmBtn);
		controlBtn[(int)btnIdx.SE].onClick.AddListener(clickSeBtn);
		controlBtn[(int)btnIdx.COMMENT].onClick.AddListener(clickCommentBtn);
	}

    //bg /se /comment 取って　前回の値に従って画像表示
    void OnEnable()
    {
        onSe = soundManager.instance.onSe;
        onBgm = soundManager.instance.onBgm;
        changeBtnSprite(btnIdx.BGM, onBgm);
        changeBtnSprite(btnIdx.SE, onSe);

        onCommnet = commentManager.instance.onComment;
        changeBtnSprite(btnIdx.COMMENT, onCommnet);
    }
    IEnumerator Start()
    {
        // Filled by the loader's callback; stays null if loading fails.
        bannerInfo info = null;
        yield return StartCoroutine(assetLoader.instance.load<bannerInfo>("banner", "bannerInfo", (bannerInfo a) =>
        {
            info = a;
        }));
        if (info != null)
        {
            this.info = info;
        }
        else
        {
            yield break;
        }

        Sprite s1 = null;
        yield return StartCoroutine(
            assetLoader.instance.load<Sprite>("banner", "bunner1", (Sprite a) =>
            {
                s1 = a;
            })
            );
        if (s1 != null)
        {
            banner1Render.sprite = s1;
            banner1Btn.onClick.AddListener(clickBanner1);
        }

        Sprite s2 = null;
        yield return StartCoroutine(
            assetLoader.instance.load<Sprite>("banner", "bunner2", (Sprite a) =>
            {
                s2 = a;
            })
            );
        if (s2 != null)
        {
            banner2Render.sprite = s2;
            banner2Btn.onClick.AddListener(clickBanner2);
        }
    }

    /// <summary>
    /// Both sound toggles pass both flags, so soundManager always receives the complete BGM and SE
    /// state.
    /// </summary>
    void clickBgmBtn()
    {
        onBgm = !onBgm;
        snapShotDirection(onSe,onBgm);
    }
    void clickSeBtn()
    {
        onSe = !onSe;
        snapShotDirection(onSe, onBgm);
    }
    void clickCommentBtn()
    {
        onCommnet = !onCommnet;
        commentDirection(onCommnet);
    }
    void commentDirection(bool onComment)
    {
        changeBtnSprite(btnIdx.COMMENT, onComment);
        commentManager.instance.setActive(onComment);
    }
    void snapShotDirection(bool onSe,bool onBgm)
    {
        changeBtnSprite(btnIdx.BGM, onBgm);
        changeBtnSprite(btnIdx.SE, onSe);
        soundManager.instance.snapShotDirection(onSe, onBgm);
    }
    /// <summary>
    /// BGM and SE share the sound sprites; for example, COMMENT switched off uses off_comment,
    /// index 3.
    /// </summary>
    void changeBtnSprite(btnIdx btn,bool isShow)
    {
        int btnKey = (int)btn;
        int spriteKey = 0;
        switch (btn)
        {
            case btnIdx.BGM:
            case btnIdx.SE:
                spriteKey = isShow == true ? (int)spriteIdx.on_sound : (int)spriteIdx.off_sound;
                break;
            case btnIdx.COMMENT:
                spriteKey = isShow == true ? (int)spriteIdx.on_comment : (int)spriteIdx.off_comment;
                break;
        }
        if (isShow)
        {
            controlBtnRender[btnKey].sprite = controlBtnSprite[spriteKey];
        }
        else
        {
            controlBtnRender[btnKey].sprite = controlBtnSprite[spriteKey];
        }
    }

    void clickBanner1()
    {
        if (info == null) { return; }
        // Opens the Android URL from the loaded bannerInfo.
        Application.OpenURL(info.url1_Android);
    }
    void clickBanner2()
    {
        if (info == null) { return; }
        Application.OpenURL(info.url2_Android);
    }
}
