/*
 * Shows the game's speech lines through the nikonikoText display, drawing them from two sheet
 * assets: `comment`, with one line per row, and `comment_maltiple`, with several lines per row.
 * Callers name a sheet by enum or string. The last resolved sheet position is cached per lookup
 * kind, and rows are matched by id and picked at random when more than one fits. Every line ends
 * in setAndShowTxt, which picks the colour and can swap the text for a random line from a loop
 * sheet. Lines are triggered by timers started in loopStart (hourly, daily greeting windows, 55 s
 * and 33 s coroutines), by the game-event methods, and by the app-open counter in openApp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

public class commentManager : MonoBehaviour
{
	/// <summary>
	/// Sheets with a name and rows of id, comment, commentChara and commentImg; rows sharing an id
	/// are treated as alternatives for that id.
	/// </summary>
	[SerializeField] private comment comment;
	/// <summary>
	/// Same layout as comment, but each row holds parallel arrays of comment, commentChara and
	/// commentImg, shown in order.
	/// </summary>
	[SerializeField] private comment_maltiple comment_maltiple;
	/// <summary>
	/// Indexed by a row's commentImg; a value of -1 means no sprite.
	/// </summary>
	[SerializeField] private Sprite[] sprites;
	/// <summary>
	/// Indexed by commentChara / colorIndex, so it must have an entry for every value the sheets
	/// use, and for 0, the default.
	/// </summary>
	[SerializeField] private Color[] txtColor;

    //おすもうさん発言用のテキストはこれで参照する
	[SerializeField] public nikonikoText nikonikoText;

    #region...
	/// <summary>
	/// Cache for getIdx_Comment_maltiple: the last enum asked for and its sheet position.
	/// </summary>
	commentSheetName_maltiple currentCommentName_maltiple;
	int currentCommentNameIdx_maltiple;

	/// <summary>
	/// Cache shared by getIdx_Comment and get_txtContents.
	/// </summary>
	commentSheetName currentCommentName;
	int currentCommentNameIdx;

	/// <summary>
	/// Cache for getIdx_Comment_string, keyed by the raw sheet name.
	/// </summary>
	string currentCommentName_string = string.Empty;
	int currentCommentName_stringIdx;

    //重複しないように一時的に使う、番号が保存される
	int _showCommentSheetIdx = 0;
	int _showCommentIdxCurrent = 0;
	List<int> _showCommentIdx = new List<int>();
	/// <summary>
	/// Sheet names that setAndShowTxt looks for inside texts; index 1 is also used directly for
	/// celebration lines.
	/// </summary>
	readonly string[] loopCommentName = {"kawaiiOsumousan","omedetou"};

    //最後に見たストーリー、コメントが出力される
	private int lastSeeStory = -1;
	/// <summary>
	/// Marker in the visit-count templates where the open count is inserted.
	/// </summary>
	private readonly string houmonPrfx = "---";
	private readonly float defaultMsgLoopTime = 55f; //55f
	private readonly float importantMsgLoopTime = 33f; //33f
	#endregion

	/// <summary>
	/// PlayerPrefs key for the comments on/off setting, stored as 1 or 0.
	/// </summary>
	private static readonly string commnetPrfx = "commentManager_comentState";

	public static commentManager instance { get; private set; }
	public bool onComment { get; private set; }

	/// <summary>
	/// Needs gameManager.instance to exist already, since it subscribes to newEvent here.
	/// </summary>
	void Awake()
	{
        //シングルトン
		if((instance != null) && (instance != this)) 
			Destroy(gameObject);
		else
			instance = this;

		gameManager.instance.newEvent.AddListener(newIconEvent);
	}

	void Start() 
	{
		// Counts this launch; openApp ignores it when fewer than 10 s have passed since closing.
		openApp();
        //チュートリアル後はループ開始
		if(!dataManager.instance.saveObj.hasTutorial) {
            //ループ
			loopStart();
		}

		#region...
        //コメントを表示するかどうか
		if( PlayerPrefs.HasKey(commnetPrfx) ){
			onComment = PlayerPrefs.GetInt (commnetPrfx) == 1 ? true : false;
		}else{
			onComment = true;
		}
		// Going through setActive also writes the value back, so on first launch the key is saved
		// as 1.
		setActive(onComment);
		#endregion
	}

	#region...
    //コメスト表示
	void newIconEvent(contentsType type, int id, bool isShow)
	{
		// Only a story event with isShow false records the id; the story loop then comments on it.
		if( type == contentsType.story && !isShow ){
			lastSeeStory = id;
		}
	}

    //アプリを開いたことをカウント
	void OnApplicationPause(bool pauseStatus)
	{
		// Resuming from pause counts as a new open.
		if( !pauseStatus ) openApp();
	}

	void managementMsg()
	{
	}

    //コメント表示するかどうか
	public void setActive(bool isShow) {
		onComment = isShow;
		nikonikoText.setActive(isShow);
		PlayerPrefs.SetInt(commnetPrfx, isShow ? 1 : 0);
	}

	public void loopStart() 
	{
		loopSetUp();
		aisatsuSetUp();
	}

    //ループ
	void loopSetUp()
	{
		//定時ループ:デフォルト１時間
		timeManager.instance.hourly(
			(time) => {
                //今日は〜時になります
				var content = get_txtContents(commentSheetName.hanyou, 7);
				// The hour value passed by timeManager is put in front of the template text of
				// hanyou entry 7.
				content.txt = time + content.txt;
				show_txtContents(content);
			}
        );

		StartCoroutine(
            //コメント５５秒ループ
			loopMsgs(defaultMsgLoopTime, 
			         () => showComment(commentSheetName.defaultTolk,-1,1))
			    );

		// Every 33 s, comments on the recorded story; nothing is shown while lastSeeStory stays
		// -1.
		StartCoroutine(
            //ストーリー３３秒ループ
			loopMsgs(importantMsgLoopTime, 
			         () =>{
			             // Walks hasStory in enumeration order and keeps each key until the first
			             // true value. For {0:false, 1:false, 2:true} this gives 1; if the first
			             // entry is true it stays -1.
			             if( lastSeeStory == -1 ){
			                 foreach(var story in dataManager.instance.saveObj.hasStory)
			                 {
			                     if( story.Value ) break;
			                     lastSeeStory = story.Key;
			                 }
			             }
			             if( lastSeeStory >= 0 ) 
			               showComment(commentSheetName.story, lastSeeStory, 1);
			         })
			    );
	}
	#endregion

    //ストーリー、アイテム、食べ物、コンテンツ解放時に呼ばれる
	public void newEvent(contentsType type, int idx = -1)
	{
		// -1 means no specific content, so nothing is announced.
		if (idx == -1) return;

		string content_name = string.Empty;
		
		switch( type )
		{
			case contentsType.chara:
				// Character 0 gets no comment; only ids above 0 do.
				if(idx > 0){
                    //新キャラ発見時
					showComment_maltiple(commentSheetName_maltiple.osumousan, idx);
				}
				break;
			case contentsType.item:
			case contentsType.item2:
			case contentsType.food:
			case contentsType.story:

				if (type == contentsType.item){
					content_name = dataManager.instance.itemState.param[ idx ].name;
				}
				else if (type == contentsType.item2)
				{
					content_name = dataManager.instance.itemStateFor2.param[ idx ].name;
                    //テーブルを買ったとき
					if(idx == 1) // table
					{
						// Item2 ids 1, 2, 6 and 9 also queue a hint 12 s later through fieldSean's
						// delay coroutine.
						StartCoroutine(
							fieldSean.instance.delay(12f, () => {
								setAndShowTxt("「テーブル」を買うとレアキャラ出現率があがるよ",0);
							})
						);
					}
                    //テーブルを買ったら集まる
					else if(idx == 2) // table + heater
					{
						StartCoroutine(
							fieldSean.instance.delay(12f, () => {
								setAndShowTxt("「テーブル」自然に集まってくるおすもうさん増えるよ",0);
							})
						);
					}
                    //部屋を買ったとき
					else if(idx == 6) // ROOM!!!!!!!!!!!!
					{
						StartCoroutine(
							fieldSean.instance.delay(12f, () => {
								setAndShowTxt("部屋を買うとチラシを配る時間が増えるよ",0);
							})
						);
					}
                    //散布地を買ったとき
					else if(idx == 9) // flower
					{
						StartCoroutine(
							fieldSean.instance.delay(12f, () => {
								setAndShowTxt("「敷地拡張」を買うと外にアイテムが置けるよ",0);
								// Both hint lines are sent back to back in the same callback.
								setAndShowTxt("移動できる範囲が広がるよ",0);
							})
						);
					}
				}
                //食べ物買った時
				else if (type == contentsType.food)
				{
					content_name = dataManager.instance.foodState.param[ idx ].name;

					if(idx == 1) // いえ
					{
						StartCoroutine(
							fieldSean.instance.delay(12f, () => {
								setAndShowTxt("「りょうり」を買うと貰えるお金が増えるよ",0);
							})
						);
					}
				}
                //ストーリー
				else if (type == contentsType.story)
				{
					// Story ids are zero-based, so idx 0 is shown as episode 1.
					content_name = "ストーリー 第" + (idx + 1) + "話";
				}

                //今日は〜しました
				var content = get_txtContents(commentSheetName.hanyou, 0);
				content.txt = content_name + " " + content.txt;
				show_txtContents(content);
                //今日は〜を開放できます
				if(type != contentsType.story){
					content = get_txtContents(commentSheetName.hanyou, 2);
				}else{
					content = get_txtContents(commentSheetName.hanyou, 14);
				}
				content.txt = content_name + " " + content.txt;
				show_txtContents(content);

				break;
			case contentsType.level:
                //レベル１の時、広告オープンする時
				if(idx == 0){
					showComment(commentSheetName.hanyou, 15, 1);
					showComment(commentSheetName.hanyou, 16, 1);
				}
				break;
		}
	}

    //イベント時のコメント表示
	public void showEvent(commentEvent type, contentsType contentType=contentsType.empty, int itemId=0)
	{
		switch( type )
		{
			case commentEvent.buyItem:
                //購入時
				string itemName = string.Empty;
				// Any other contentType leaves itemName empty, so the line starts with a space.
				if(contentType == contentsType.item){
					itemName = dataManager.instance.itemState.param[ itemId ].name;
				}else if(contentType == contentsType.item2){
					itemName = dataManager.instance.itemStateFor2.param[ itemId ].name;
				}else if(contentType == contentsType.food){
					itemName = dataManager.instance.foodState.param[ itemId ].name;
				}
				
                //今日は〜を購入しました
				var content = get_txtContents(commentSheetName.hanyou, 8);
				content.txt = itemName + " " + content.txt;
				show_txtContents(content);

                //チュートリアル後にコメント表示
				if(!dataManager.instance.saveObj.hasTutorial)
					showComment_string(loopCommentName[1], -1, 2);
				
				break;
			case commentEvent.setItem:
                //コンテンツ設置
				if( dataManager.instance.saveObj.hasTutorial ) break;
				showComment_maltiple(commentSheetName_maltiple.items, itemId);
				break;
			case commentEvent.removeItem: //アイテム撤去
				showComment(commentSheetName.hanyou, 1, 1);
				break;
			case commentEvent.levelUp: //レベルup
				showComment(commentSheetName.hanyou, 9, 1);
				showComment_string(loopCommentName[1], -1, 2);
				break;
			case commentEvent.flyerStart: //広告配る時
				showComment(commentSheetName.hanyou, 3, 1);
				break;
			case commentEvent.flyerEnd: //広告配り終わった
				showComment(commentSheetName.hanyou, 4, 1);
				break;
			case commentEvent.thanksShare: //シェア
				showComment(commentSheetName.hanyou, 13, 1);
				break;
			case commentEvent.thanksHyouka: //アプリ評価
				showComment(commentSheetName.hanyou, 12, 1);
				break;
		}
	}

    //時間ごとのあいさつ
	void aisatsuSetUp()
	{
		//05:30 09:00
		var sDate = timeManager.instance.createDate(05,30,00);
		// Eight daily windows, each showing greeting entry 0 to 7. Each window starts one minute
		// after the previous one ends, so the minute between, such as 23:59 to 00:00, belongs to
		// no window.
		var eDate = timeManager.instance.createDate(09,00,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 0)
		);
		
		//09:01 11:30
		sDate = timeManager.instance.createDate(09,01,00);
		eDate = timeManager.instance.createDate(11,30,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 1)
		);

		//11:31 15:00
		sDate = timeManager.instance.createDate(11,31,00);
		eDate = timeManager.instance.createDate(15,00,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 2)
		);

		//15:01 17:30
		sDate = timeManager.instance.createDate(15,01,00);
		eDate = timeManager.instance.createDate(17,30,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 3)
		);

		//17:31 19:00
		sDate = timeManager.instance.createDate(17,31,00);
		eDate = timeManager.instance.createDate(19,00,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 4)
		);

		//19:01 23:59
		sDate = timeManager.instance.createDate(19,01,00);
		eDate = timeManager.instance.createDate(23,59,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 5)
		);

		//00:00 02:00
		sDate = timeManager.instance.createDate(00,00,00);
		eDate = timeManager.instance.createDate(02,00,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 6)
		);

		//02:01 05:29
		sDate = timeManager.instance.createDate(02,01,00);
		eDate = timeManager.instance.createDate(05,29,00);
		timeManager.instance.setTimer(
			sDate, 
			eDate,
			() => showComment(commentSheetName.aisatsu, 7)
		);
	}

    //すべてのカード獲得時
	public void completeAllStage()
	{
		// Guards against calls made before Awake has set the singleton.
		if(instance == null) return;

        //今日はレベルアップしました
		showComment(commentSheetName.hanyou, 17, 1);
		// Length 3 shows three random lines from the loop sheet, each picked on its own.
		showComment_string(loopCommentName[1], -1, 3);
	}
    //キャラすべて解放時
	public void completeAllCHARA()
	{
		if(instance == null) return;
        //キャラすべて解放時コメント
		showComment(commentSheetName.hanyou, 18, 1);
		showComment_string(loopCommentName[1], -1, 5);
	}

    //アプリ開いた時にコールされる
	void openApp()
	{
		// A reopen less than 10 s after closing is neither counted nor commented on.
		if(gameManager.instance.closeToOpenSeconds < 10) return;

		// The counter still grows while hasTutorial is true; only the messages below are skipped.
		dataManager.instance.saveObj.openCloseApp++;

		if(dataManager.instance.saveObj.hasTutorial) return;

		//インストールしてから100回開閉すると、『○○回目のおすもういえ』が出現
		if( dataManager.instance.saveObj.openCloseApp % 100 == 0 ){
			var content = get_txtContents(commentSheetName.hanyou, 6);
			string[] split = content.txt.Split(new string[]{houmonPrfx}, StringSplitOptions.None);
            //おすもうさんいえのアプリ起動数更新
			content.txt = split[0] + dataManager.instance.saveObj.openCloseApp + split[1];
			show_txtContents(content);
            //あなたは100回目の訪問者です
			showComment_string(loopCommentName[1], -1, 2);
		}
		else if(!dataManager.instance.saveObj.hasTutorial)
		{
		    //今日はおすもういえの〜回目の訪問
			var content = get_txtContents(commentSheetName.hanyou, 5);
			string[] split = content.txt.Split(new string[]{houmonPrfx}, StringSplitOptions.None);
			content.txt = split[0] + dataManager.instance.saveObj.openCloseApp + split[1];
			show_txtContents(content);
		}

		managementMsg();
	}

    #region おすもうさん発言用 生コメント
	//メルトリプル・カオス発言
	public int getIdx_Comment_maltiple(commentSheetName_maltiple sheet)
	{
		// Returns the cached position when the same enum is asked again; otherwise it scans by
		// name, logs an error when none matches and returns -1.
		var Idx = -1;
		if( currentCommentName_maltiple == sheet ){
			Idx = currentCommentNameIdx_maltiple;
		}
		
		else
		{
			string sheetName = sheet.ToString();
			
			for(int i = 0; i < comment_maltiple.sheets.Count; i++)
			{
				if( comment_maltiple.sheets[i].name == sheetName ){
					Idx = i;
					break;
				}
			}
			if(Idx == -1) Debug.LogError("commentSheetName内に存在しない値を指定しているよ。");
		}
		
		currentCommentName_maltiple = sheet;
		currentCommentNameIdx_maltiple = Idx;
		return Idx;
	}

    //メルトリプル・カオス発言
	public void showComment_maltiple(commentSheetName_maltiple sheet, int idx)
	{
		var sheetIdx = getIdx_Comment_maltiple(sheet);
		
		// Uses the first row with the given id and shows its lines in order, stopping at the first
		// empty one.
		for(int i = 0; i < comment_maltiple.sheets[sheetIdx].list.Count; i++)
		{
			if( comment_maltiple.sheets[sheetIdx].list[i].id == idx ){
				for(int j = 0; j < comment_maltiple.sheets[sheetIdx].list[i].comment.Length; j++){
					if(string.IsNullOrEmpty(comment_maltiple.sheets[sheetIdx].list[i].comment[j])) return;
					_showComment_maltiple(sheetIdx, i, j);
				}
				return;
			}
		}
	}

    //通常発言
	public void _showComment_maltiple(int sheetIdx, int listIdx, int contentIdx)
	{
		// Nothing from the maltiple sheets is shown while hasTutorial is true.
		if( dataManager.instance.saveObj.hasTutorial ) return;

		string msg = comment_maltiple.sheets[sheetIdx].list[ listIdx ].comment[contentIdx];
		if( string.IsNullOrEmpty(msg) ) return;
		
		var charaIdx = comment_maltiple.sheets[sheetIdx].list[ listIdx ].commentChara[contentIdx];
		// The entry at contentIdx in each parallel array belongs to the same line.
		var sp =  comment_maltiple.sheets[sheetIdx].list[ listIdx ].commentImg[contentIdx] > -1 ? 
		          sprites[comment_maltiple.sheets[sheetIdx].list[ listIdx ].commentImg[contentIdx]] : null;
		
		setAndShowTxt(msg, charaIdx, sp);
	}

    //本発言
	public int getIdx_Comment(commentSheetName sheet)
	{
		var Idx = -1;
		if( currentCommentName == sheet ){
			Idx = currentCommentNameIdx;
		}
		
		else
		{
			string sheetName = sheet.ToString();
			
			for(int i = 0; i < comment.sheets.Count; i++)
			{
				if( comment.sheets[i].name == sheetName ){
					Idx = i;
					break;
				}
			}
			if(Idx == -1) Debug.LogError("commentSheetName内に存在しない値を指定しているよ。");
		}
		
		currentCommentName = sheet;
		currentCommentNameIdx = Idx;
		return Idx;
	}

    //本発言
	public void showComment(commentSheetName sheet, int idx=-1, int length=1)
	{
		// Each of the `length` calls picks its row independently, so repeats are possible.
		var sheetIdx = getIdx_Comment(sheet);

		for(int i = 0; i < length; i++)
			_showComment(sheetIdx, idx);
	}

    //本発言
	public int getIdx_Comment_string(string sheetName)
	{
		var Idx = -1;
		if( currentCommentName_string == sheetName ){
			Idx = currentCommentName_stringIdx;
		}
		
		else
		{			
			for(int i = 0; i < comment.sheets.Count; i++)
			{
				if( comment.sheets[i].name == sheetName ){
					Idx = i;
					break;
				}
			}
			if(Idx == -1) Debug.LogError("commentSheetName内に存在しない値を指定しているよ。");
		}
		
		currentCommentName_string = sheetName;
		currentCommentName_stringIdx = Idx;
		return Idx;
	}

    //本発言
	void showComment_string(string sheetName, int idx=-1, int length=1)
	{
		// Same as showComment, but takes a sheet name, which lets the loop sheet names be used.
		var sheetIdx = getIdx_Comment_string(sheetName);

		for(int i = 0; i < length; i++)
			_showComment(sheetIdx, idx);
	}

    //本発言
	public void _showComment(int sheetIdx, int idx=-1)
	{
        //ランダム表示
		if(idx == -1){
			// Picks a random row and keeps its id in idx; the lookup below then uses that value as
			// the list position.
			var listIdx = UnityEngine.Random.Range(0, comment.sheets[sheetIdx].list.Count);
			idx = comment.sheets[sheetIdx].list[listIdx].id;
		}
		else
		{
			// The scan collects one contiguous run of rows with this id. For ids [3,5,5,5,7], id 5
			// gives positions [1,2,3], and the scan stops at the 7.
			if( _showCommentSheetIdx != sheetIdx || _showCommentIdxCurrent != idx ){
				_showCommentSheetIdx = sheetIdx;
				_showCommentIdxCurrent = idx;
				_showCommentIdx.Clear();

				bool firstFind = true;
				for(int i = 0; i < comment.sheets[sheetIdx].list.Count; i++)
				{
					if(comment.sheets[sheetIdx].list[i].id == idx){
						_showCommentIdx.Add(i);
						firstFind = false;
					}else if(!firstFind && _showCommentIdx.Count > 0){
						break;
					}
				}
			}
			// Range's upper bound is exclusive, so one of the collected rows is chosen; an empty
			// list returns without showing anything.
			var _idx = UnityEngine.Random.Range(0, _showCommentIdx.Count);//おさすもうさん被らないためにこれ使っている
			if( _showCommentIdx.Count > 0 ){
				idx = _showCommentIdx[_idx];
			}else{
				return;
			}
		}
		
		string msg = comment.sheets[sheetIdx].list[ idx ].comment;
		if( string.IsNullOrEmpty(msg) ) return;
		var charaIdx = comment.sheets[sheetIdx].list[ idx ].commentChara;
		var sp =  comment.sheets[sheetIdx].list[ idx ].commentImg > -1 ? sprites[comment.sheets[sheetIdx].list[ idx ].commentImg] : null;
		setAndShowTxt(msg, charaIdx, sp);
	}

    //おすもうさんの発言読み込む本発言
	public txtContents get_txtContents(commentSheetName sheet, int idx = -1)
	{
		var sheetIdx = -1;
		// Shares the getIdx_Comment cache, so a lookup here also updates what showComment reuses.
		if( currentCommentName == sheet ){
			sheetIdx = currentCommentNameIdx;
		}else{
			string sheetName = sheet.ToString();

			for(int i = 0; i < comment.sheets.Count; i++){
				if( comment.sheets[i].name == sheetName ){
					sheetIdx = i;
					break;
				}
			}
			if(sheetIdx == -1) Debug.LogError("commentSheetName内に存在しない値を指定しているよ。");
		}

		currentCommentName = sheet;
		currentCommentNameIdx = sheetIdx;
		
		// With -1 a random row position is used. Otherwise the id becomes the position of its
		// first matching row; if no row matches, idx keeps the id value.
		if(idx == -1){
			idx = UnityEngine.Random.Range(0, comment.sheets[sheetIdx].list.Count);
		}else{
			for(int i = 0; i < comment.sheets[sheetIdx].list.Count; i++)
			{
				if( comment.sheets[sheetIdx].list[i].id == idx){
					idx = i;
					break;
				}
			}
		}

		return new txtContents(){
			txt = comment.sheets[sheetIdx].list[ idx ].comment,
			colorIndex = comment.sheets[sheetIdx].list[ idx ].commentChara,
			sprite = comment.sheets[sheetIdx].list[ idx ].commentImg > -1 ? sprites[comment.sheets[sheetIdx].list[ idx ].commentImg] : null
		};
	}

    //テキストとキャラの色を変更して発言表示　おすもうさん特別発言やストーリー解放時に使用
	public struct txtContents {
		public string txt;
		public int colorIndex;
		public Sprite sprite;
	}
	
	public void show_txtContents(txtContents content)
	{
		// An empty template shows nothing.
		if(string.IsNullOrEmpty(content.txt)) return;
		setAndShowTxt(content.txt, content.colorIndex, content.sprite);
	}

    //コメント調整用
	public void setAndShowTxt(string txt, int colorIndex=0, Sprite sprite=null)
	{
		if(string.IsNullOrEmpty(txt)) return;
		// colorIndex must be a valid index into txtColor.
		Color color = txtColor[colorIndex];

		// A text containing a loop sheet name is replaced by one random line from that sheet. That
		// line comes back through here, so it is redirected again if it also contains a name.
		for(int i = 0; i < loopCommentName.Length; i++){
			if( txt.IndexOf(loopCommentName[i]) != -1 ){
				showComment_string(loopCommentName[i], -1, 1);
				return;
			}
		}
        nikonikoText.setAndShow(txt, sprite, color);
    }

    //本発言をループ
	IEnumerator loopMsgs(float time, System.Action callBack)
	{
		// One WaitForSeconds instance is reused. The first callback fires after a full interval,
		// and the loop runs until the coroutine is stopped or the object is destroyed.
		var waitTime = new WaitForSeconds(time);
		while(true)
		{
			yield return waitTime;
			callBack.Invoke();
		}
	}

    #endregion
}
