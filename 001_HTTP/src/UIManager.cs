/*
 * Builds the episode select screen and the level select screen and switches between them. Start
 * sizes the episode strip, spawns one button per episode from a template, then reopens the level
 * grid of the episode stored in GameManager.currentDataIdx, or shows the episode list when that
 * index is below zero. Picking an episode records its index and loads that episode's GameData from
 * Resources to fill the level grid. Picking a level records its index and loads the "ingame"
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
	public static UIManager instance;
	public HorizontalLayoutGroup episodeContents;
	public GridLayoutGroup levelContents;
	public GameObject episodeTemplate;
	public GameObject episode;
	public GameObject levelTemplate;
	public GameObject level;

	public int episodeCount=21;
	private GameData currentGameData=null;

	// Use this for initialization
	void Awake()
	{
		instance=this;
	}

	void OnDestroy()
	{
		instance=null;
	}

	// Use this for initialization
	void Start () 
	{
		RectTransform contentRt=episodeContents.GetComponent<RectTransform>();
		// Each episode gets 400 units of width and the height is kept, so 21 episodes give a
		// content width of 8400.
		Vector2 nSize=new Vector2(400*episodeCount,contentRt.sizeDelta.y);
		contentRt.sizeDelta=nSize;

		for(int i=0;i<episodeCount;i++)
		{
			GameObject newEpisode=Instantiate(episodeTemplate);
			newEpisode.name=(i+1).ToString();
			newEpisode.SetActive(true);
			newEpisode.GetComponent<RectTransform>().SetParent(contentRt);
			newEpisode.transform.Find ("Text").GetComponent<Text>().text="Episode "+(i+1);
			// A for-loop variable is shared by all iterations, so the copy gives each listener its
			// own index.
			int episodeIdx=i;
			newEpisode.GetComponent<Button>().onClick.AddListener(()=>OnEpisodeClick(episodeIdx));
		}

		if(GameManager.currentDataIdx > -1)
		{
			OpenLevel(GameManager.currentDataIdx);
		}
		else
		{
			OpenEpisode();
		}
	}

	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			// Escape always returns from the level grid to the episode list; OpenEpisode does
			// nothing when the list is already showing.
			OpenEpisode();
		}
	}

	public void OpenEpisode()
	{
		if(episode.activeInHierarchy==true)
		{
			return;
		}

		episode.SetActive(true);
		level.SetActive(false);
	}

	private void OpenLevel(int episodeIdx)
	{
		level.transform.Find ("Text").GetComponent<Text>().text="Episode "+(episodeIdx+1);
		// Asset names are 1-based, so episode index 0 loads "episode1".
		currentGameData=Resources.Load<GameData>("episode"+(episodeIdx+1));
		episode.SetActive(false);

		// LevelButton Content Children을 지운다.
		// Sibling 순서에 영향이 가지 않도록 끝에서 부터 지운다.
		int childCount=levelContents.transform.childCount;
		for(int i=childCount-1;i>=0;i--)
		{
			// Only active children are destroyed; inactive ones stay in the grid.
			if(levelContents.transform.GetChild(i).gameObject.activeSelf==true)
			{
				Destroy(levelContents.transform.GetChild(i).gameObject);
			}
		}
		RectTransform contentRt=levelContents.GetComponent<RectTransform>();
		for(int i=0;i<currentGameData.mapData.Length;i++)
		{
			GameObject newLevel=Instantiate(levelTemplate);
			newLevel.name=(i+1).ToString();
			newLevel.SetActive(true);
			newLevel.GetComponent<RectTransform>().SetParent(contentRt);
			newLevel.transform.Find("Text").GetComponent<Text>().text=(i+1).ToString();
			int levelidx=i;
			newLevel.GetComponent<Button>().onClick.AddListener(()=>OnLevelClick(levelidx));
		}

		level.SetActive(true);
	}

	public void OnEpisodeClick(int episodeIdx)
	{
		GameManager.currentDataIdx = episodeIdx;
		OpenLevel(episodeIdx);
	}
	public void OnLevelClick(int levelidx)
	{
		GameManager.currentLevelIdx=levelidx;
		Application.LoadLevel("ingame");
	}
}
