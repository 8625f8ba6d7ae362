/*
 * Sets up an Android icon-ad plugin through Unity's Java bridge and places three square icon ads,
 * stacked down the right edge of the screen. adInit scales the base pixel sizes to the screen
 * width and works out the shared X position. It then runs gameFeatInit, which fetches the current
 * activity and the plugin class, and finally registers the three icon slots and loads them. Every
 * plugin call depends on gameFeatInit having run first, because plugin and activity are only
 * assigned there. Pausing the app stops the icons, and resuming runs gameFeatInit again.
 */
using UnityEngine;
public class otherAdManager : MonoBehaviour
{
    private AndroidJavaClass plugin;
    private AndroidJavaClass unityPlayer;
    private AndroidJavaClass gfAppController;
    private AndroidJavaObject activity;
    private int gameFeatIconSizeXY = 140;
    private int gameFeatIconYOffset;
    private int gameFeatMarginRight = 30;
    private int gameFeatIconStartX;
    private int gameFeatIconStartY = 175;
    private int gameFeatIconY;

    private void Awake()
    {
    }

    public void adInit()
    {
        // Sizes are tuned for a 1980-pixel-wide screen. Narrower screens scale each value down by
        // width/1980, and wider ones keep the base values. Example for width 1080: rate ≈ 0.545,
        // icon 140 → 76, margin 30 → 16, start Y 175 → 95, offset 0 → 0.
        if (Screen.width < 1980)
        {
            float rate = ((float)Screen.width / 1980);
            gameFeatIconSizeXY = Mathf.FloorToInt(gameFeatIconSizeXY * rate);
            gameFeatIconYOffset = Mathf.FloorToInt(gameFeatIconYOffset * rate);
            gameFeatMarginRight = Mathf.FloorToInt(gameFeatMarginRight * rate);
            gameFeatIconStartY = Mathf.FloorToInt(gameFeatIconStartY * rate);
        }
        // Right-aligns the icon column; with the numbers above, 1080 - 76 - 16 = 988.
        gameFeatIconStartX = Screen.width - gameFeatIconSizeXY - gameFeatMarginRight;
        gameFeatInit();

        // gameFeatIconY is a running total updated inside each argument list. Each icon therefore
        // lands one icon height plus offset below the previous one. Starting from 0, the example
        // gives Y values 95, 171 and 247.
        plugin.CallStatic("setIconAd", new object[] { activity, gameFeatIconSizeXY, gameFeatIconSizeXY, gameFeatIconStartX, gameFeatIconY += gameFeatIconStartY + gameFeatIconYOffset });
        plugin.CallStatic("setIconAd", new object[] { activity, gameFeatIconSizeXY, gameFeatIconSizeXY, gameFeatIconStartX, gameFeatIconY += gameFeatIconYOffset + gameFeatIconSizeXY });
        plugin.CallStatic("setIconAd", new object[] { activity, gameFeatIconSizeXY, gameFeatIconSizeXY, gameFeatIconStartX, gameFeatIconY += gameFeatIconYOffset + gameFeatIconSizeXY });
        // Loading is requested only after all three slots have been registered.
        plugin.CallStatic("loadIconAd", new object[] { activity });
    }

    /// <summary>
    /// On resume only the plugin activation and icon init are repeated; the three setIconAd slot
    /// positions are not sent again.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            plugin.CallStatic("stopIconAd", new object[] { activity });
        }
        else
        {
            gameFeatInit();
        }
    }

    private void gameFeatInit()
    {
        unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        plugin = new AndroidJavaClass("jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin");

        plugin.CallStatic("activateGF", new object[] { activity, false, true, false });
        plugin.CallStatic("setIconTextDisplay", new object[] { activity, false });
        plugin.CallStatic("initIconAd", new object[] { activity });
    }

    public void gameFeatIconSetActive(bool isShow)
    {
        if (!isShow)
        {
            plugin.CallStatic("invisibleIconAd", new object[] { activity });
        }
        else
        {
            plugin.CallStatic("visibleIconAd", new object[] { activity });
        }
    }

    public void showWall()
    {
        // A new controller object is built on every call instead of using the gfAppController
        // field.
        AndroidJavaObject gfAppController = new AndroidJavaObject("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
        gfAppController.Call("show", new object[] { activity });
    }
}
