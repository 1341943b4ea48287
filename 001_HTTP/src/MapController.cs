/*
 * Scrolls a horizontal level-select map from drags and flings, keeping a scroll offset mapPos that
 * never goes below zero. Pointer events either change mapPos directly or set a velocity that
 * Update decays each frame. Both paths call UpdateMap, which places ten level buttons along a sine
 * curve for the levels in view, runs the line renderer through them and sets the move parameter on
 * three animators. A click that barely moved opens the ready dialog for the unlocked level under
 * the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapController : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IEndDragHandler 
{
	public GameData gameData;

	public Animator mapAnimator;
	public Animator mapBackAnimator;
	public Animator mapForeAnimator;

	public UILevelButton[] Levelcons;

	public LineRenderer lineRender;

	const float speed = 50.0f;
	float velocity = 0;
	int moveParam;

	int lastViewLevel = -1;

	float mapPos = 0;

	Vector3[] roadVec;
	Vector3[] roadDetail;

	public static MapController instance;

	void Awake()
	{
		instance = this;

		moveParam = Animator.StringToHash("move");

		roadVec = new Vector3[10] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero,
			Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero }; 
		roadDetail = new Vector3[10];

		lineRender.SetVertexCount(10);
	}
	void OnDestroy()
	{
		instance = null;
	}

	void Start()
	{
		UpdateMap();
	}

	void Update()
	{
		if (velocity != 0)
		{
			velocity = Mathf.Lerp(velocity, 0.0f, Time.deltaTime * 3.0f);
			mapPos -= velocity; 
			if (mapPos < 0) mapPos = 0;

			UpdateMap();
		}
	}

	public void UpdateMap()
	{
		// Index of the first visible level. For example, mapPos 520 gives (520-60)/230 = 2. Any
		// mapPos below 290 gives 0, because integer division truncates toward zero.
		int level = ((int)mapPos - 60) / 230;
		int idx = 0;

		Vector3[] newPos = new Vector3[10];

		for(int i=level; i<level+10; i++)
		{
			// Levels sit 230 units apart. With mapPos 520 and i = 2, this gives
			// (-520+100+460)*0.01-6 = -5.6 world units.
			float mapRatio = ((-mapPos + 100 + 230 * i) * 0.01f - 6.0f);
			Levelcons[idx].rectTransform.position = new Vector2(mapRatio, Mathf.Sin(i * 0.8f) * 0.4f - 1.6f);
			Vector3 posPosz = Levelcons[idx].rectTransform.anchoredPosition3D;
			posPosz.z = 20;
			Levelcons[idx].rectTransform.anchoredPosition3D = posPosz;
			Levelcons[idx].SetLevelID(i);

			newPos[idx] = Levelcons[idx].rectTransform.position;
			newPos[idx].z = -5.0f;

			if (idx == 0)
			{
				worldX = newPos[idx].x;
			}
			
			idx++;
		}
		for(int i=0 ; i<10; i++)
		{
			roadDetail[i] = newPos[i];
			lineRender.SetPosition(i, roadDetail[i]);
		}
		lastViewLevel = level;
		lastWorldX = worldX;
			
		// Repeat wraps the offset into [0,1), so mapPos 1000 gives about 0.2315. The back layer
		// moves at 3% of that rate.
		mapAnimator.SetFloat(moveParam, Mathf.Repeat(mapPos / 812.0f, 1.0f));
		mapBackAnimator.SetFloat(moveParam, Mathf.Repeat(mapPos / 812.0f * 0.03f, 1.0f));
		mapForeAnimator.SetFloat(moveParam, Mathf.Repeat(mapPos / 1200.0f, 1.0f));
	}

	float worldX;
	float lastWorldX;

	float dragTime;

	public void OnDrag( PointerEventData eventData )
	{
		mapPos -= eventData.delta.x;
		if (mapPos < 0) mapPos = 0;

		// While a fling is running, Update already redraws each frame.
		if (Mathf.Abs(velocity) < 0.01f) 
		{
			UpdateMap();
		}
	}

	public void OnEndDrag( PointerEventData eventData )
	{
		// A drag held more than one second after pointer down produces no fling.
		float multiple = Mathf.Clamp01(1.0f - (Time.time - dragTime));
		velocity = multiple * speed * eventData.delta.x * Time.deltaTime;
	}

	public void OnPointerDown( PointerEventData eventData )
	{
		velocity = 0.0f;
		dragTime = Time.time;
	}

	public void OnPointerClick( PointerEventData eventData )
	{
		// A click whose last pointer delta is over 5 pixels is ignored.
		if (Mathf.Abs(eventData.delta.x) > 5) return;
		
		int i=0;
		for( ; i<10 ; i++ )
		{
			if (RectTransformUtility.RectangleContainsScreenPoint(Levelcons[i].rectTransform, eventData.position, Camera.main))
			{
				if (Levelcons[i].isLock)
				{
					break;
				}

				Levelcons[i].OnPointerClick(eventData);

				GameManager.currentLevelIdx = Levelcons[i].levelID;
				UIMainControl.instance.OpenDialog((int)DialogIndex.READY);
				break;
			}
		}
	}
}
