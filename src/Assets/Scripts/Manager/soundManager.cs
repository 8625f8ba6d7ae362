/*
 * Keeps one sound manager per app that loads clip sets from four Resources folders into clips, and
 * stores the BGM and SE on/off flags in PlayerPrefs. It plays a main BGM, a second BGM layer
 * blended in with AudioMixer snapshots, an ambient effect every 60 seconds, and sound effects
 * queued over a pool of AudioSources. Clips played from the non-preload folders have their audio
 * data unloaded once they finish or are stopped. Ad events only set flags; Update applies them on
 * the next frame, muting everything without saving preferences and restoring the previous flags
 * afterwards. The snapShot array must be ordered like snapShotState, since getSnapShot indexes it
 * by the enum value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/*
 * サウンドマネージャー
 * 各シーンにあるが一回のみ使用
 * audioSourceは２パターンある
 * スポーン処理をやめて AudioSource 割ける形の起動  
*/
public class soundManager : MonoBehaviour
{
    //default名はロード周りでハードコーディングしてしまっているため
    //普通にBGM_Defaultなどのみ変えるだけでは他の箇所直さないといけないので
    //そんなことする手間を考えたら素直にここで新規でBGM名もつけて行ったほうがいいかもしれない。
    static readonly string bgmPrfx = "bgmDirection";
    /// <summary>
    /// PlayerPrefs keys; each holds 1 for on and 0 for off.
    /// </summary>
    static readonly string sePrfx = "seDirection";

    public AudioMixer Mixer;

    public AudioMixerSnapshot[] snapShot;                  //スナップショットのポジションをインデックス指定できるように
    public AudioSource bgmSource;           //bgm用音源
    public AudioSource bgmEffect;           //bgmの後ろで流れる小鳥のさえずりなどの単音のみ装飾音
    public AudioSource bgmSource2;          //bgm2のような一定の場所などで 
    public AudioSource[] seSources;                 //効果音でわ一時的に

    public string[] bgmEffectSouceName;         //bgmの後ろで流れる小鳥のさえずり群

    /// <summary>
    /// Holds the pending fade-out from StopBgm2 so PlayBgm2 can cancel it.
    /// </summary>
    Coroutine playBgm2Coroutine;    //止まりきってから対処を行う
    Coroutine playEffectCoroutine;
    /// <summary>
    /// True while the SE coroutine runs; PlaySe uses it so that only one coroutine drains seQueue.
    /// </summary>
    bool isLoopSeCorutine;
    bool stopAllSoundForAdmob;
    bool startAllSoundForAdmob;
    /// <summary>
    /// admobBgm and admobSe hold the flags as they were before an ad muted sound, so they can be
    /// restored.
    /// </summary>
    bool admobBgm;//タイムアウト前のsound管理を出来る様に
    bool admobSe;
    bool stoppedForAdmob;//広告のために止めた時だけ戻す
    string defaultBgmName = "default_forest";
    /// <summary>
    /// Index 0 is the target snapshot and index 1 the previous one; with the weights {1, 0} the
    /// mixer moves fully to index 0.
    /// </summary>
    AudioMixerSnapshot[] currentSnapshots = new AudioMixerSnapshot[2];
    float[] directionWeights = new float[2] { 1, 0 };
    string currentBgm = string.Empty;  //現在流れているbgm
    string nowPlayBgm2 = string.Empty; //bgm2．動きがないときは流れていないことにしているので
    WaitForSeconds bgmEffectWaitTime = new WaitForSeconds(60f);  //bgm装飾音の間隔
    List<AudioClip> seQueue = new List<AudioClip>();    //効果音を流す待機場所
    /// <summary>
    /// Keyed by the soundManger_clipState value cast to int; setClips replaces any earlier set for
    /// the same state.
    /// </summary>
    public Dictionary<int, audioClips> clips = new Dictionary<int, audioClips>();//効果音、bgmの格納
    //色々モードと再生中は関係ないのでクリップとして読み込まなければいいだけのはずだが・・・
    public readonly int special_bgm_story = 20;     //ストーリーモード用のbgm
    public readonly int special_bgm_end_pageCount = 33; //ストーリー伸び終わるとこの時点から、一部のbgmの時間が切り替えわる
    public readonly int special_bgm_change_pageCount = 63;   //bgmの時間が切り替わり真ん中いぶうんから継続して流れているようにする

    public static soundManager instance { get; private set; }
    public bool onBgm { get; private set; }
    public bool onSe { get; private set; }  //プレイフォーム周りの都合でpublicにしているが基本は使わない
    public void setClips(soundManger_clipState type, string folderName)
    {
        clips[(int)type] = new audioClips(folderName);
    }
    public audioClips getClips(soundManger_clipState type)
    {
        return clips[(int)type];
    }
    void Awake()
    {
        // Singleton: the first instance is kept and later ones destroy their GameObject.
        if (instance == null) instance = this;
        else if (instance != this) Destroy(gameObject);

        setClips(soundManger_clipState.SE, "sound/SE");
        setClips(soundManger_clipState.SE_PRELOAD, "sound/SE_preload");
        setClips(soundManger_clipState.BGM, "sound/BGM");
        setClips(soundManger_clipState.BGM_PRELOAD, "sound/BGM_preload");

        // A missing key means on, so first launches start with sound.
        if (PlayerPrefs.HasKey(bgmPrfx))
            onBgm = (PlayerPrefs.GetInt(bgmPrfx) == 1) ? true : false;
        else
            onBgm = true;

        if (PlayerPrefs.HasKey(sePrfx))
            onSe = (PlayerPrefs.GetInt(sePrfx) == 1) ? true : false;
        else
            onSe = true;

        // Seeds the snapshot history so the first transition has a previous snapshot to blend
        // from.
        currentSnapshots[0] = (onBgm) ? getSnapShot(snapShotState.all) : getSnapShot(snapShotState.bgm_off);
        currentBgm = defaultBgmName;
        // The flags are read before this call because getBgm returns null while BGM is off. The
        // default track is taken from the preload folder, so it is never unloaded.
        PlayBgm(defaultBgmName, soundManger_clipState.BGM_PRELOAD);
        // admobManager.instance must already exist when this Awake runs.
        admobManager.instance.admobEvent.AddListener(admobEvent);
        StartCoroutine(bgmEffectLoop());
    }

    void Start()
    {
        //起動時に拍子木を鳴らす
        PlaySe("hyoushigi", soundManger_clipState.SE);
    }

    void OnApplicationPause(bool isPause)
    {
        //開き直した時はアプリを久しぶりに起動すると拍子木の音を流す
        if (!isPause && gameManager.instance.closeToOpenSeconds > 300)
        {
            PlaySe("hyoushigi", soundManger_clipState.SE);
        }
        else if (isPause)
            StopSe("hyoushigi");
    }

    void Update()
    {
        //外部広告を挟む場合のみ立ちあがるメソッド
        if (stopAllSoundForAdmob)
        {
            // Saves the flags, then forces both off. The snapShotDirection call below therefore
            // always receives false, false.
            admobBgm = onBgm;
            admobSe = onSe;
            if (admobBgm) onBgm = false;
            if (admobSe) onSe = false;
            //本来ならば引数を処理する前に実行する
            //このメソッドはbgmを挟まない行為を行ったうえで実行しないといけない
            snapShotDirection(onSe, onBgm);
            // This flag is still true during snapShotDirection, which makes it skip writing
            // PlayerPrefs; clearing it only afterwards keeps the ad mute from being saved.
            stopAllSoundForAdmob = false;
            stoppedForAdmob = true;
        }
        if (startAllSoundForAdmob)
        {
            // Restores only if an ad mute actually happened. This restore does save to
            // PlayerPrefs, writing back the flags saved before the ad.
            if (stoppedForAdmob) snapShotDirection(admobSe, admobBgm);
            stoppedForAdmob = false;
            startAllSoundForAdmob = false;
        }
    }

    void admobEvent(admob_type type, admob_state state)
    {
        // && binds tighter than ||, so this reads as (video and left) or (banner and left); other
        // type and state pairs set no flag.
        if (type == admob_type.video && state == admob_state.leftApplication || type == admob_type.banner && state == admob_state.leftApplication)
            stopAllSoundForAdmob = true;
        else if (type == admob_type.video && state == admob_state.closed || type == admob_type.banner && state == admob_state.closed)
            startAllSoundForAdmob = true;
    }

    /*
    再生
    */
    public void Play(string name, soundManger_clipState state)
    {
        // States other than the four BGM and SE values are ignored.
        if (state == soundManger_clipState.BGM || state == soundManger_clipState.BGM_PRELOAD)
            PlayBgm(name, state);
        else if (state == soundManger_clipState.SE || state == soundManger_clipState.SE_PRELOAD)
            PlaySe(name, state);
    }

    IEnumerator bgmEffectLoop()
    {
        while (true)
        {
            yield return bgmEffectWaitTime;
            if (onBgm)
            {
                // Random.Range with ints excludes the upper bound, so any index of the name array
                // can be chosen. Passing BGM makes the clip unload after it finishes.
                PlayBgmEffect(bgmEffectSouceName[UnityEngine.Random.Range(0, bgmEffectSouceName.Length)], soundManger_clipState.BGM);
            }
        }

    }

    public void PlayBgm(string name, soundManger_clipState state)
    {
        if (bgmSource.clip != null)
        {
            // Same track name means it is already playing, so it is not restarted.
            if (bgmSource.clip.name == name)   //同じ曲であれば後はなにもしない
                return;
        }

        AudioClip clip = getBgm(name, state);
        if (clip == null) //新しく流そうとしているmp3がないものなら、流せない
            return;

        // Any track other than the default stops the ambient effect; the default keeps it.
        if (defaultBgmName != name)  //defaultBgmName（メインメニューのbgm）以外のbgmを流そうとした場合
            StopBgmEffect();

        bgmSource.Stop();
        bgmSource.clip = clip;
        bgmSource.Play();
        currentBgm = bgmSource.clip.name;
    }

    public AudioClip getBgm(string name, soundManger_clipState state)
    {
        if (!onBgm)
            return null;

        AudioClip clip = getClips(state).getSouce(name);
        if (clip == null)
        {
            // Falls back to the other BGM folder and logs which one was used. Null is returned
            // only if neither has the name.
            clip = getClips((state == soundManger_clipState.BGM) ? soundManger_clipState.BGM_PRELOAD : soundManger_clipState.BGM).getSouce(name);
            Debug.LogError((((state == soundManger_clipState.BGM) ? soundManger_clipState.BGM_PRELOAD : soundManger_clipState.BGM)).ToString() + " 用のサウンドを参照してるよ");
        }
        if (clip == null)
        {
            Debug.LogError(name + " は " + state.ToString() + " にないよ");
        }
        return clip;

    }

    public void StopBgm()
    {
        if (bgmSource.clip == null) return;

        bgmSource.Stop();

        //使用を終えたeffectは破棄する
        bgmSource.clip.UnloadAudioData();//サウンドを初期化
        // currentBgm is cleared, so turning BGM back on in snapShotDirection does not replay this
        // track.
        bgmSource.clip = null;
        currentBgm = string.Empty;
    }

    public void PlayBgm2(string name, soundManger_clipState state)
    {
        AudioClip clip = getBgm(name, state);
        if (clip == null) //呼び出したのに見つからなかった時は処理を行わない
            return;

        //stopBgm2が途中でこの処理が来たらbgm2を流さないようにして終わる
        if (playBgm2Coroutine != null)
        {
            // A pending fade-out is cancelled and its state cleared, so the requested clip is
            // assigned and started anew instead of being unloaded 3 seconds later.
            StopCoroutine(playBgm2Coroutine);
            nowPlayBgm2 = string.Empty;
            bgmSource2.clip = null;
            playBgm2Coroutine = null;
        }
        // If the same track is already on the second source, only the snapshot is re-applied.
        if (nowPlayBgm2 != name)
        {
            if (bgmSource2.clip != null)
                bgmSource2.Stop();

            bgmSource2.clip = clip;
            bgmSource2.Play();
        }

        PlayBgm2Direction(true);
        nowPlayBgm2 = name;

    }

    public void StopBgm2()
    {
        float changeSpeed = 3;
        // Fades to the `all` snapshot over 3 seconds, and the clip is only stopped and unloaded
        // once the fade has finished.
        PlayBgm2Direction(false, changeSpeed); //正常にbgmが終わるように繋げ

        playBgm2Coroutine = StartCoroutine(delay(changeSpeed, () =>
       {
           nowPlayBgm2 = string.Empty;
           if (bgmSource2.clip != null)
           {
               bgmSource2.Stop();
               bgmSource2.clip.UnloadAudioData();
           }

           bgmSource2.clip = null;
           playBgm2Coroutine = null;
       }));
    }

    void PlayBgm2Direction(bool isOn, float changeSpeed = 1)//number of seconds for transition
    {
        // The current target becomes the previous one before the new target is chosen.
        currentSnapshots[1] = currentSnapshots[0];

        if (isOn)
        {
            currentSnapshots[0] = getSnapShot(snapShotState.bgm2_on);
        }
        else
        {
            currentSnapshots[0] = getSnapShot(snapShotState.all);
        }

        Mixer.TransitionToSnapshots(currentSnapshots, directionWeights, changeSpeed);
    }

    public void PlayBgmEffect(string name, soundManger_clipState state)
    {
        AudioClip clip = getBgm(name, state);
        // Returns early when BGM is off, when the clip is missing, or when the same clip is
        // already assigned.
        if (bgmEffect.clip == clip || clip == null) return;  //同じクリップが流れているときはそれを維持する 

        // Cancels the unload timer of the previous effect so it cannot clear the new clip.
        if (playEffectCoroutine != null)
            StopCoroutine(playEffectCoroutine);

        bgmEffect.Stop();
        bgmEffect.clip = clip;

        // Only non-preload effects get an unload timer matching the clip length.
        if (state == soundManger_clipState.BGM) //プリロードのｅｆメントは動的なのでこんな処理をやらない
            playEffectCoroutine = StartCoroutine(delay(bgmEffect.clip.length, () =>
            {
                //使用を終えたeffectは破棄する
                bgmEffect.clip.UnloadAudioData();
                bgmEffect.clip = null;
            }));

        bgmEffect.Play();
    }

    public void StopBgmEffect()
    {
        //使用を終えたeffectは破棄する
        bgmEffect.Stop();
        if (bgmEffect.clip != null)
            bgmEffect.clip.UnloadAudioData();
        bgmEffect.clip = null;
        if (playEffectCoroutine != null)
            StopCoroutine(playEffectCoroutine);
        playEffectCoroutine = null;
    }

    public void PlaySe(string name, soundManger_clipState state)
    {
        // All SE requests are dropped while SE is off. A name missing from the requested folder is
        // looked up in the other SE folder before giving up.
        if (!onSe) return;
        AudioClip clip = getClips(state).getSouce(name);
        if (clip == null)
        {

            clip = getClips((state == soundManger_clipState.SE_PRELOAD) ? soundManger_clipState.SE : soundManger_clipState.SE_PRELOAD).getSouce(name);
            Debug.LogError((((state == soundManger_clipState.SE_PRELOAD) ? soundManger_clipState.SE : soundManger_clipState.SE_PRELOAD)).ToString() + " 用のサウンドを参照してるよ");
        }
        if (clip == null)
        {
            Debug.LogError(name + " は " + state.ToString() + " にないよ");
            return;
        }
        // Requests are queued; an already running coroutine picks the new clip up on a later
        // frame.
        seQueue.Add(clip);

        //スポーン式のためすぐイベントは抜けるように
        if (isLoopSeCorutine) return;

        isLoopSeCorutine = true;
        StartCoroutine(PlaySe(state));
    }

    /// <summary>
    /// The first iteration runs inside StartCoroutine, so a request starts at once if a source is
    /// free. Each pass starts at most one clip, on the first idle source; three requests in one
    /// frame with free sources start on three consecutive frames. The state given by the request
    /// that started the run decides unloading for every clip it plays.
    /// </summary>
    IEnumerator PlaySe(soundManger_clipState state)
    {
        while (true)
        {
            for (int i = 0; i < seSources.Length && seQueue.Count > 0; i++)
            {
                if (!seSources[i].isPlaying)
                {
                    seSources[i].clip = seQueue[0];
                    if (state == soundManger_clipState.SE)
                        StartCoroutine(delay(seSources[i].clip.length, () =>
                         {
                             if (seSources[i].clip != null)
                                 seSources[i].clip.UnloadAudioData();
                         }));
                    seSources[i].Play();
                    seQueue.RemoveAt(0);
                    break;
                }
            }
            // Ends when the queue is empty or SE was turned off, and any clips still waiting are
            // discarded.
            if (seQueue.Count == 0 || !onSe)
            {
                seQueue.Clear();
                isLoopSeCorutine = false;
                break;
            }
            else
                yield return null;
        }
    }

    public void StopAllSe()
    {
        seQueue.Clear();
        for (int i = 0; i < seSources.Length; i++)
        {
            if (seSources[i].clip == null) continue;

            seSources[i].Stop();
            seSources[i].clip.UnloadAudioData();
            seSources[i].clip = null;
        }
    }

    public void StopSe(string name)
    {
        for (int i = 0; i < seSources.Length; i++)
        {
            // Stops every source whose clip has this name and unloads that clip's audio data.
            if (seSources[i].clip == null || (seSources[i].clip != null && seSources[i].clip.name != name)) continue;
            seSources[i].Stop();
            seSources[i].clip.UnloadAudioData();
            seSources[i].clip = null;
        }
    }

    //設定からの変更と、setShnapshotからのすべてがここに来る
    public void snapShotDirection(bool onSe, bool onBgm)
    {
        this.onSe = onSe;
        this.onBgm = onBgm;

        if (onBgm) PlayBgm(currentBgm, (currentBgm == defaultBgmName) ? soundManger_clipState.BGM_PRELOAD : soundManger_clipState.BGM); //bgmオンになったらいつものやつをながす
        if (!onSe) StopAllSe();

        // bgm_off is passed as the target, but _snapShotDirection uses it only when BGM is off.
        // SE-only changes keep the `all` snapshot.
        _snapShotDirection(getSnapShot(snapShotState.bgm_off), onBgm);
        if (stopAllSoundForAdmob) return;   //広告のための一時停止は設定として保存しない
        PlayerPrefs.SetInt(sePrfx, (onSe) ? 1 : 0);
        PlayerPrefs.SetInt(bgmPrfx, (onBgm) ? 1 : 0);
    }

    /// <summary>
    /// Selects `all` when BGM is on, otherwise the given target, then transitions over changeSpeed
    /// seconds (1.5 by default).
    /// </summary>
    void _snapShotDirection(AudioMixerSnapshot targetSnapshot, bool isOnBgm, float changeSpeed = 1.5f)//number of seconds for transition
    {
        currentSnapshots[1] = currentSnapshots[0];

        if (isOnBgm)
            currentSnapshots[0] = getSnapShot(snapShotState.all);
        else
            currentSnapshots[0] = targetSnapshot;

        Mixer.TransitionToSnapshots(currentSnapshots, directionWeights, changeSpeed);
    }

    AudioMixerSnapshot getSnapShot(snapShotState target)
    {
        return snapShot[(int)target];
    }

    /// <summary>
    /// Runs the callback after the given number of seconds; the callback is skipped if the
    /// coroutine is stopped first.
    /// </summary>
    IEnumerator delay(float time, Action callBack)
    {
        yield return new WaitForSeconds(time);
        callBack();
    }

    public enum snapShotState
    {
        all,
        all_off,
        bgm_off,
        bgm2_on
    }

    /// <summary>
    /// Loads every AudioClip in one Resources folder and maps each clip name to its array position.
    /// If two clips share a name, the later one wins.
    /// </summary>
    public class audioClips
    {
        public AudioClip[] clips;
        public Dictionary<string, int> index = new Dictionary<string, int>();  //名前からそのindexを指定できるように
        public audioClips(string resouceFolderName)
        {
            clips = Resources.LoadAll<AudioClip>(resouceFolderName);
            if (clips == null)
                Debug.LogError(resouceFolderName + "というファイル名はResoucesに存在しないよ");
            for (int i = 0; i < clips.Length; i++)
                index[clips[i].name] = i;
        }
        public int lenth()
        {
            return clips.Length;
        }


        public bool hasName(string souceName)
        {
            return index.ContainsKey(souceName);
        }
        /// <summary>
        /// Returns null for unknown names, which the play methods use to trigger their folder
        /// fallback.
        /// </summary>
        public AudioClip getSouce(string souceName)
        {
            if (!index.ContainsKey(souceName))
                return null;
            return clips[index[souceName]];
        }
    }
}
