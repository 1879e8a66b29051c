/*
 * Fills the attached TextMesh Pro label with the localized string for its key when the component
 * wakes, and calling Refresh again repeats the lookup.
 */
using TMPro;
using UnityEngine;
using Game.Services;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizeText : MonoBehaviour {
	// String identifier in localization database
	public string lockey;

	void Awake() {
		Refresh();
	}


	// Refresh text (would be needed if currentLanguage were set at some time other than app begin)
	public void Refresh() {
		string loctext = Loc.Get(this.lockey);
		// RequireComponent keeps a TextMeshProUGUI on this object, so this lookup finds the label.
		var textMesh = GetComponent<TextMeshProUGUI>();
		textMesh.text = loctext;
	}
}
