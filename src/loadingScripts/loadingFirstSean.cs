/*
 * Boot scene. It fades in from an opaque overlay and initializes the asset loader, and when online
 * it fetches three info bundles. Then it loads the chosen scene asynchronously with activation
 * held back, lighting one progress sprite each time progress changes. It lights the rest before
 * activating the scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class loadingFirstSean : MonoBehaviour {
    /// <summary>
    /// testFlight has no case in getSeanName, so it falls back to fieldSean with an error log.
    /// </summary>
    public enum seanName
    {
        fieldSean,
        test_eat,
        test_play,
        testFlight
    };
    public seanName showSean;
    public Image fadeOutObj;

    public string versionCheckerURL;

    public GameObject[] proglessSprite;
    float beforeProgressValue;
    int progressCounter = 0;

    /// <summary>
    /// Runs before the first scene loads and targets 60 frames per second.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void settingFps()
    {
        Application.targetFrameRate = 60;
    }

    void Awake()
    {
        fadeOutObj.gameObject.SetActive(true);

        for (int i = 0; i < proglessSprite.Length; i++)
        {
            proglessSprite[i].SetActive(false);
        }
    }

    IEnumerator Start()
    {
        // Alpha starts at 1 and drops by 3.0 × deltaTime each step, with steps at least 0.03 s
        // apart, until it goes below 0.
        yield return StartCoroutine(fadeOut(fadeOutObj, 0.03f, 3.0f));   
        yield return StartCoroutine(assetLoader.instance.Initialize());

        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            yield return StartCoroutine(assetLoader.instance.load_notWait<bannerInfo>("banner", "bannerInfo"));
            yield return StartCoroutine(assetLoader.instance.load_notWait<bunneyInfo>("bunney", "bunneyInfo"));
            yield return StartCoroutine(assetLoader.instance.load_notWait<socialInfo>("socialInfo", "socialInfo"));
        }

        addProgress();

        AsyncOperation async = SceneManager.LoadSceneAsync(getSeanName(showSean));
        // With activation held, progress stops at 0.9, so the loop below exits once loading itself
        // is done.
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        {
            float nowProgressValue = async.progress;
            if (nowProgressValue != beforeProgressValue)
            {
                beforeProgressValue = nowProgressValue;

                // One sprite is already lit, so the cap of 4 allows at most three more while
                // loading.
                if (progressCounter < 4)
                    addProgress();
            }
            yield return new WaitForEndOfFrame();
        }
        endProgress();
        async.allowSceneActivation = true;
    }
    IEnumerator fadeOut(Image _sprites, float _animeTime, float _addAlpha)
    {
        Color color = _sprites.color;
        color.a = 1.0f;
        _sprites.color = color;
        WaitForSeconds waitFadeOut = new WaitForSeconds(_animeTime);
        while (color.a >= 0.0f)
        {
            color.a -= _addAlpha * Time.deltaTime;
            _sprites.color = color;
            yield return waitFadeOut;
        }
        color.a = 0;
        _sprites.color = color;
    }

    void addProgress()
    {
        // The guard keeps progressCounter from indexing past the sprite array.
        if (progressCounter > proglessSprite.Length - 1)
            return;

        proglessSprite[progressCounter].SetActive(true);
        progressCounter++;
    }

    void endProgress()
    {
        if (progressCounter > proglessSprite.Length - 1)
            return;

        // Lights every remaining sprite; for example, 6 sprites with 2 lit turns on indices 2 to
        // 5.
        for (int i = progressCounter; i < proglessSprite.Length; i++)
        {
           addProgress();
        }
    }

    string getSeanName(seanName type)
    {
        switch (type)
        {
            case seanName.fieldSean:
                return "fieldSean";

            case seanName.test_eat:
                return "fieldSean_reaCharaEat";

            case seanName.test_play:
                return "fieldSean_reaCharaPlay";
        }
        Debug.LogError("シーン名がおかしいよ");
        return "fieldSean";
    }
}
