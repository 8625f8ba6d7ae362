// Stand-in for the AppLovin Unity plugin (its class AppLovin): the SDK's start. It only writes to the log
// that the SDK was started (the game shows no AppLovin ad itself). Not AppLovin's code.
public static class AppLovin
{
    static bool initialized;

    public static void InitializeSdk()
    {
        if (initialized) { UnityEngine.EngineHost.log("AppLovin: SDK already initialized"); return; }
        initialized = true;
        UnityEngine.EngineHost.log("AppLovin: SDK initialized");
    }
}
