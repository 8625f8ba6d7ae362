/*
 * Shows a share-target chooser box and hands text plus an optional image to native Twitter,
 * Facebook or generic share sheets. Create stores a wrapper object and default text in static
 * fields and adds this component to a persistent GameObject. share and share_screenShot each build
 * the chooser under that wrapper, compose the post text into _shareContents, and subscribe
 * shareChooser to the box's click event. shareChooser picks a per-target override from
 * setDifferentContents if one matches, otherwise the common contents. The native result then
 * passes through the caller's callback and the private callback, which logs success, alerts on
 * unknown errors and tears the box down. Only one chooser can exist at a time, since
 * chooseBoxScript stays set until the private callback clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/*
 * ios android向けネイティブシェア
 */
public class shareManager : MonoBehaviour
{
    /// <summary>
    /// Common payload for every target; callback is the caller's own handler, run before the
    /// internal result handling.
    /// </summary>
    [Serializable]
    public class shareContents //各種シェアに使用する共通コンテンツ
    {
        public string txt;        //テキスト
        public string imgName;  //フォルダパスとファイル名
        public Action<social.Result> callback;    //SNS投稿時のコールバック

        public shareContents(string txt = null, string imgName = null, Action<social.Result> callback = null)
        {
            this.txt = txt;
            this.imgName = imgName;
            this.callback = callback;
        }
    }

    /// <summary>
    /// Per-target override; any number may be added, and they persist until a share finishes
    /// through the private callback.
    /// </summary>
    [Serializable]
    //シェア選択子ボックス側のロードが終わった後に再度シェアボタン押した側で実行する
    //基本動的な設定シェアボタン以外は再度呼び出さない
    public class shareDifferentContents
    {
        public shareChooseBox.shareType type;   //不完全なため、デフォルトは今のところなし。必要な場合は作りこむ
        public string txt = null;               //テキスト
        public string imgName = null;       //フォルダパスとファイル名
        public shareDifferentContents(shareChooseBox.shareType type, string txt = null, string imgName = null)
        {
            this.txt = txt;
            this.imgName = imgName;
            this.type = type;
        }
    }


    /// <summary>
    /// Static, so every instance shares these, and each Create call replaces them.
    /// </summary>
    static string _defaultTxt;          //デフォルトで投稿されるテキスト
    static GameObject _wrapObj;      //どの場所から呼び出されても大丈夫なようにラップObjを格納する

    static readonly string ERR_NO_NETWORK_MSG = "インターネットに接続できません";
    static readonly string ERR_UNKONW_MSG = "エラーが発生したので処理を中断しました";
    static readonly string ERR_SCREENSHOT_MSG = "スクリーンショットの撮影に失敗しました。\n時間をおいてお試しください。";
    static readonly string CHOOSE_SHARE_BOX_PREFAB_NAME = "chooseShareBtn";


    //他のドイツにもシェアボタンつけたいなら下のハードコーディングを直してshare(の各関数を実行しなければいいだけ
    shareChooseBox chooseBoxScript;
    /// <summary>
    /// Set only once the text is composed (or once the screenshot exists); shareChooser ignores
    /// clicks while it is null.
    /// </summary>
    shareContents _shareContents;
    List<shareDifferentContents> _shareDifferentContents = new List<shareDifferentContents>();


    /// <summary>
    /// Reused buffer for composing post text; share_screenShot reads it later, inside the
    /// screenshot callback.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// The returned component lives on its own GameObject that survives scene loads, and the
    /// wrapper object must outlive it because every chooser is parented to it.
    /// </summary>
    static public shareManager Create(GameObject wrapObj, string defaultTxt = null)
    {
        _defaultTxt = defaultTxt;
        _wrapObj = wrapObj;
        GameObject registrationObj = new GameObject("shareManager");
        DontDestroyOnLoad(registrationObj);

        return registrationObj.AddComponent<shareManager>();
    }

    /*
     * シェアボタンを押下するとこのメソッドから呼び出す
     * シェアボタン以外については変更が可能ならば動的にシェアボタンを
     * nativeで生成するが、早急に追加を行っての部分についてはコメントアウトする
     * （シェアボタンを押下し、login画面が何パターンでも出るので一旦対応しない
     * 再度開発を行う場合はshareListフォルダをベースに作る
    */
    public void share(string txt = null, string imgName = null, Action<social.Result> callback = null)
    {
        //どのＳＮＳ投稿も単独でインターネットに繋がる為事前に繋がっているかを判定する
        //繋がっていなければ以降の処理は行わない
        if (!canUseNetWork()) return;

        //BOXは1枚しかないのでオブジェクトが存在するならボタンの入力は制御する
        if (chooseBoxScript != null) return;

        //選択子箱を生成して入力を制御する
        GameObject go = dataManager.instance.loadPrefab(contentsType.empty, CHOOSE_SHARE_BOX_PREFAB_NAME);
        // Parenting with worldPositionStays false keeps the prefab's local layout under the
        // wrapper.
        go = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.SetParent(_wrapObj.transform, false);

        chooseBoxScript = go.GetComponent<shareChooseBox>();
        if (chooseBoxScript == null)
        {
            Debug.LogError("scriptがついてないよ");
            return;
        }
        // The wrapper is only shown once the box has its script; without the script the method
        // returns before this.
        _wrapObj.SetActive(true);

        //第一引数で読み込んだファイルの間にファイルがなければ、streamingpathを使う
        if (imgName != null)
            imgName = Path.Combine(Application.streamingAssetsPath, imgName);

        //第二引数でテキストのみのんシェア。指定がない場合はテンプレートを使う
        //後ろにデフォルトテキストも付随する

        sb.Length = 0;
        // Text composition: txt "A" with default "B" gives "A\nB"; a null txt gives "B"; an empty
        // default gives "A"; both missing gives an empty string.
        if (txt != null)
        {
            sb.Append(txt);
            if (!string.IsNullOrEmpty(_defaultTxt))
            {
                sb.Append("\n");
            }
        }
        if (!string.IsNullOrEmpty(_defaultTxt))
            sb.Append(_defaultTxt);

        _shareContents = new shareContents(sb.ToString(), imgName, callback);
        // The handler is attached last, so a click can only reach shareChooser after
        // _shareContents is ready.
        chooseBoxScript.clickEvent += shareChooser;
    }

    /*
     * SS機能ボタンを押下するとこのメソッドから呼び出す
     */
    public void share_screenShot(string txt = null, string imgName = null, Action<social.Result> callback = null)
    {
        if (!canUseNetWork()) return;
        if (chooseBoxScript != null) return;

        GameObject go = dataManager.instance.loadPrefab(contentsType.empty, CHOOSE_SHARE_BOX_PREFAB_NAME);
        go = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.SetParent(_wrapObj.transform, false);

        chooseBoxScript = go.GetComponent<shareChooseBox>();
        if (chooseBoxScript == null)
        {
            Debug.LogError("scriptがついてないよ");
            return;
        }

        // The box stays in its loading state until the screenshot callback runs.
        chooseBoxScript.nowLoading(true);
        _wrapObj.SetActive(true);

        social.ScreenshotMaker myScreenshotCapture = social.ScreenshotMaker.Create();

        sb.Length = 0;
        if (txt != null)
        {
            sb.Append(txt);
            if (!string.IsNullOrEmpty(_defaultTxt))
            {
                sb.Append("\n");
            }
        }
        if (!string.IsNullOrEmpty(_defaultTxt))
            sb.Append(_defaultTxt);

        // Runs after the capture finishes, reading sb at that moment. Further share calls cannot
        // reset sb in between, because chooseBoxScript is already set.
        myScreenshotCapture.OnSaveScreenShot += (imgPath) =>
         {
             //画像のパスの取得が正常に行っているか＝スクリーンショットが正常に取れているか
             //失敗した場合次のときは親に戻ってから再度行う
             if (string.IsNullOrEmpty(imgPath))
             {
                 // On a failed capture the buttons are disabled and no click handler is attached,
                 // so nothing can be shared from this box.
                 chooseBoxScript.setAllBtnIntaractive(false);
                 NativeMessenger.ShowAlert(ERR_SCREENSHOT_MSG, () => { });
             }
             else
             {
                 _shareContents = new shareContents(sb.ToString(), imgPath, callback);
                 chooseBoxScript.clickEvent += shareChooser;
             }

             chooseBoxScript.nowLoading(false);
         };
        myScreenshotCapture.GetScreenshot();
    }

    /*
     * 選択子からのイベント
     * 各ＳＮＳごとのＳＮＳ共通全体として投稿する場合にそれぞれのＳＮＳごとのシェアを行う
     */
    void shareChooser(shareChooseBox.shareType type)
    {
        // Clicks are ignored until contents exist, and network access is checked again because
        // time may have passed since the box opened.
        if (_shareContents == null) return;
        if (!canUseNetWork()) return;
        chooseBoxScript.nowLoading(true);
        // The first override whose type matches wins. If two overrides for TWITTER are added, only
        // the earlier one is used.
        if (_shareDifferentContents.Count > 0)
        {
            for (int i = 0, max = _shareDifferentContents.Count; i < max; i++)
            {
                if (type == _shareDifferentContents[i].type)
                {
                    openNativeDialog(_shareContents, _shareDifferentContents[i]);
                    return;
                }
            }
        }

        openNativeDialog(type, _shareContents);
    }

    /*
     *  各SNSシェア画面を表示する
     */
    void openNativeDialog(shareChooseBox.shareType type, shareContents contents)
    {
        switch (type)
        {
            // Any type other than TWITTER or FACEBOOK goes to the generic share sheet.
            case shareChooseBox.shareType.TWITTER:
                twitter(contents.txt, contents.imgName, contents.callback);
                break;
            case shareChooseBox.shareType.FACEBOOK:

                facebook(contents.txt, contents.imgName, contents.callback);
                break;
            default:
                other(contents.txt, contents.imgName, contents.callback);
                break;
        }
    }

    /*
     * 各SNSごとに全体で投稿するものとは異なるものをシェア投稿する場合
     */
    void openNativeDialog(shareContents contents, shareDifferentContents differentCountents)
    {
        // Text and image come from the override, but the result still goes to the callback stored
        // with the common contents.
        switch (differentCountents.type)
        {
            case shareChooseBox.shareType.TWITTER:
                twitter(differentCountents.txt, differentCountents.imgName, contents.callback);
                break;
            case shareChooseBox.shareType.FACEBOOK:
                facebook(differentCountents.txt, differentCountents.imgName, contents.callback);
                break;
            default:
                other(differentCountents.txt, differentCountents.imgName, contents.callback);
                break;
        }
    }

    /*
     * 複数SNSを押下しての時は共通だが明確にSNSごとにわけて投稿しないとかさる場合は投稿画面を呼び出して指定投稿画面を経由して投稿するようにする
     */
    public void setDifferentContents(shareChooseBox.shareType type, string txt = null, string imgName = null)
    {
        // Adds an entry only; the lookup in shareChooser returns the first match, so later
        // duplicates of a type are never used.
        _shareDifferentContents.Add(new shareDifferentContents(type, txt, imgName));
    }

    public void twitter(string txt = null, string imgName = null, Action<social.Result> callback = null)
    {
        if (!canUseNetWork()) return;
        // The native share takes the image path first and the text second, the reverse of this
        // method's parameter order.
        social.Share.Twitter(imgName, txt, (social.Result e) =>
        {
            if (callback != null)
                callback(e);
            // Runs after the caller's handler, so teardown of the chooser happens last.
            this.callback(e);
        });
    }

    public void facebook(string txt = null, string imgName = null, Action<social.Result> callback = null)
    {
        if (!canUseNetWork()) return;

        social.Share.Facebook(imgName, txt, (social.Result e) =>
        {
            if (callback != null)
                callback(e);
            this.callback(e);
        });
    }
    public void other(string txt = null, string imgName = null, Action<social.Result> callback = null)
    {
        if (!canUseNetWork()) return;

        social.Share.Global(imgName, txt, (social.Result e) =>
        {
            if (callback != null)
                callback(e);
            this.callback(e);
        });
    }


    /*
     *  Callback
     */
    void callback(social.Result result)
    {
        if (!result.IsSucceeded)
        {
            // Only an UNKNOWN error shows an alert and then falls through to the full cleanup
            // below. Any other failure, including one with a null Error, just ends the loading
            // state and keeps the box and contents so another target can be tried.
            if (result.Error != null && result.Error.Type() == social.Error.ErrorType.UNKNOWN)
            {
                NativeMessenger.ShowAlert(ERR_UNKONW_MSG, () => { });
            }
            else
            {
                chooseBoxScript.nowLoading(false);
                return;
            }
        }
        else
        {
            //この精細は外延のＳＮＳからはわかるが、投稿までは制御下に居ないために
            //キャンセルが反映された物はなくキャンセルが無条件で成功の召還となる
            //場合このプレイフォームの取得は無意味になる
            if (result.Success != null)
            {
                // Android reports a fixed "Android" label; other platforms report the success type
                // name.
                if (Application.platform == RuntimePlatform.Android)
                {
                    googleAnalytics.share("share_default", "Android");
                }
                else
                {
                    googleAnalytics.share("share_default", result.Success.Type().ToString());
                }
            }
        }
        //各成分を空にする
        //不必要になった物の処理を破棄する
        _shareContents = null;
        // Overrides are cleared here, so they apply to one completed share only.
        _shareDifferentContents.Clear();

        chooseBoxScript.destroyBox();
        chooseBoxScript = null;
    }

    /// <summary>
    /// Shows a no-network alert when returning false. It is called in share, again in shareChooser
    /// and again in each target method, so each failed check can raise its own alert.
    /// </summary>
    bool canUseNetWork()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NativeMessenger.ShowAlert(ERR_NO_NETWORK_MSG, () => { });
            return false;
        }
        return true;
    }
}
