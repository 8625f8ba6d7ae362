/*
 * Asset holding share links and text, the notification message with its level and hour settings,
 * and per-character share links.
 */
using UnityEngine;
 
public class socialInfo : ScriptableObject {

    public string infoUrl;
    public string shareUrl;
	[Multiline(2)]
    public string shareTxt;
    public string notificationMsg;
    public int startNotificationLevel;
    public int endNotificationLevel;
    public int notificationHour;
    public bool useShareImg;
    public string[] charaShareUrls;

}
