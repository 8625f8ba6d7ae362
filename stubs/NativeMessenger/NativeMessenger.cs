// Stand-in for the native dialog plugin (NativeMessenger): the phone's alert and toast. It writes what it
// shows to the log (a new line written as \n). An alert's only button (OK) is pressed at once: its callback
// runs on the game's thread at the start of the next frame (EngineHost.post), as the plugin calls back
// after the dialog closes, never inside the caller's call. Not the plugin's code.
using System;
using UnityEngine;

public static class NativeMessenger
{
    public static void ShowAlert(string message, Action onOk)
    {
        EngineHost.log("alert: " + oneLine(message) + " [OK]");
        if (onOk != null) EngineHost.post(onOk);
    }

    public static void ShowToast(string message)
    {
        EngineHost.log("toast: " + oneLine(message));
    }

    static string oneLine(string s) { return (s ?? "").Replace("\r", "").Replace("\n", "\\n"); }
}
