/*
 * Creates a GameObject named "notification", adds this component to it and keeps it alive across
 * scene loads.
 */
using UnityEngine;

public class notification : MonoBehaviour {

    public static void Initaraize()
    {
        var o = new GameObject("notification");
        o.AddComponent<notification>();
        // Without this, loading another scene would destroy the object.
        DontDestroyOnLoad(o);
    }

    public void RegisterNotificationSettings()
    {
    }

    public void SetNotification()
    {
    }

    public void OpenApplicationSettings()
    {
    }
}
