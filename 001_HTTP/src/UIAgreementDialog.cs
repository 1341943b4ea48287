/*
 * Loads one agreement text from Resources, chosen by TextIndex, and shows it in an
 * EnhancedScroller with one cell per line. Each cell's height is measured with a TextGenerator
 * that copies the cell prefab's Text settings, so the row sizes match the wrapped text. The
 * scroller starts hidden.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class UIAgreementDialog : MonoBehaviour, IEnhancedScrollerDelegate {
	public int TextIndex;
	public EnhancedScroller Scroller;
	public EnhancedScrollerCellView CellViewPrefab;

	private string[] activeText;
	private TextGenerationSettings textGenSetting;
	private TextGenerator textGenerator;

	void Awake() {
		// Only 0 ("agree1") and 1 ("agree2") load text; any other value leaves activeText unset.
		switch (TextIndex) {
			case 0: {
					string text = Resources.Load<TextAsset>("agree1").text;
					// Splitting on '\n' alone keeps any '\r', and a trailing newline produces an
					// empty final cell.
					activeText = text.Split('\n');
					break;
				}
			case 1: {
					string text = Resources.Load<TextAsset>("agree2").text;
					activeText = text.Split('\n');
					break;
				}
		}
		initTextGenerator();
	}

	void Start() {
		Scroller.Delegate = this;
		Scroller.gameObject.SetActive(false);
	}

	private void initTextGenerator() {
		var template = CellViewPrefab.GetComponent<Text>();

		textGenSetting = new TextGenerationSettings();
		textGenSetting.textAnchor = template.alignment;
		textGenSetting.color = template.color;
		var size = Scroller.GetComponent<RectTransform>().sizeDelta;
		// Width is fixed at 500, and the 99999 height makes measured text effectively unclipped
		// vertically.
		size.x = 500;
		size.y = 99999;
		textGenSetting.lineSpacing = template.lineSpacing;
		textGenSetting.generationExtents = size;
		textGenSetting.pivot = template.rectTransform.pivot;
		textGenSetting.richText = template.supportRichText;
		textGenSetting.font = template.font;
		textGenSetting.fontSize = template.fontSize;
		// Setting min and max to the same size, with best fit off, keeps the measuring size at the
		// prefab's fontSize.
		textGenSetting.resizeTextMinSize = textGenSetting.resizeTextMaxSize = template.fontSize;
		textGenSetting.horizontalOverflow = template.horizontalOverflow;
		textGenSetting.verticalOverflow = template.verticalOverflow;
		textGenSetting.scaleFactor = 1f;
		textGenSetting.resizeTextForBestFit = false;
		textGenerator = new TextGenerator();
	}

	#region EnhancedScroller Handlers

	public int GetNumberOfCells(EnhancedScroller scroller) {
		return activeText.Length;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
		// The height is recomputed on every call from the shared settings.
		return textGenerator.GetPreferredHeight(activeText[dataIndex], textGenSetting);
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
		// The cell prefab must carry UIAgreementCellView; otherwise the `as` cast yields null.
		var cellView = scroller.GetCellView(CellViewPrefab) as UIAgreementCellView;
		cellView.SetData(activeText[dataIndex]);

		return cellView;
	}

	#endregion
}
