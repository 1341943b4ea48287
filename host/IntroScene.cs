// Scene 1's builder (intro): UIIntro, the SingletonObject kept across scenes (with the recording manager), an EventSystem, and
// LeanLocalization holding the phrases of the language table, as the scene file sets them.
using System.Reflection;
using Lean;
using UnityEngine;
using UnityEngine.EventSystems;

public static class IntroScene
{
	// The language table's columns in order, under the names PlayerData.LANGUAGE uses (SystemLanguage's).
	static readonly string[,] Columns =
	{
		{ "Ko", "Korean" }, { "En", "English" }, { "Zh_s", "ChineseSimplified" }, { "Zh", "ChineseTraditional" },
		{ "Ja", "Japanese" }, { "Th", "Thai" }, { "De", "German" }, { "Fr", "French" }, { "It", "Italian" },
		{ "Es", "Spanish" }, { "Ru", "Russian" }, { "Pt", "Portuguese" }, { "Id", "Indonesian" }, { "Hi", "Hindi" },
		{ "Vn", "Vietnamese" }, { "My", "Malay" }, { "Nl", "Dutch" }, { "Tr", "Turkish" },
	};

	public static void Build()
	{
		if (SingletonObject.instance == null)
			new GameObject("SingletonObject", typeof(SingletonObject), typeof(EveryPlayManager));
		new GameObject("EventSystem").AddComponent<EventSystem>();
		FillPhrases();

		var camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
		var intro = new GameObject("Intro", typeof(RectTransform));
		intro.transform.SetParent(canvas.transform);
		var rewardIcon = new GameObject("FBLoginRewardIcon", typeof(RectTransform));
		rewardIcon.transform.SetParent(canvas.transform);

		var ui = new GameObject("UIIntro").AddComponent<UIIntro>();
		ui.GOCamera = camera;
		ui.GOCanvas = canvas;
		ui.GOIntro = intro;
		ui.FBLoginRewardIcon = rewardIcon;
	}

	static void FillPhrases()
	{
		var localization = LeanLocalization.Instance;
		if (localization.Phrases.Count > 0) return;
		for (int c = 0; c < Columns.GetLength(0); c++) localization.Languages.Add(Columns[c, 1]);
		var table = Resources.Load<language_table>("table language");
		if (table == null) return;
		foreach (var row in table.dataArray)
			for (int c = 0; c < Columns.GetLength(0); c++)
			{
				// A language the table leaves empty shows the English text.
				var text = (string)typeof(language_tableData).GetProperty(Columns[c, 0]).GetValue(row);
				LeanLocalization.AddPhrase(Columns[c, 1], row.Key, string.IsNullOrEmpty(text) ? row.En : text);
			}
	}
}
