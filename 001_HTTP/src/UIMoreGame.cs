/*
 * Builds cross-promotion cells in Awake from Datas, skipping entries not enabled for the system
 * language and, on iOS, entries with no iOS link. Each cell takes its icon and link either from
 * the entry's defaults or from the per-language lists at the system language's position. Its name
 * comes either from a localized phrase or from that phrase's translation fixed to the system
 * language. Init reorders the cells at random each time the dialog opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Lean;

public class UIMoreGame : MonoBehaviour, IDialog
{
	public GameObject PrefCell;
	public MoreGameDataRaw[] Datas;

	public RectTransform CellRoot;

	private void Awake()
	{
		int sizeConut = 0;
		// Languages are matched by SystemLanguage enum names such as "English", so
		// ActivateLanguages must hold those exact names.
		string sysLanguageName = Enum.GetName(typeof(SystemLanguage), Application.systemLanguage);
		
		for(int i = 0 ; i < Datas.Length ; ++i)
		{
			// SystemLanguage 체크
			if (Datas[i].ActivateLanguageEnable == true && Datas[i].ActivateLanguages.Contains(sysLanguageName) == false)
			{
				continue;
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer && string.IsNullOrEmpty(Datas[i].Link_IOS) == true)
			{
				continue;
			}

			// The same position indexes ActivateIcons and ActivateURLs, so both lists must line up
			// with ActivateLanguages.
			int languageIdx = Datas[i].ActivateLanguageEnable ? Datas[i].ActivateLanguages.FindIndex(s => s.Equals(sysLanguageName)) : -1;

			sizeConut++;

			var instance = Instantiate(PrefCell);

			instance.transform.parent = CellRoot;
			instance.transform.localScale = Vector3.one;
			
			if (Datas[i].ActivateLanguageEnable == false)
			{
				instance.transform.Find("Panel-frame/Icon").GetComponent<Image>().sprite = Datas[i].IconSprite;
			}
			else
			{
				instance.transform.Find("Panel-frame/Icon").GetComponent<Image>().sprite = Datas[i].ActivateIcons[languageIdx];
			}
			
			if (Datas[i].DependentSystemLanguage == false)
			{
			
				instance.transform.Find("SelectBtn/NameText").GetComponent<Lean.LeanLocalizedTMP>().SetPhraseName(Datas[i].GameNameLoc);
			}
			else
			{
				var nameText = instance.transform.Find("SelectBtn/NameText");
				// The localizing component is removed so that it cannot replace the fixed
				// system-language text with the current locale.
				Destroy(nameText.GetComponent<LeanLocalizedTMP>());

				var phrase = LeanLocalization.Instance.Phrases.Find(s => s.Name.Equals(Datas[i].GameNameLoc));
				nameText.GetComponent<TMPro.TextMeshProUGUI>().text = phrase.FindTranslation(sysLanguageName).Text;
			}
			
			{
				// Copies so that each listener captures this entry's values rather than the shared
				// loop variable.
				int newIdx = i;
				int newLanguageIdx = languageIdx;

				instance.transform.Find("SelectBtn").GetComponent<Button>().onClick.AddListener(() =>
				{
					if (Datas[newIdx].ActivateLanguageEnable == false)
						Application.OpenURL(Datas[newIdx].Link);
					else
						Application.OpenURL(Datas[newIdx].ActivateURLs[newLanguageIdx]);
				});
			}
		}

		var layout = CellRoot.GetComponent<GridLayoutGroup>();
		// Assumes two columns. Five cells give 3 rows, so the height is 3 cell heights plus 2
		// spacings; zero cells give a negative value, which is clamped to 0.
		float realSizeLine = Mathf.Ceil(sizeConut / 2f) * layout.cellSize.y + (Mathf.Ceil(sizeConut / 2f) - 1) * layout.spacing.y;
		var size = CellRoot.sizeDelta;
		size.y = Mathf.Max(0f, realSizeLine);
		CellRoot.sizeDelta = size;
	}

	public void Init()
	{
		gameObject.SetActive(true);

		List<Transform> cells = new List<Transform>();
		for (int i = 0; CellRoot.childCount > i; i++)
		{
			cells.Add(CellRoot.GetChild(i));
		}

		cells.Shuffle();

		// Detaching and reparenting in shuffled order makes the sibling order, and so the grid
		// order, follow the shuffle.
		CellRoot.DetachChildren();

		for (int i = 0; cells.Count > i; i++)
		{
			cells[i].SetParent(CellRoot);
			cells[i].localScale = Vector3.one;

			var nameTextTMPro = cells[i].transform.Find("SelectBtn/NameText").GetComponent<TMPro.TextMeshProUGUI>();

			new Func<bool>(() => 
			{
				// SetAllDirty is deferred through two nested zero-delay LeanTween calls, so the
				// text is marked dirty only after the reparenting has been handled.
				LeanTween.delayedCall(0, () => {
					LeanTween.delayedCall(0, ()=> {
						nameTextTMPro.SetAllDirty();
					});
				});
				return true;
			}).Invoke();
		}
    }

	public void close()
	{
		gameObject.SetActive(false);
	}
}
