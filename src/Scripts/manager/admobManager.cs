/*
 * Manages AdMob banner, interstitial and rewarded video ads through one persistent instance. Each
 * ad event is forwarded to admobEvent as a pair of ad type and state. The banner and the first
 * video are requested in Awake. Interstitials are requested on demand. The two "JustShow" entry
 * points show an ad that is already loaded; otherwise they set a flag, and the matching OnAdLoaded
 * handler shows the ad as soon as it arrives. The video object is reused across requests, and a
 * closed video triggers the next load, so a rewarded video is normally kept ready.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public partial class admobManager : MonoBehaviour
{
    private bool isTest;
    private BannerView banner;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd video;
    [HideInInspector] public AdmobEvent admobEvent;
    /// <summary>
    /// Stays true until the first RequestVideo attaches the video handlers. The video object is
    /// reused, so attaching the handlers again would make every event fire more than once.
    /// </summary>
    private bool isInitVideo = true;

    /// <summary>
    /// When set, the next OnAdLoaded for that ad type shows the ad at once. The failure handler
    /// clears the interstitial flag; the video flag is only cleared by a load.
    /// </summary>
    private bool isLoadedJustShowVideo;
    private bool isLoadedJustShowInterstitial;
    /// <summary>
    /// Incremented on every video request, including retries after a failure, and decremented on
    /// each close. A close reloads only while the counter is above zero.
    /// </summary>
    private int videoRequestCounter;

    public static admobManager instance { get; private set; }
    private string admobBannerID => "YOUR_ADMOB_BANNER_ID";
    private string admobInterstitialID => "YOUR_ADMOB_INTERSTITIAL_ID";
    private string admobVideoID => "YOUR_ADMOB_VIDEO_ID";
    /// <summary>
    /// Registered as a test device next to the simulator. It is non-empty only when isTest is set.
    /// </summary>
    private string testDeviceID => isTest ? "YOUR_TEST_DEVICE_ID" : string.Empty;

    public readonly string AppLovinSdkKey = "YOUR_APPLOVIN_SDK_KEY";

    /// <summary>
    /// A duplicate destroys itself and returns before the SDK initialises, so the SDK start, banner
    /// request and first video load run once for the surviving instance.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        AppLovin.InitializeSdk();
        RequestBanner();
        loadVideo();
    }

    private void RequestBanner()
    {
        banner = new BannerView(admobBannerID, GoogleMobileAds.Api.AdSize.Banner, AdPosition.TopRight);
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice(testDeviceID)         // デバイスIDはテストデバイスのIDを取得して使用する
            .Build();
        banner.LoadAd(request);
        // The banner is loaded hidden and becomes visible only through bannerSetActive.
        banner.Hide();
    }

    public void bannerSetActive(bool isShow)
    {
        // While a dataManager exists and the saved level is 1 or lower, show and hide requests are
        // both ignored, so the banner stays hidden early in play.
        if (dataManager.instance != null && dataManager.instance.saveObj.nowLevel <= 1)
        {
            return;
        }

        if (banner == null)
        {
            return;
        }

        if (isShow)
        {
            banner.Show();
        }
        else
        {
            banner.Hide();
        }
    }

    private void RequestInterstitial()
    {
        // Each call builds a new InterstitialAd and attaches its handlers to that object only, so
        // handlers never pile up on one instance.
        interstitial = new InterstitialAd(admobInterstitialID);
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice(testDeviceID)         // デバイスIDはテストデバイスのIDを取得して使用する
            .Build();
        interstitial.LoadAd(request);

        interstitial.OnAdOpening += (sender, args) => { admobEvent.Invoke(admob_type.interstitial, admob_state.open); };

        interstitial.OnAdLoaded += (sender, args) =>
        {
            admobEvent.Invoke(admob_type.interstitial, admob_state.loaded);
            if (isLoadedJustShowInterstitial)
            {
                showInterstitial();
                isLoadedJustShowInterstitial = false;
            }
        };

        // The closed ad is destroyed and not reused; the next show needs another load.
        interstitial.OnAdClosed += (sender, args) =>
        {
            admobEvent.Invoke(admob_type.interstitial, admob_state.closed);
            interstitial.Destroy();
        };

        interstitial.OnAdFailedToLoad += (sender, args) =>
        {
            admobEvent.Invoke(admob_type.interstitial, admob_state.fail);
            interstitial.Destroy();
            isLoadedJustShowInterstitial = false;
        };
    }

    public void loadInterstitial()
    {
        if (interstitial == null || !interstitial.IsLoaded())
        {
            RequestInterstitial();
        }
    }

    /// <summary>
    /// If no ad is ready, this requests one once. The flag stops repeated calls from issuing extra
    /// requests until the load succeeds or fails.
    /// </summary>
    public void loadInterstitialJustShow()
    {
        if (interstitial != null && interstitial.IsLoaded())
        {
            showInterstitial();
        }
        else
        {
            if (!isLoadedJustShowInterstitial)
            {
                loadInterstitial();
                isLoadedJustShowInterstitial = true;
            }
        }
    }

    public void showInterstitial()
    {
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    private void RequestVideo()
    {
        // The rewarded video object is shared, so it is fetched once and every later request
        // reloads the same object.
        if (video == null)
        {
            video = RewardBasedVideoAd.Instance;
        }

        AdRequest request = new AdRequest.Builder()
            .Build();
        video.LoadAd(request, admobVideoID);
        videoRequestCounter++;

        if (isInitVideo)
        {
            isInitVideo = false;

            video.OnAdOpening += (sender, args) => { admobEvent.Invoke(admob_type.video, admob_state.open); };

            video.OnAdRewarded += (sender, args) =>
            {
                admobEvent.Invoke(admob_type.video, admob_state.reword);
            };

            video.OnAdLoaded += (sender, args) =>
            {
                admobEvent.Invoke(admob_type.video, admob_state.loaded);
                if (isLoadedJustShowVideo)
                {
                    showVideo();
                    isLoadedJustShowVideo = false;
                }
            };

            // Trace: Awake requests (counter 1); the user closes the video (counter 0) and
            // loadVideo requests again (counter 1). This keeps one video loading after every
            // close.
            video.OnAdClosed += (sender, args) =>
            {
                admobEvent.Invoke(admob_type.video, admob_state.closed);
                if (videoRequestCounter > 0)
                {
                    videoRequestCounter--;
                    loadVideo();
                }
            };

            // A failed load requests again straight away and adds to the counter, so each failure
            // is followed by a fresh request.
            video.OnAdFailedToLoad += (sender, args) =>
            {
                admobEvent.Invoke(admob_type.video, admob_state.fail);
                RequestVideo();
            };
        }
    }

    public bool isloadedVideo()
    {
        if (video != null)
        {
            return video.IsLoaded();
        }

        return false;
    }

    public void loadVideo()
    {
        if (video == null || (video != null && !video.IsLoaded()))
        {
            RequestVideo();
        }
    }

    public void loadVideoJustShow()
    {
        if (video != null && video.IsLoaded())
        {
            showVideo();
        }
        else
        {
            if (!isLoadedJustShowVideo)
            {
                loadVideo();
                isLoadedJustShowVideo = true;
            }
        }
    }

    /// <summary>
    /// Unlike showInterstitial, a missing video is not ignored: this starts a load and marks it to
    /// be shown when loaded.
    /// </summary>
    public void showVideo()
    {
        if (video != null && video.IsLoaded())
        {
            video.Show();
        }
        else
        {
            loadVideo();
            isLoadedJustShowVideo = true;
        }
    }
}
