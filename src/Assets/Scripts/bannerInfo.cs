/*
 * Asset holding two link strings each for iOS and Android.
 */
using UnityEngine;

public class bannerInfo : ScriptableObject {

    public string url1_iOS;
    public string url2_iOS;
    public string url1_Android;
	public string url2_Android;
    
}
