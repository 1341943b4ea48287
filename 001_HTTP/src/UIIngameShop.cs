/*
 * Keeps a static reference to the live shop UI and refreshes it: UpdateShop broadcasts Init to the
 * object and its children, then writes the gold, moonstone and post counts into the labels.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIIngameShop : MonoBehaviour {
	public TextMeshProUGUI textGold;
	public TextMeshProUGUI textMoonstone;
	public TextMeshProUGUI textStamp;

	public static UIIngameShop instance;

	public GameObject[] shops;

	void Awake(){
		instance = this;
	}

	void OnDestroy(){
		instance = null;
	}
	
	// Use this for initialization
	void Start () {
		UpdateShop ();
	}

	public static void UpdateShop(){
		instance.BroadcastMessage ("Init");
		instance.textGold.text = PlayerData.instance.Gold.ToString ();
		instance.textMoonstone.text = PlayerData.instance.Moonstone.ToString ();
		instance.textStamp.text = PlayerData.instance.Post.ToString ();
	}
}
