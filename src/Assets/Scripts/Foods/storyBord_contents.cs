/*
 * Shows one story page: a picture plus text, either in a speech balloon or in a narration box. The
 * full setContents overload picks one of the balloon wraps from a type code and moves it up or
 * down. It then sends the text to that balloon's storyBord_text or to the narration text,
 * depending on the speaker. The single-string overload writes to whichever balloon text is
 * current. The chosen wrap, text and type carry over between calls, so a balloon is only swapped
 * when the type changes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class storyBord_contents : MonoBehaviour {
    [SerializeField]
    private Image img;
    [Serializable]
    public class balloonStatus {
        public RectTransform wrap;
        public storyBord_text txt;
    }
    [SerializeField]
    private balloonStatus[] balloons;
    [SerializeField]
    private float speed;
    [SerializeField]
    private storyBord_text narationTxt;
    private RectTransform balloonObj;
    private storyBord_text txt;
    private Sprite currentImage;
    private string currentBalloonType = string.Empty;
	/// <summary>
	/// Local y of the first balloon wrap, taken in Awake; every chosen balloon is placed at this y
	/// or at its negative.
	/// </summary>
	private float defaultBalloonTransfromY;

    private void Awake()
    {
        // The text target defaults to the first balloon's text even when its wrap is missing, so
        // the single-string overload has a target before any balloon type is set.
        txt = balloons[0].txt;


		if (balloons[0].wrap == null) {
			return;
		}

		balloonObj = balloons [0].wrap;
		defaultBalloonTransfromY = balloons [0].wrap.localPosition.y;
    }
    private void OnDisable()
    {
        if (img != null) {
            img.sprite = null;
        }
        currentImage = null;
    }
    public void setContents(string txt)
    {

        // Passes true as the finishShow argument of showText.
        this.txt.showText(txt, true);
    }
    public void setContents(string txt,Sprite img,int who,string balloonType,float speed, bool finishShow = false)
    {
        if(string.IsNullOrEmpty(balloonType)){
            balloonType = "1_a";
        }
        // The sprite swap and the unloadSprite call happen only when the picture differs from the
        // last one, so frames that reuse an image cause no reload.
        if(currentImage != img)
        {
            this.img.sprite = img;
            currentImage = img;
            dataManager.instance.unloadSprite();
        }
        this.txt.txtSpeed = speed;
        // Narration (who 0) leaves the balloon selection untouched. An empty currentBalloonType
        // means no balloon has been chosen yet, so there is nothing to hide.
        if (balloonType != currentBalloonType&&who == 1)
        {
            if (currentBalloonType != string.Empty)
            {
                balloonObj.gameObject.SetActive(false);
            }
            currentBalloonType = balloonType;
            int num = 0;
            int ySign = 1;
            // The letter picks a through d (indices 0 to 3), and digits 3 and 4 add 4 to reach
            // indices 4 to 7. Digits 2 and 4 flip the y. For example "4_b" gives num 5 and ySign
            // -1, so balloons[5] sits at minus the default y. An unknown code logs an error and
            // falls back to balloons[0] unflipped.
            switch (balloonType)
            {
                case "1_a":
                    num = 0;
                    break;
                case "2_a":
                    num = 0;
                    ySign = -1;
                    break;
                case "3_a":
                    num = 4;
                    break;
                case "4_a":
                    num = 4;
                    ySign = -1;
                    break;
                case "1_b":
                    num = 1;
                    break;
                case "2_b":
                    num = 1;
                    ySign = -1;
                    break;
                case "3_b":
                    num = 5;
                    break;
                case "4_b":
                    num = 5;
                    ySign = -1;
                    break;
                case "1_c":
                    num = 2;
                    break;
                case "2_c":
                    num = 2;
                    ySign = -1;
                    break;
                case "3_c":
                    num = 6;
                    break;
                case "4_c":
                    num = 6;
                    ySign = -1;
                    break;
                case "1_d":
                    num = 3;
                    break;
                case "2_d":
                    num = 3;
                    ySign = -1;
                    break;
                case "3_d":
                    num = 7;
                    break;
                case "4_d":
                    num = 7;
                    ySign = -1;
                    break;
                default:
                    Debug.LogError("そんなbaloonTypeないよ");
                    break;
            }
			balloonObj = balloons [num].wrap;
			var pos = balloonObj.transform.localPosition;
			balloonObj.transform.localPosition = new Vector3(pos.x,defaultBalloonTransfromY  * ySign,pos.z);
            this.txt = balloons[num].txt;
        }
        // Empty text or the literal "none" hides both the balloon and the narration, leaving only
        // the picture.
        if(string.IsNullOrEmpty(txt) || txt == "none")
        {
            balloonObj.gameObject.SetActive(false);
            narationTxt.gameObject.SetActive(false);
            return;
        }
        switch (who)
        {
            case 0:
                balloonObj.gameObject.SetActive(false);
                narationTxt.gameObject.SetActive(true);
                narationTxt.showText(txt, finishShow);
                break;
            case 1:
                balloonObj.gameObject.SetActive(true);
                narationTxt.gameObject.SetActive(false);
                this.txt.showText(txt, finishShow);
                break;
            default:
                Debug.LogError("それ以上のwhoがないよ");
                break;
        }
    }
}
