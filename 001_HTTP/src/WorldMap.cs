/*
 * Builds a horizontally scrolling world map out of the serialized map data and keeps only the
 * objects near the scroll position alive. Awake regroups the mission table into stages of three
 * missions. Start sorts every map object into one list, spawns those inside a window around offset
 * under a root object, and records level positions. Update moves that root whenever offset
 * changes, shifts layered objects by depth for parallax, returns objects that leave the window to
 * the LeanPool pool and spawns those that enter it. AnimateUnlock and MoveTo tween offset, and
 * each step of the tween drives that same Update path; a second set of methods builds and toggles
 * one group per map column instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using System;


public class WorldMap : MonoBehaviour
{
    #region variables and properties

    /// <summary>
    /// Number of one-unit columns the column-group methods build; _Start overwrites it with the map
    /// width.
    /// </summary>
    public int viewSize = 30;

    public Camera WorldmapCharCamera;
    public WorldMapDataSerialize world;
    public mission_table mission;

    /// <summary>
    /// First map column the column-group methods render; RenderMapGroup puts column index into
    /// group slot index - currIdx.
    /// </summary>
    public int currIdx = 0;
    /// <summary>
    /// Scroll position in map units; the spawn root is placed at x = -offset. Write it through the
    /// offset property so listeners are told of changes.
    /// </summary>
    public float _offset = 0.0f;
    /// <summary>
    /// Half of the visibility window [offset - cameraWidth, offset + 2 * cameraWidth]; Start sets
    /// 16 and _Start sets 14.
    /// </summary>
    public float cameraWidth;
	public float maxOffset = 0.0f;

    public GameObject LevelIcon;
	public GameObject Roadprefab;

	/// <summary>
	/// Transform position after Awake; every spawned object's position is measured from it.
	/// </summary>
	private Vector3 origin;
	private Vector3 originLevel;

	public GameObject basicPrefab;
	GameObject bgRoot;
	GameObject spawnedObject;

	public RectTransform level;
    public List<UILevelButtonGO> levelList;
	public List<UILevelButtonGO> levelActiveList;
	/// <summary>
	/// Level world positions indexed by levelID - 1, filled in Start and read by Start and MoveTo.
	/// </summary>
	public List<Vector3> levelPositionList = new List<Vector3>();

	public Sprite roadSprOn;
	public Sprite roadSprOff;
	

	public Transform endPanel;
	public Transform endFog;

	/// <summary>
	/// Every map object Start collects, except prefabs tagged cloud, which are spawned once and
	/// never tracked.
	/// </summary>
	List<WMObject> bgobject = new List<WMObject>();
	List<GameObject> activeBgobject = new List<GameObject>();
	/// <summary>
	/// Maps each currently spawned key to its pooled GameObject; entries are added and removed
	/// together with activeBgobjectKey, so the two stay in step.
	/// </summary>
	Dictionary<WMObject, GameObject> objectDict = new Dictionary<WMObject, GameObject>();
	/// <summary>
	/// activeBgobjectKey holds spawned keys, deactiveBgobjectKey holds keys waiting to enter the
	/// window, and removeBgobjectKey is scratch space for moves between them.
	/// </summary>
	List<WMObject> activeBgobjectKey = new List<WMObject>();
	List<WMObject> deactiveBgobjectKey = new List<WMObject>();
	List<WMObject> removeBgobjectKey = new List<WMObject>();

	List<GameObject> bgGroupParent; //parent for bg group
	List<Transform> viewGroup;
	List<Transform>[] viewBGGroup;
	List<GameObject> viewLevelGroup;

	/// <summary>
	/// Holds the character camera's y and z from Start; only its x is replaced with offset.
	/// </summary>
	Vector3 worldmapCharCameraPosCache = Vector3.zero;


	/// <summary>
	/// The event fires before _offset is stored, so a handler that reads offset still sees the old
	/// value; assigning the same value raises nothing.
	/// </summary>
	public float offset
	{
		set
		{
			if(_offset!= value && OnOffsetChanged != null)
			{
				OnOffsetChanged(value);
			}

			_offset = value;
		}
		get{return _offset;}
	}

	//Event
	public event Action<float> OnOffsetChanged;
	#endregion

	#region normal
    /// <summary>
    /// Runs before Start, which reads GameManager.maxStageData, so the stage list is in place
    /// first.
    /// </summary>
    void Awake()
    {
        // Puts the map origin at the bottom-left of the main camera's view; with orthographicSize
        // 5 and aspect 1.6 it lands at (-8, -5, -15).
        transform.position = new Vector3(-Camera.main.orthographicSize * Camera.main.aspect, -Camera.main.orthographicSize, -15);
		List<StageData> newListStage = new List<StageData>();

		// Rows are read in runs of three, one stage per run, so the table length must be a
		// multiple of three; rows 0-2 form the first stage, with its stage and chapter taken from
		// row 0.
		for(int i =0;i<mission.dataArray.Length;i+=3)
		{
			StageData stageData = new StageData()
			{
				stageIdx = mission.dataArray[i].Stage,
				chapterIdx = mission.dataArray[i].Chapter,

				missions = new MissionData[]
				{
					new MissionData()
					{
						type = mission.dataArray[i].Mission_type,
						value = mission.dataArray[i].Value,
						gold = mission.dataArray[i].Gold,
						stamp = mission.dataArray[i].Stamp,
						stone = mission.dataArray[i].Stone
					},

					new MissionData()
					{
						type = mission.dataArray[i+1].Mission_type,
						value = mission.dataArray[i+1].Value,
						gold = mission.dataArray[i+1].Gold,
						stamp = mission.dataArray[i+1].Stamp,
						stone = mission.dataArray[i+1].Stone
					},

					new MissionData()
					{
						type = mission.dataArray[i+2].Mission_type,
						value = mission.dataArray[i+2].Value,
						gold = mission.dataArray[i+2].Gold,
						stamp = mission.dataArray[i+2].Stamp,
						stone = mission.dataArray[i+2].Stone
					}
				}
			};

			newListStage.Add(stageData);
		}

		GameManager.stageData = newListStage;

		GameManager.UpdateMaxStage();

    }

	void Start () 
	{
		// Parent of every pooled object; moving it scrolls the whole map at once.
		bgRoot = new GameObject ("WorldMap_BG_ROOT");
		cameraWidth = 16f;

		// This value is replaced below by the x of the last available stage.
		maxOffset = world.worldMapData.width -cameraWidth;

		// Runtime template for sprite objects; the pool clones it and spawnBGObject assigns the
		// sprite.
		basicPrefab = new GameObject("bgObject");

		basicPrefab.AddComponent<SpriteRenderer>();


		Roadprefab = new GameObject("Road");
		Roadprefab.AddComponent<RoadMaker> ();

		int sum = world.worldMapData.rawObjects.Count;

		for(int i =0;i< sum;++i)
		{
			foreach(var bgobj in world.worldMapData.rawObjects[i].bg_objects)
			{
				bgobject.Add (bgobj);
			}


			foreach(var bgprefab in world.worldMapData.rawObjects[i].bgprefab_objects)
			{
				// Clouds are spawned once here and never enter the visibility bookkeeping.
				if(bgprefab.prefab.tag == "cloud")
				{
					spawnedObject = Lean.LeanPool.Spawn(bgprefab.prefab,bgprefab.position + this.transform.position ,bgprefab.rotation, bgRoot.transform); 
					spawnedObject.transform.localScale = bgprefab.scale;
				}
				else
				{
					bgobject.Add (bgprefab);
				}
			}



			foreach(var level in world.worldMapData.rawObjects[i].level_objects)
			{
				bgobject.Add (level);

				// Insert needs levelID - 1 to be no larger than the current count, so levels must
				// arrive in an order that keeps this true, such as IDs 1, 2, 3 in turn.
				levelPositionList.Insert(level.levelID - 1,level.position + this.transform.position);
			}


		}

		spawnedObject = null;

		float halfWidth = Camera.main.orthographicSize * Camera.main.aspect;

		// Scrolling ends at the x of the highest available stage; maxStageData is 1-based.
		maxOffset = levelPositionList[GameManager.maxStageData-1].x;

		endPanel.parent = bgRoot.transform;
		endFog.parent = bgRoot.transform;

		endPanel.localPosition = new Vector3(maxOffset + halfWidth * 0.5f,endPanel.position.y,endPanel.position.z);
		endFog.localPosition = new Vector3(maxOffset + halfWidth-2.53f,endFog.position.y,endFog.position.z);


		// lastPlayedLevel is used directly as a 0-based index; negative x values are raised to 0.
		offset =Mathf.Max(levelPositionList[PlayerData.instance.lastPlayedLevel].x,0);

		WorldMapController.instance.SetMapPos (offset);

		origin = this.transform.position;
		
		sum = bgobject.Count;

		// Only x and y are replaced, so the root keeps the origin's z.
		Vector3 pos = origin;
				pos.x = -offset;
				pos.y = 0;

		bgRoot.transform.position = pos;

		for (int i =0; i< sum;++i)
		{

			pos = origin;

			// Objects with depth strictly between 0 and maxDepth get a parallax shift of offset *
			// depth / (maxDepth + 1); with maxDepth 4, depth 2 and offset 10 the shift is 10 - 10
			// * 0.6 = 4, so they appear to move slower than the root.
			if(bgobject[i].depth < world.worldMapData.maxDepth && bgobject[i].depth > 0)
			{
				float md = offset -  offset * (1.0f - (bgobject[i].depth)/ (world.worldMapData.maxDepth + 1.0f) );
				pos.x += md;
			}

			// With cameraWidth 16 and offset 10 the window is map x -6 to 42, one width behind the
			// view and two ahead.
			if((bgobject[i].position.x+pos.x  >= offset - cameraWidth && bgobject[i].position.x+pos.x  <= offset + cameraWidth*2))
			{
				spawnBGObject (bgobject[i],pos);

				// spawnBGObject reports its result through the spawnedObject field. It is null when a
				// level object is beyond the max stage, and such keys are then neither active nor
				// deactive, so they are never spawned later.
				if(spawnedObject != null)
				{
					activeBgobject.Add(spawnedObject);
					objectDict.Add (bgobject[i],spawnedObject);
					activeBgobjectKey.Add (bgobject[i]);
				}
			}
			else
				deactiveBgobjectKey.Add (bgobject[i]);
				
		}

		// Must run after the spawning above, because GetActiveLevelIcon finds only icons that are
		// already spawned.
		AnimateUnlock ();

		worldmapCharCameraPosCache = WorldmapCharCamera.transform.position;

        // Matching lastOffset to offset keeps the first Update from redoing the work Start just
        // did.
        lastOffset = offset;
    }
	private float lastOffset = 0;
    /// <summary>
    /// Does work only on frames where offset differs exactly from the value seen last time.
    /// </summary>
    void Update()
    {
		if(lastOffset == offset)
		{
			return;
		}
		float offsetCache = offset;
		Vector3 tempPos = origin;
			tempPos.x =  -offsetCache;
			tempPos.y =  0;

		bgRoot.transform.position = tempPos;

		// The character camera follows offset directly, without the root's sign flip.
		worldmapCharCameraPosCache.x = offset;
		WorldmapCharCamera.transform.position = worldmapCharCameraPosCache;

		WMObject wmobj;
		Vector3 pos2 = Vector3.zero;
		float md1 = 0;
		List<WMObject>.Enumerator iter = activeBgobjectKey.GetEnumerator();
		while(iter.MoveNext())
		{
			wmobj = iter.Current;
			pos2 = origin;
			
			if(wmobj.depth < world.worldMapData.maxDepth && wmobj.depth > 0)
			{
				md1 = offset - offset * (1.0f - (wmobj.depth)/ (world.worldMapData.maxDepth + 1.0f) );
				pos2.x += md1;
			}

			
			// Active objects are repositioned every time offset moves, since the parallax shift
			// depends on offset.
			objectDict[wmobj].transform.localPosition = wmobj.position + pos2;
			
			// Objects that leave the window go back to the pool and wait in the deactive list.
			if(wmobj.position.x + pos2.x >= offsetCache - cameraWidth && wmobj.position.x + pos2.x <= offsetCache + cameraWidth*2)
			{
				
			}
			else
			{
				activeBgobject.Remove(objectDict[wmobj]);
				Lean.LeanPool.Despawn(objectDict[wmobj],0);
				objectDict.Remove(wmobj);
				removeBgobjectKey.Add(wmobj);
				deactiveBgobjectKey.Add(wmobj);
			}
		}
		
		
		
		// Keys are removed after the loop because changing activeBgobjectKey while its enumerator
		// runs would throw.
		foreach(WMObject key in removeBgobjectKey)
		{
			activeBgobjectKey.Remove(key);
		}
		removeBgobjectKey.Clear ();

		// Keys whose new position enters the window are spawned and moved to the active list,
		// again through removeBgobjectKey.
		iter = deactiveBgobjectKey.GetEnumerator ();
		while(iter.MoveNext ())
		{
			wmobj = iter.Current;
			pos2 = origin;
			
			if(wmobj.depth < world.worldMapData.maxDepth && wmobj.depth > 0)
			{
				md1 = offset - offset * (1.0f - (wmobj.depth)/ (world.worldMapData.maxDepth + 1.0f) );
				pos2.x += md1;
			}
			
			if(wmobj.position.x+pos2.x  >= offsetCache - cameraWidth && wmobj.position.x+pos2.x  <= offsetCache + cameraWidth*2)
			{
				spawnBGObject (wmobj,pos2);
				
				// A level beyond maxStageData returns null and stays in the deactive list, to be
				// tried again on later moves.
				if(spawnedObject != null)
				{
					activeBgobject.Add(spawnedObject);
					objectDict.Add (wmobj,spawnedObject);
					
					objectDict[wmobj].transform.localPosition = wmobj.position + pos2;

					removeBgobjectKey.Add(wmobj);
					activeBgobjectKey.Add (wmobj);
				}
			}
		}
		
		foreach(WMObject key in removeBgobjectKey)
		{
			deactiveBgobjectKey.Remove(key);
		}
		removeBgobjectKey.Clear ();

        lastOffset = offset;
	}
	
	/// <summary>
	/// Writes the spawned object to spawnedObject, or null for an out-of-range level. Callers
	/// read spawnedObject right after the call.
	/// </summary>
	private void spawnBGObject(WMObject bgobject, Vector3 newPos)
	{
		// The key's runtime type picks what to spawn: a sprite clone, its own prefab, or a level
		// icon with a road.
		if(bgobject is WMBGObject)
		{
			spawnedObject = Lean.LeanPool.Spawn (basicPrefab,bgobject.position + newPos, bgobject.rotation,bgRoot.transform);
			spawnedObject.GetComponent<SpriteRenderer>().sprite =  world.worldMapData.sprites[(bgobject as WMBGObject).spriteID];
			spawnedObject.transform.localScale = bgobject.scale;
		}
		else if(bgobject is WMBGPrefabObject)
		{
			spawnedObject = Lean.LeanPool.Spawn((bgobject as WMBGPrefabObject).prefab,bgobject.position+ newPos,bgobject.rotation,bgRoot.transform); 
			spawnedObject.transform.localScale = bgobject.scale;
		}
		else if(bgobject is WMLevelObject)
		{
			spawnLevelObject(bgobject as WMLevelObject,newPos);
		}
	}
	private void spawnLevelObject(WMLevelObject bgObject, Vector3 newPos)
	{
		Texture t = WorldMapController.instance.lineRender.material.GetTexture("_MainTex");
		float textureWidth = (float)t.width / (float)t.height * world.worldMapData.lineWidth;


		// Levels past maxStageData are not shown at all, and the caller gets spawnedObject = null.
		if(bgObject.levelID > GameManager.maxStageData)
		{
			spawnedObject = null;
			return;
		}

		// The icon is spawned without position and then placed by localPosition under bgRoot, so
		// it moves with the root.
		spawnedObject = Lean.LeanPool.Spawn(LevelIcon);
		spawnedObject.transform.parent = bgRoot.transform;
		spawnedObject.transform.localPosition = bgObject.position + newPos;
		spawnedObject.transform.localScale = Vector3.one;

		UILevelButtonGO levelGO = spawnedObject.GetComponent<UILevelButtonGO>();

		// Icons take 0-based IDs, one less than the map's levelID.
		levelGO.SetLevelID(bgObject.levelID - 1);
		
		// The last available stage gets no road; a road needs at least two points, and only
		// road[0] and road[1] are used.
		if(bgObject.road != null && bgObject.levelID < GameManager.maxStageData)
		{
			if(bgObject.road.Count >= 2)
			{
				GameObject roadGO = Lean.LeanPool.Spawn(Roadprefab);
				RoadMaker road = roadGO.GetComponent<RoadMaker>();
				roadGO.transform.parent = bgRoot.transform;
				roadGO.transform.position = bgRoot.transform.position;
				
				road.roadspr = roadSprOn;
				road.roadsprOff = roadSprOff;
				road.interval = 0.35f;
				// Road ends are turned from the road object's local space into world points; the
				// road object sits at the root's position.
				road.startPos = roadGO.transform.TransformPoint(bgObject.road[0] + newPos);
				road.endPos = roadGO.transform.TransformPoint(bgObject.road[1] + newPos);
				
				// With openLevelCount 5, roads of levels 1-5 are drawn open; while an unlock is
				// pending the count drops to 4, so the road of level 5 starts closed for
				// AnimateUnlock to open.
				int tempMaxStage = PlayerData.instance.openLevelCount;
				
				if(GameManager.lastUnlockLevelID > 0)
					tempMaxStage -= 1;
				
				// A road is drawn open only when the tempMaxStage count reaches this level.
				if( tempMaxStage< bgObject.levelID)
				{
					road.UpdatePos(false);
				}
				else
				{
					road.UpdatePos(true);
				}
				
				levelGO.nextRoad = road;
			}
			else
				levelGO.nextRoad = null;
		}
	}
	
    /// <summary>
    /// idx is 0-based and matched against levelID idx + 1; returns null when that level is not
    /// currently spawned.
    /// </summary>
    public UILevelButtonGO GetActiveLevelIcon(int idx)
	{
		List<WMObject>.Enumerator iter = activeBgobjectKey.GetEnumerator(); 

		while (iter.MoveNext())
		{
			WMObject bgobj = iter.Current;
			if(bgobj is WMLevelObject && (bgobj as WMLevelObject).levelID == idx + 1)
			{
				return objectDict[bgobj].GetComponent<UILevelButtonGO>();
			}
		}
		return null;
	}
	/// <summary>
	/// Refreshes only the level icons now in the window.
	/// </summary>
	public void UpdateActiveLevelIcon()
	{
		WMObject bgobj;

		List<WMObject>.Enumerator iter = activeBgobjectKey.GetEnumerator ();

		while (iter.MoveNext()) 
		{
			bgobj = iter.Current;
			if(bgobj is WMLevelObject )
			{
				objectDict[bgobj].GetComponent<UILevelButtonGO>().UpdateLevelIcon();
			}
		}
	}

	#endregion
	#region not use
	/// <summary>
	/// Column-group version: one transform per integer map column in the main layer, one per
	/// background layer and one under level. Columns are later switched on or off instead of
	/// spawning objects.
	/// </summary>
	void _Start()
	{
		levelList = new List<UILevelButtonGO>();

		cameraWidth = 14f;

		maxOffset = world.worldMapData.width -cameraWidth;

		viewSize = (int)world.worldMapData.width;

		origin = this.transform.position;
		originLevel = level.position;

		viewLevelGroup = new List<GameObject>();
		viewGroup = new List<Transform>();
		bgGroupParent  = new List<GameObject>();


		viewBGGroup = new List<Transform>[world.worldMapData.maxDepth];

		int i = 0;
		
		GameObject temp;

		// Creates maxDepth - 1 layer parents, one for each depth from 1 to maxDepth - 1.
		for(i = 0; i<world.worldMapData.maxDepth -1; i++)
		{
			temp = new GameObject("WorldMap_BG_" + i);
			temp.transform.position = this.transform.position;
			bgGroupParent.Add(temp);

			viewBGGroup[i] = new List<Transform>();
		}

		// Each column group sits i units right of its parent, and RenderMapGroup places objects
		// relative to it.
		for(i =0; i<viewSize; ++i)
		{
			temp = new GameObject("group_"+ i);
			temp.transform.parent = this.transform;
			temp.transform.localPosition = Vector3.right * i;

			viewGroup.Add(temp.transform);

			for(int j = 0; j<world.worldMapData.maxDepth -1; j++)
			{
				temp = new GameObject("group_"+ i);
				temp.transform.parent = bgGroupParent[j].transform;
				temp.transform.localPosition = Vector3.right * i;
				
				viewBGGroup[j].Add(temp.transform);
			}




			temp = new GameObject("group_"+ i);
			temp.transform.parent = level;
			temp.transform.position = this.transform.position + Vector3.right * i;
			temp.transform.localScale = Vector3.one;

			viewLevelGroup.Add(temp);
		}

		UpdateWorldMap ();
		UpdateWorldMapIcon ();

		float halfWidth = Camera.main.orthographicSize * Camera.main.aspect;
		
		maxOffset = levelList[GameManager.maxStageData-1].transform.position.x;

		endPanel.position = new Vector3(maxOffset + halfWidth * 0.5f,endPanel.position.y,endPanel.position.z);
		endFog.position = new Vector3(maxOffset + halfWidth-2.53f,endFog.position.y,endFog.position.z);
		
		offset =levelList[PlayerData.instance.lastPlayedLevel].transform.position.x;
		
		WorldMapController.instance.SetMapPos (offset);

		Vector3 tempPos = origin;
				tempPos.x = tempPos.x - offset;

		this.transform.position = tempPos;

		// Columns from offset + 5 widths onward start hidden; offset 10 with width 14 hides
		// columns from 80 on.
		int sum = (int)(offset + cameraWidth * 5);

		for(i = sum ; i< viewGroup.Count; ++i)
		{
			viewGroup[i].gameObject.SetActive(false);
			viewLevelGroup[i].gameObject.SetActive(false);
		}

		AnimateUnlock ();
		
		worldmapCharCameraPosCache = WorldmapCharCamera.transform.position;
	}

	/// <summary>
	/// A new-character dialog takes priority over the hidden-stage toggle; both flags are cleared
	/// whichever branch ran, so each request is acted on at most once.
	/// </summary>
	void CheckNeedNewPopup()
	{
		if(GameManager.needNewCharPopup)
		{
			UIMainControl.instance.OpenDialog((int)DialogIndex.NEW_CHARACTER);
		}
		else if(GameManager.needNewHiddenStagePopup)
		{
			Toggle hidden = UISummary.instance.handle.GetComponent<Toggle>();
			hidden.isOn = true;	
		}

		GameManager.needNewCharPopup = false;
		GameManager.needNewHiddenStagePopup = false;
	}

	/// <summary>
	/// Plays the unlock of level lastUnlockLevelID + 1: opens the road from level
	/// lastUnlockLevelID, scrolls to the next icon, then moves the local user's picture and clears
	/// the pending unlock.
	/// </summary>
	public void AnimateUnlock()
	{

		if(GameManager.lastUnlockLevelID > 0)
		{	int lastUnlockLevelID = GameManager.lastUnlockLevelID;

			// The last stage has no next level to scroll to, so the flag is cleared and the popup
			// check is skipped.
			if (lastUnlockLevelID == GameManager.maxStageData)
			{
				GameManager.lastUnlockLevelID = -1;
				return;
			}

			// Input is switched off for the whole animation and switched back on in the completion
			// callback.
			EventSystem es = EventSystem.current;
			es.enabled = false;
		
			if(FacebookManager.FriendProfressDict.ContainsKey(lastUnlockLevelID -1))
				FacebookManager.FriendProfressDict.Remove(lastUnlockLevelID -1);

			if(FacebookManager.FriendProfressDict.ContainsKey(lastUnlockLevelID ))
				FacebookManager.FriendProfressDict.Remove(lastUnlockLevelID );

			// Icon lookups are 0-based, so these are levelIDs L and L + 1 for lastUnlockLevelID L.
			UILevelButtonGO levelicon = GetActiveLevelIcon(GameManager.lastUnlockLevelID-1);
			UILevelButtonGO leveliconNext = GetActiveLevelIcon(GameManager.lastUnlockLevelID);

			RoadMaker road = levelicon.nextRoad;
			
			road.AnimateOpenRoad();
			
			float nextLevelPos = leveliconNext.transform.localPosition.x;
		
			nextLevelPos = Mathf.Max(nextLevelPos,0);

			levelicon.HideUserPic();
			
			// Duration grows with road.total: a total of 8 gives (8 + 2) * 0.3 = 3 seconds. Each
			// step sets offset, which Update turns into scrolling.
			LeanTween.value(gameObject,offset,nextLevelPos,(road.total + 2) *0.3f)
			         .setOnUpdate((float v)=>
			{
				offset = v;
			}).setOnComplete(()=>
			{
				WorldMapController.instance.SetMapPos (offset);
				
				GameManager.lastUnlockLevelID = -1;
				// The next icon gets 0-based ID L, its own levelID L + 1 minus one, before it
				// plays its unlock.
				leveliconNext.SetLevelID(lastUnlockLevelID);
				leveliconNext.animateUnLock();


				es.enabled = true;
				FacebookManager.FriendProfressDict.Remove(lastUnlockLevelID -1);
				FacebookManager.FriendProfressDict[lastUnlockLevelID] = PlayerData.localuser;

				levelicon.HideUserPic();
				leveliconNext.ShowUserPic(PlayerData.localuser);


				CheckNeedNewPopup();

			});
		}
		else
			CheckNeedNewPopup();
	}
	/// <summary>
	/// stage is a 0-based index into levelPositionList; the tween lasts 0.5 seconds and reports the
	/// final position to WorldMapController.
	/// </summary>
	public void MoveTo(int stage)
	{
		float nextLevelPos = levelPositionList[stage].x;
		
		nextLevelPos = Mathf.Max(nextLevelPos,0);
		
		LeanTween.value(gameObject,offset,nextLevelPos,0.5f)
			.setOnUpdate((float v)=>
			             {
				offset = v;
			}).setOnComplete(()=>
			                 {
				WorldMapController.instance.SetMapPos (offset);
			});
	}

    /// <summary>
    /// Keeps offset within 0 and maxOffset, slides this transform and the layer parents, and
    /// toggles column groups as the window's start column changes.
    /// </summary>
    void _Update()
    {
		offset = Mathf.Clamp (offset,0,maxOffset);

		Vector3 tempPos = origin;
				tempPos.x = tempPos.x - offset;

		this.transform.position = tempPos;

		worldmapCharCameraPosCache.x = offset;
		WorldmapCharCamera.transform.position = worldmapCharCameraPosCache;


		// Layer i moves by offset * (1 - (i + 1) / (maxDepth + 1)); with maxDepth 4, layer 0 moves
		// 0.8 of offset.
		for(int i = 0;i < world.worldMapData.maxDepth-1; ++i)
		{
			tempPos.x = origin.x - offset * (1.0f - (i + 1.0f)/(world.worldMapData.maxDepth + 1.0f));

			bgGroupParent[i].transform.position = new Vector3(tempPos.x,tempPos.y,tempPos.z);
		}

		tempPos = originLevel;
		tempPos.x = tempPos.x - offset;


        // Window columns are the integer parts of offset - cameraWidth (at least 0) and offset + 2
        // * cameraWidth.
        int start = Mathf.Max((int)((offset) - cameraWidth), 0);
        int end = (int)(((offset) + cameraWidth * 2));
        
        int lastStart = Mathf.Max((int)(lastOffset - cameraWidth), 0);
        int lastEnd = (int)((lastOffset + cameraWidth * 2));

        if(start != lastStart)
        {
            // Moving right from lastOffset 20 to 22 with width 14 gives lastStart 6 and start 8,
            // so columns 6 to 8 are hidden and 48 to 50 shown; lastOffset is updated only when
            // start changes.
            if (start - lastStart > 0)
            {
                for (int i = 0; i < (start - lastStart + 1); ++i)
                {
					viewGroup[lastStart+i].gameObject.SetActive(false);
					viewLevelGroup[lastStart+i].gameObject.SetActive(false);

                    if (lastEnd + i < viewGroup.Count)
                    {

						viewGroup[lastEnd + i].gameObject.SetActive(true);
						viewLevelGroup[lastEnd + i].gameObject.SetActive(true);
                    }

                }

                lastOffset = offset;
            }
            else if (start - lastStart < 0)
            {
                for (int i = 0; i < (-(start - lastStart) + 1); ++i)
                {
					viewGroup[lastStart - i].gameObject.SetActive(true);
					viewLevelGroup[lastStart - i].gameObject.SetActive(true);
                    
                    if ((lastEnd - i) < viewGroup.Count)
                    {
						viewGroup[lastEnd - i].gameObject.SetActive(false);
						viewLevelGroup[lastEnd - i].gameObject.SetActive(false);

						
                    }

                }

                lastOffset = offset;
            }

        }
    }
	#endregion
	#region memory version
	/// <summary>
	/// Renders columns currIdx up to currIdx + viewSize, capped at the map width.
	/// </summary>
	public void UpdateWorldMap()
	{
		int sum = (int)Mathf.Min((currIdx + viewSize),world.worldMapData.width);

		for(int i =  currIdx ; i < sum; ++i)
		{
			RenderMapGroup(i);
		}
	}
	/// <summary>
	/// Creates level icons and roads in the rendered columns, skipping levels beyond maxStageData.
	/// </summary>
	private void UpdateWorldMapIcon()
	{
		float currOffset = 0;

		Texture t = WorldMapController.instance.lineRender.material.GetTexture("_MainTex");
		float textureWidth = (float)t.width / (float)t.height * world.worldMapData.lineWidth;
		
		int sum = (int)Mathf.Min((currIdx + viewSize),world.worldMapData.width);

		for(int i =  currIdx ; i < sum; ++i)
		{
			int levelObjCount = world.worldMapData.rawObjects[i].level_objects.Count;
			
			for(int j = 0; j< levelObjCount;++j)
			{
				WMLevelObject bgObject = world.worldMapData.rawObjects[i].level_objects[j];

				if(bgObject.levelID > GameManager.maxStageData)
					continue;

				GameObject go = MonoBehaviour.Instantiate(LevelIcon);
				
				// The icon belongs to the column group given by the integer part of its x, so it
				// is shown and hidden with that column.
				go.transform.parent = viewGroup[(int)bgObject.position.x];
				
				// One unit toward the camera along -z, so the icon draws in front of the column's
				// background.
				Vector3 pos = this.transform.TransformPoint(bgObject.position - Vector3.forward);
				
				go.transform.position = pos;
				go.transform.localScale  = Vector3.one;
				
				UILevelButtonGO levelGO = go.GetComponent<UILevelButtonGO>();

				levelGO.SetLevelID(bgObject.levelID-1);

				levelList.Add(levelGO);

				// The level just after openLevelCount shows the user's picture; with
				// openLevelCount 3 that is level 4, and openLevel is set to 3 unless maxStageData
				// - 1 is smaller.
				if(bgObject.levelID == PlayerData.instance.openLevelCount +1)
				{
					PlayerData.localuser.openLevel = Mathf.Min(PlayerData.instance.openLevelCount,GameManager.maxStageData-1);

					levelGO.ShowUserPic(PlayerData.localuser);
				}
				

				if(bgObject.road != null && bgObject.levelID < GameManager.maxStageData)
				{
					if(bgObject.road.Count >= 2)
					{
						GameObject roadGO= new GameObject("road" + j);
				
						RoadMaker road = roadGO.AddComponent<RoadMaker>();
				
						roadGO.transform.parent = viewGroup[(int)bgObject.position.x];
						roadGO.transform.position = this.transform.position;
						
						road.roadspr = roadSprOn;
						road.roadsprOff = roadSprOff;
						road.interval = 0.35f;
						road.startPos = roadGO.transform.TransformPoint(bgObject.road[0]);
						road.endPos = roadGO.transform.TransformPoint(bgObject.road[1]);
						
						int tempMaxStage = PlayerData.instance.openLevelCount;
						
						if(GameManager.lastUnlockLevelID > 0)
							tempMaxStage -= 1;
						
						if( tempMaxStage< bgObject.levelID)
						{
							road.UpdatePos(false);
						}
						else
						{
							road.UpdatePos(true);
						}
						
						levelGO.nextRoad = road;
					}
				}

				
			}
		}
	}
	
	/// <summary>
	/// index selects a column of rawObjects; offset, which hides the property inside this method,
	/// picks the target slot when it is 0 or more, otherwise the slot is index - currIdx.
	/// </summary>
	private void RenderMapGroup(int index,int offset = -1)
	{

		int sum = world.worldMapData.rawObjects[index].bg_objects.Count;
		for (int i = 0; i < sum; ++i )
		{
			WMBGObject obj = world.worldMapData.rawObjects[index].bg_objects[i];

			// Depth 1 and up go into background layer depth - 1, and depth 0 goes into the main
			// column group.
			if(obj.depth > 0)
			{
				if(offset > -1)
				{
					CreateBGObject(obj, viewBGGroup[obj.depth-1][offset],offset);
				}
				else
				{
					CreateBGObject(obj,viewBGGroup[obj.depth-1][index - currIdx],currIdx);
				}

				continue;
			}
				
			
			if(offset > -1)
			{
				CreateBGObject(obj,viewGroup[offset],offset);
			}
			else
			{
				CreateBGObject(obj,viewGroup[index - currIdx ],currIdx);
			}
			
		}

		sum = world.worldMapData.rawObjects[index].bgprefab_objects.Count;
		for (int i = 0; i < sum; ++i )
		{
			WMBGPrefabObject obj = world.worldMapData.rawObjects[index].bgprefab_objects[i];

			if(obj.depth > 0)
			{
				if(offset > -1)
				{
					CreateBGPrefabObject(obj, viewBGGroup[obj.depth-1][offset],offset);
				}
				else
				{
					CreateBGPrefabObject(obj,viewBGGroup[obj.depth-1][index - currIdx],currIdx);
				}

				continue;
			}

			if(offset > -1)
			{
				CreateBGPrefabObject(obj,viewGroup[offset],offset);
			}
			else
			{
				CreateBGPrefabObject(obj,viewGroup[index - currIdx ],currIdx);
			}
		}
	}
	/// <summary>
	/// Subtracting the group's local position makes the object's position relative to its column; x
	/// 12.4 in group 12 becomes local x 0.4.
	/// </summary>
	private void CreateBGObject(WMBGObject bgObject, Transform parent,int startIndex)
	{
		if(bgObject != null)
		{		
			GameObject prefab = new GameObject("bgobject");
			SpriteRenderer render = prefab.AddComponent<SpriteRenderer>();

			render.sprite = world.worldMapData.sprites[bgObject.spriteID];

				
			prefab.transform.parent = parent;
			prefab.transform.localPosition = bgObject.position - parent.localPosition;
			prefab.transform.localRotation = bgObject.rotation;
			prefab.transform.localScale = bgObject.scale;
			
		}
	}
	/// <summary>
	/// Prefab objects are placed exactly as sprite objects are, but made with Instantiate instead
	/// of a new sprite object.
	/// </summary>
	private void CreateBGPrefabObject(WMBGPrefabObject bgObject, Transform parent,int startIndex)
	{
		if(bgObject != null)
		{		
			GameObject prefab = MonoBehaviour.Instantiate(bgObject.prefab);
			
			prefab.transform.parent = parent;
			prefab.transform.localPosition = bgObject.position - parent.localPosition;
			prefab.transform.localRotation = bgObject.rotation;
			prefab.transform.localScale = bgObject.scale;
			
		}
	}

	#endregion
}
