/*
 * Puts GameManager.VERSIONNAME into a TextMeshPro label on Start.
 */
using UnityEngine;
using TMPro;

public class UIVersionText : MonoBehaviour {

    public TextMeshProUGUI text;

    void Start () {
        text.text = GameManager.VERSIONNAME;
    }

}
