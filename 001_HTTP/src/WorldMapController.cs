/*
 * Turns pointer input on the world map into horizontal scrolling and level-button clicks. Drags
 * move mapPos, which is kept in hundredths of worldmap.offset and clamped to 0..maxOffset*100.
 * Releasing a drag sets a velocity that Update decays frame by frame, giving a glide that any
 * pointer down or SetMapPos stops. Each press is also recorded in lastPointerDownInfo, which other
 * scripts read through the static instance. Clicks raycast into the LevelButton layer and open the
 * touched level.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WorldMapController : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IEndDragHandler {
    /// <summary>
    /// Last press position; IsHandled stays false from a press until a consumer or the queued
    /// callback sets it back to true.
    /// </summary>
    public class LastPointerDownInfo {
        public bool IsHandled = true;
        public Vector2 Pointer = Vector2.zero;
    }

    public GameData gameData;
    public Animator mapAnimator;
    public Animator mapBackAnimator;
    public Animator mapForeAnimator;
    public LineRenderer lineRender;
    public WorldMap worldmap;
    float velocity;
    public LastPointerDownInfo lastPointerDownInfo = new LastPointerDownInfo();
    int moveParam;
    float speed = 50;
    float mapPos;

    Vector3[] roadVec;
    Vector3[] roadDetail;

    public static WorldMapController instance;

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }

    void Start() {
		var rect = GetComponentInParent<Canvas>().pixelRect;
	}

    public void SetMapPos(float offset) {
        mapPos = offset * 100;
        velocity = 0;
        dragTime = Time.time;
    }

    void Update() {
        if (velocity != 0) {
            velocity = Mathf.Lerp(velocity, 0, Time.deltaTime);
            mapPos -= velocity;
            mapPos = Mathf.Clamp(mapPos,0,worldmap.maxOffset*100);
            worldmap.offset = mapPos*0.01f;
        }
    }

    float dragTime;
    public void OnDrag(PointerEventData eventData) {
        // Scales the delta to a 720-pixel-high reference, so on a 1440-pixel screen a 10-pixel
        // move shifts mapPos by 5.
        var buffer = eventData.delta * (720f / Screen.height);
        mapPos -= buffer.x;
        mapPos = Mathf.Clamp(mapPos, 0, worldmap.maxOffset*100);
        worldmap.offset = mapPos*0.01f;
    }

    public void OnEndDrag(PointerEventData eventData) {
        // Momentum fades with the time since the press: a 0.4 s drag keeps 0.6 and a drag of 1 s
        // or longer keeps none. With speed 50, a last delta.x of 20 and deltaTime 0.016, that
        // gives 0.6*50*20*0.016 = 9.6.
        var buffer = 1 - (Time.time - dragTime);
        velocity = Mathf.Clamp01(buffer) * speed * eventData.delta.x * Time.deltaTime;
    }

    public void OnPointerDown(PointerEventData eventData) {
        velocity = 0;
        dragTime = Time.time;
        lastPointerDownInfo.IsHandled = false;
        lastPointerDownInfo.Pointer = eventData.position;
        // Character scripts test the press while IsHandled is false; the action handed to
        // LateUpdaterArg1 sets it back to true.
        LateUpdaterArg1.Instance.AddAction(s => { lastPointerDownInfo.IsHandled = true; }, null);
    }

    public void OnPointerClick(PointerEventData eventData) {
        // A press that moved more than 5 pixels in x is treated as a drag, not a click.
        if (Mathf.Abs(eventData.delta.x) > 5) {
            return;
        }
        var fromCamera = UIMainControl.instance.mainCam.GetComponent<Camera>();
        if (fromCamera == null) {
            return;
        }
        var ray = fromCamera.ScreenPointToRay(eventData.position);
        float distance = fromCamera.farClipPlane - fromCamera.nearClipPlane;
        int layerMask = 1 << LayerMask.NameToLayer("LevelButton");

        var rayHit = Physics2D.Raycast(ray.origin, ray.direction, distance, layerMask);
        UILevelButtonGO lbtn;
        if (rayHit.collider != null) {
            // Tagged parts of a level button resolve to their owner: the user picture one level
            // up, the request button two levels up.
            if (rayHit.collider.tag == "userpic") {
                lbtn = rayHit.transform.parent.GetComponent<UILevelButtonGO>();
                lbtn.ClickUserPic();
            } else if (rayHit.collider.tag == "requestbtn") {
                lbtn = rayHit.transform.parent.parent.GetComponent<UILevelButtonGO>();
                lbtn.ClickRequestButton();
            } else {
                lbtn = rayHit.collider.GetComponent<UILevelButtonGO>();
                if (!lbtn.isLock) {
                    lbtn.OnPointerClick(eventData);
                    GameManager.currentDataIdx = -1;
                    GameManager.currentLevelIdx = lbtn.levelID;
                    // When the daily chance check fails, the ready dialog opens instead.
                    if (!UIMainControl.instance.checkDailyChance()) {
                        UIMainControl.instance.OpenDialog((int)DialogIndex.READY);
                    }
                }
            }
        }
    }

}
