/*
 * Lazily created loading screen that shows a random enabled row of a loading table as localized
 * text and a matching icon. The instance getter builds a root object and instantiates the
 * sceneLoaderCanvas prefab from Resources under it, and Start then keeps that root across scene
 * loads. Awake filters the table once, Show picks a row and activates, and Hide clears the icon
 * and deactivates.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SceneLoader : MonoBehaviour {

    static SceneLoader _instance;
    
    public Sprite[] loadingIcons;

    public loading_table loadingTableOrig;

    int dataSize;
    loading_tableData[] loadingTableRaws;
    public static SceneLoader instance
    {
        get
        {
            // Unity's object truth test is false for a destroyed instance as well, so that case is
            // rebuilt too.
            if (!_instance)
            {
                GameObject root = new GameObject("sceneLoaderCanvasRoot");
                GameObject go = Resources.Load<GameObject>("sceneLoaderCanvas");
                GameObject goInst = Instantiate(go);
                goInst.GetComponent<RectTransform>().SetParent(root.transform);
                _instance = goInst.GetComponent<SceneLoader>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        loadingTableRaws = loadingTableOrig.dataArray.Where(s => s.Enable == true).ToArray();
    }

	void Start () {
        DontDestroyOnLoad(this.gameObject.transform.parent.gameObject);
    }
	
    public void Show() {
        gameObject.SetActive(true);
        dataSize = loadingTableRaws.Length;
        int index = Random.Range(0, dataSize);
        string desc = loadingTableRaws[index].Language_id;
        descText.text = Lean.LeanLocalization.GetTranslationText(desc);
        foreach(var item in loadingIcons)
        {
            // The icon is matched by sprite name against the row's Image; if none matches, the
            // current sprite is left unchanged.
            if (item.name == loadingTableRaws[index].Image)
            {
                iconImage.sprite = item;
            }
        }
        iconImage.SetNativeSize();
    }
    public Image iconImage;
    public TextMeshProUGUI descText;
    
    public void Hide()
    {
        iconImage.sprite = null;
        gameObject.SetActive(false);
    }
}
