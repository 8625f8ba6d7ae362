/*
 * Controls one character in a 2D scene. On each myUpdate tick from gameManager, while time is not
 * stopped, it steps toward a target point and takes further points from a queue. Outside code
 * steers it with startMove, addNextPosition and clearNextLastAndAddPosition, and autoMove switches
 * it to random wandering run by a coroutine. Bumping into something while wandering pauses it
 * briefly. A second coroutine deactivates it once it leaves the camera view. Walk, eat and idle
 * sprites come from dataManager's per-character data and go through the paraparaAnime base calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class chara : paraparaAnime {

    [SerializeField]
    private int charaID;
    [SerializeField]
    protected BoxCollider2D col;
    [SerializeField]
    protected Rigidbody2D rigid;
    public int Money {
        get {
            // Looked up by charaID on each read rather than cached.
            return dataManager.instance.charaState.param[charaID].money;
        }
    }
    public int CharaID
    {
        get {
            return charaID;
        }
    }
    public bool isFocus {
        get;
        private set;
    }
    private Coroutine autoMoveCoroutine;//Randomに動く
    private Coroutine outOfScreenDestroyCharaCoroutine;//画面外にでたらDestroyする
    private bool waitingAnime;
    /// <summary>
    /// Vector2.zero means there is no target: myUpdate only moves while this is non-zero, so a
    /// target exactly at the origin stops the character.
    /// </summary>
    private Vector2 targetPos = new Vector2();
    private List<Vector2> targetPosPool = new List<Vector2>();
    public List<Vector2> TargetPosPool
    {
        get {
            return targetPosPool;
        }
    }
    private string myID = string.Empty;
    /// <summary>
    /// Reading MyID also marks the character as focused, which stops a collision pause from
    /// restarting wandering; checkMyID returns the same id without that side effect.
    /// </summary>
    public string MyID{
        get {
            isFocus = true;
            return myID;
        }
        set {
            myID = value;
        }
    }
    public string checkMyID{
        get {
            return myID;
        }
    }
    public bool startDestroy {
        get;
        private set;
    }
    private Vector3 movePos = Vector3.zero;

    /// <summary>
    /// Lengths of one wandering walk, picked at random by autoMoveLoop.
    /// </summary>
    private float[] autoLoopStopTime = new float[] {1.0f,1.5f,2.0f,2.5f,3.0f,4.0f};
    void Awake() {
        // GetInstanceID is unique per live object, so the string identifies this character for
        // fieldPos matching.
        myID = gameObject.GetInstanceID().ToString();
        init();
    }
    void OnEnable() {
        gameManager.instance.myUpdate.AddListener(myUpdate);
    }
    void OnDisable() {
        gameManager.instance.myUpdate.RemoveListener(myUpdate);
    }
    void init() {
        isFocus = false;
		waitingAnime = false;
        // Restores a solid, physics-driven body on the "under" sorting layer; startMove switches
        // to trigger and kinematic while heading for a target.
        col.isTrigger = false;
        rigid.bodyType = RigidbodyType2D.Dynamic;
        render.sortingLayerName = "under";
        startDestroy = false;
    }
    void myUpdate() {
        if (gameManager.instance.isStopTime) 
        {
            return;
        }
        if (targetPos != Vector2.zero)
        {
            // Queued points are pulled in only when within 0.15 units of the current target; with
            // an empty queue the character keeps heading for the last target.
            if (targetPosPool.Count > 0)
            {
                var distance = Vector2.Distance(transform.position, targetPos);
                if (distance < 0.15f)
                {
                    targetPos = targetPosPool[0];
                    targetPosPool.RemoveAt(0);
                }
            }
            var angle = Mathf.Atan2(targetPos.y - this.transform.position.y, targetPos.x - this.transform.position.x);
            movePos = this.transform.position;
            // Cos and sin of the angle form a unit vector, so the speed is one world unit per
            // second whatever the distance.
            movePos.x += Time.deltaTime * Mathf.Cos(angle);
            movePos.y += Time.deltaTime * Mathf.Sin(angle);
            // z follows y so lower characters get a smaller z; for example y = 5 gives z = 0.1 and
            // y = -5 gives -0.1.
            movePos.z = this.transform.position.y * 0.02f;
            this.transform.position = movePos;
        }
    }
    public void startMove(Vector2 pos){
        stopAutoMove();
        // A trigger collider on a kinematic body lets it pass through others without being pushed
        // off its path.
        col.isTrigger = true;
        rigid.bodyType = RigidbodyType2D.Kinematic;
        targetPos = pos;
        startAnime(charaMoveState.walk);
    }
    public void stopMove(){
        stopAnime();
        col.isTrigger = false;
        targetPos = Vector2.zero;
    }

    public void addNextPosition(Vector2 pos)
    {
        targetPosPool.Add(pos);
    }
    public void clearAllNextPosition(){
        if (targetPosPool.Count > 0)
        {
            targetPosPool.Clear();
        }
    }
    /// <summary>
    /// Replaces only the final destination. With no target it sets pos and drops the queue. A queue
    /// [A, B] becomes [A, pos] and a queue [A] becomes [pos]. With a target but an empty queue, the
    /// target itself becomes pos.
    /// </summary>
    public void clearNextLastAndAddPosition(Vector2 pos) {
        if (targetPos == Vector2.zero)
        {
            targetPos = pos;
            clearAllNextPosition();
        }else if (targetPosPool.Count > 0)
        {
            if(targetPosPool.Count == 1)
            {
                clearAllNextPosition();
                targetPosPool.Add(pos);
            }
            else
            {
                targetPosPool.RemoveAt(targetPosPool.Count - 1);
                targetPosPool.Add(pos);
            }
        }
        else
        {
            targetPos = pos;
        }
    }

    public void setCharaID(int _charaID){
        charaID = _charaID;
        render.sprite = dataManager.instance.loadSprite(contentsType.chara,dataManager.instance.charaSprite.chara[charaID].idleImgName);
        init();
        // Reapplies the y-based depth so the object sorts correctly at its current place.
        transform.position = new Vector3(transform.position.x,transform.position.y,transform.position.y *0.02f);
        foreach (Transform child in gameObject.transform)
        {
            // Children tagged "new" are destroyed whenever the character id is reassigned.
            if(child.tag == "new"){
                Destroy(child.gameObject);
            }
        }
    }

    public void loadingInit(){
        rigid.bodyType = RigidbodyType2D.Kinematic;
    }

    public void autoMove(){
        stopMove();
        isFocus = false;
		// waitingAnime lets OnCollisionEnter2D react once; the first collision clears it.
		waitingAnime = true;
        rigid.bodyType = RigidbodyType2D.Dynamic;
        if(autoMoveCoroutine != null){
            StopCoroutine(autoMoveCoroutine);
        }
        autoMoveCoroutine = StartCoroutine(autoMoveLoop());
    }
    void stopAutoMove() {
        if(autoMoveCoroutine != null){
            StopCoroutine(autoMoveCoroutine);
        }
    }
    IEnumerator autoMoveLoop(){
        while (true)
        {
            startAnime(charaMoveState.walk);
            // Picks a point up to 5 units away on each axis. The character walks for one of the
            // listed durations, then stands idle for 3 to 8 seconds.
            targetPos.x = transform.position.x + Random.Range(-5.0f, 5.0f);
            targetPos.y = transform.position.y + Random.Range(-5.0f, 5.0f);
            // The int overload of Random.Range excludes its upper bound, so the index stays within
            // 0 to 5.
            yield return new WaitForSeconds(autoLoopStopTime[Random.Range(0,autoLoopStopTime.Length)]);
            targetPos = Vector2.zero;
            stopAnime();
            yield return new WaitForSeconds(Random.Range(3.0f, 8.0f));
        }
    }
    public void setLayer(int i){
        render.sortingOrder = i;
    }
    public int getLayer(){
        return render.sortingOrder;
    }

    public void changeSprite(string name){
        render.sortingLayerName = name;
    }


    public void startAnime(charaMoveState animeType) {
        switch (animeType)
        {
            case charaMoveState.walk:
                _startAnime(
                    dataManager.instance.loadSprites(contentsType.chara,dataManager.instance.charaSprite.chara[charaID].walkImgName),
                    dataManager.instance.charaSprite.chara[charaID].walkAnimeSpeed,
                    0,
                    0
                );
                break;
            case charaMoveState.eat:
                _startAnime(
                    dataManager.instance.loadSprites(contentsType.chara, dataManager.instance.charaSprite.chara[charaID].eatImgName),
                    dataManager.instance.charaSprite.chara[charaID].eatAnimeSpeed,
                    dataManager.instance.charaSprite.chara[charaID].eatMaxIntervalCount,
                    dataManager.instance.charaSprite.chara[charaID].eatInterval
                );
                break;
            case charaMoveState.idle:
                stopAnime();
                break;
        }
    }
    private void stopAnime() {
        _stopAnime(dataManager.instance.loadSprite(contentsType.chara, dataManager.instance.charaSprite.chara[charaID].idleImgName));
    }
    public void outOfScreenDestroyChara() {
        startDestroy = true;
        if(outOfScreenDestroyCharaCoroutine != null) {
            StopCoroutine(outOfScreenDestroyCharaCoroutine);
        }
        outOfScreenDestroyCharaCoroutine = StartCoroutine(_outOfScreenDestroyChara());
    }
    IEnumerator _outOfScreenDestroyChara() {
        float margin = 0.25f;
        float negativeMargin = -margin;
        // Viewport coordinates run 0 to 1 across the view. With the 0.25 margin the character is
        // removed only past -0.25 or 1.25 on either axis, for example at x = 1.3.
        float positiveMargin = 1f + margin;
        WaitForSeconds waitTime = new WaitForSeconds(2f);
        while (true) {
            yield return waitTime;
            Vector3 positionInScreen = Camera.main.WorldToViewportPoint(transform.position);
            positionInScreen.z = transform.position.z;
            if ((positionInScreen.x <= negativeMargin || positionInScreen.x >= positiveMargin) ||
                (positionInScreen.y <= negativeMargin || positionInScreen.y >= positiveMargin)) {
                destroyChara();
				yield break;
			}
        }
    }

    void OnCollisionEnter2D(Collision2D col){
        if(!isFocus && waitingAnime){
			waitingAnime = false;
			stopAutoMove();
			stopMove();
			// Waits 1 to 2 seconds, then resumes wandering only if nothing focused the character
			// meanwhile.
			StartCoroutine(delay());

        }
    }

	IEnumerator delay(){
		yield return new WaitForSeconds(Random.Range(1f,2f));
		if(!isFocus){
			autoMove();
		}
	}


    public void destroyChara() {
        stopMove();
        clearAllNextPosition();
        if (autoMoveCoroutine != null) {
            StopCoroutine(autoMoveCoroutine);
        }
        if (outOfScreenDestroyCharaCoroutine != null) {
            StopCoroutine(outOfScreenDestroyCharaCoroutine);
        }
        init();
        // init resets the flags and physics first; the object is then deactivated, not destroyed.
        gameObject.SetActive(false);
    }

}
