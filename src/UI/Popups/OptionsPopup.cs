/*
 * Builds and runs the options screen, covering game, graphics and sound settings plus an about
 * box. On setup it fills every control from the player's saved preferences and live services, and
 * it rebuilds them whenever the language changes. Control handlers write straight into the
 * preference object and set _prefsChanged. On release, the popup stops listening for language
 * changes, stores the key mapping if needed, and saves preferences once if anything changed.
 * Language, time, number, quality and overlay choices can only be edited while ctx is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Services;
using Game.Services.Filesystem;
using Game.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Popups {
public class OptionsPopup : BasePopup {
	public OptionsPopup() {}
	protected override bool _showUnderAnother { get { return true; } }

	private GameObject _container;
	/// <summary>
	/// Set by any handler that edits preferences and read once in ReleaseGameObject, so a session
	/// of many slider moves costs a single SavePrefs call.
	/// </summary>
	private bool _prefsChanged;
	private bool _keysMightHaveChanged;
	private List<string> _languages;

	protected override GameObject CreateAndAttachGameObject() {
		return UIUtil.MakeUIPrefab(UIPrefab.Options, UIUtil.FindCanvas());
	}

	protected override void InitializeGameObject() {
		_prefsChanged = false;
		_keysMightHaveChanged = false;
		_container = UIUtil.GetChild(_go, "Panel/Container");

		ReinitializeAllOptions();
		
		UIUtil.GetButton(_go, "Panel/About").onClick.SetListener(ToggleAbout);
		UIUtil.GetButton(_go, "Panel/Close Button").onClick.SetListener(serv.dialogs.RemoveTopPopup);

		// Paired with the Remove in ReleaseGameObject, so a closed popup no longer rebuilds
		// controls that were destroyed with it.
		serv.loc.OnLanguageChanged.Add(OnLanguageChanged);
	}

	protected override void ReleaseGameObject() {
		serv.loc.OnLanguageChanged.Remove(OnLanguageChanged);

		if (_keysMightHaveChanged) {
			// When the mapping equals the defaults, the stored entry is cleared to null; otherwise
			// the result of Clone() is stored.
			var dirty = serv.keyboard.keymapper.IsSameAsDefaults();
			if (dirty) {
				serv.saveload.player.prefs.game.keymapper = null;
			} else {
				serv.saveload.player.prefs.game.keymapper = serv.keyboard.keymapper.Clone();
			}
			// Forces a save even if nothing else changed.
			_prefsChanged = true;
		}

		if (_prefsChanged) {
			serv.saveload.player.SavePrefs();
		}
	}

	private void ToggleAbout() {
		var about = UIUtil.GetChild(_container, "About");
		about.SetActive(!about.activeSelf);
	}

	// re-initializes everything that changes based on current language state.
	private void ReinitializeAllOptions() {
		// All four steps run again on each language change, so InitializeAboutBox also hides an
		// open about box.
		InitializeGameOptions();
		InitializeGraphicsOptions();
		InitializeSoundOptions();
		InitializeAboutBox();
	}

	private void OnLanguageChanged() {
		// The rebuild runs one frame later rather than inside the language-change callback.
		TimerUtil.RunNextFrame(ReinitializeAllOptions);
	}

	private void InitializeGameOptions() {
		var prefs = serv.saveload.player.prefs.game;


		// languages

		_languages = LocalizationService.allLanguages;

		// general buttons
		UIUtil.GetButton(_container, "Game/IAP Restore Button").onClick.SetListener(RestoreIAPs);
		UIUtil.GetButton(_container, "Game/Hint Reset Button").onClick.SetListener(ResetHints);
		UIUtil.GetButton(_container, "Game/Medals Reset Button").onClick.SetListener(ResetMedals);

		UIUtil.GetChild(_container, "Game/IAP Restore Label").SetActive(serv.iap.handler.IsRestoreSupported);
		UIUtil.GetChild(_container, "Game/IAP Restore Button").SetActive(serv.iap.handler.IsRestoreSupported);

		// autosave
		var autoaveToggle = UIUtil.GetChild(_container, "Game/Autosave Toggle").GetComponent<Toggle>();
		autoaveToggle.isOn = prefs.autosave;
		autoaveToggle.onValueChanged.SetListener(OnAutosave);

		// make language selector
		var langDropdown = UIUtil.GetChild(_container, "Game/Language Dropdown").GetComponent<Dropdown>();
		langDropdown.onValueChanged.SetListener(OnLanguageSelected);
		langDropdown.interactable = (ctx == null); // game running? no language switch possible
		langDropdown.options.Clear();
		langDropdown.AddOptions(_languages.Select(id => new Dropdown.OptionData(Loc.LanguageName(id))).ToList());
		// set default value to language changed saved preferences (or if its missing, to current language)
		int i = serv.loc.currentLangIndex;

		var savedid = prefs.langid;
		if (savedid != null) {
			var idx = _languages.IndexOf(savedid);
			if (idx >= 0) i = idx;
		}
		langDropdown.value = i;

		// make time and numbers format selectors
		var timeDropdown = UIUtil.GetChild(_container, "Game/Time Dropdown").GetComponent<Dropdown>();
		timeDropdown.onValueChanged.SetListener(OnTimeSelected);
		timeDropdown.interactable = (ctx == null);
		timeDropdown.options.Clear();
		// An option's position is treated as its enum value: the initial value is the cast
		// prefs.timeformat, and OnTimeSelected casts the index back.
		timeDropdown.AddOptions(GamePreferences.ALL_TIME_FORMATS.Select(tf => Loc.GetPluralized("ui.options.time", (int)tf)).ToList());
		timeDropdown.value = (int)prefs.timeformat;
		var numbersDropdown = UIUtil.GetChild(_container, "Game/Numbers Dropdown").GetComponent<Dropdown>();
		numbersDropdown.onValueChanged.SetListener(OnNumbersSelected);
		numbersDropdown.interactable = (ctx == null);
		numbersDropdown.options.Clear();
		numbersDropdown.AddOptions(GamePreferences.ALL_NUMBER_FORMATS.Keys.Select(nn => Loc.GetPluralized("ui.options.numbers", (int)nn)).ToList());
		numbersDropdown.value = (int)prefs.numformat;
	}

	private void RestoreIAPs() {
		var button = UIUtil.GetButton(_container, "Game/IAP Restore Button");
		var text = UIUtil.GetButtonTextMesh(button);
		button.interactable = false;
		text.text = Loc.Get("iap.button.working");
		// While the restore runs, the button is disabled and shows the working text. The callback
		// reports the result, re-enables the button and lets LocalizeText restore the normal
		// label.
		serv.iap.handler.RestorePurchases(success => {
			// do not silently fail but also do not pop a modal before restore notifications
			OkPopup.Show(Loc.Get(success ? "ui.options.game.restore.succ" : "ui.options.game.restore.fail"));
			button.interactable = true;
			text.gameObject.GetComponent<LocalizeText>().Refresh();
		});
	}

	private void OnLanguageSelected(int index) {
		var lang = _languages[index];
		// Only a real change switches and saves the language. With the current index at 0, picking
		// 2 loads the new language and stores its id, while picking 0 again only resets the
		// caption.
		if (index != serv.loc.currentLangIndex) {
			serv.loc.SwitchAndLoadLanguage(lang);
			serv.saveload.player.prefs.game.langid = lang;
			_prefsChanged = true;
		}
		// workaround for captionText, resetting after hide
		var langDropdown = UIUtil.GetChild(_container, "Game/Language Dropdown").GetComponent<Dropdown>();
		langDropdown.captionText.text = Loc.LanguageName(_languages[langDropdown.value]);
		langDropdown.Hide();
	}

	private void OnTimeSelected(int index) {
		var prefs = serv.saveload.player.prefs.game;
		var tf = (GamePreferences.TimeFormatting)index;
		if (tf != prefs.timeformat) {
			prefs.timeformat = tf;
			_prefsChanged = true;
		}
	}

	private void OnNumbersSelected(int index) {
		var prefs = serv.saveload.player.prefs.game;
		var nn = (GamePreferences.NumberFormatting)index;
		if (nn != prefs.numformat) {
			prefs.numformat = nn;
			_prefsChanged = true;
		}
	}

	private void ResetHints() {
		OkCancelPopup.Show(Loc.Get("ui.options.game.resethints.conf"), () => {
			serv.saveload.player.progress.onetimehints.Clear();
			// Progress is saved at once, while the prefs flag defers a prefs save until release.
			serv.saveload.player.SaveProgress();
			_prefsChanged = true;
			// The HUD history is cleared only when both ctx and its hud exist.
			if (ctx != null && ctx.hud != null) ctx.hud.onetimehints.ClearHistory();
		});
	}

	private void ResetMedals() {
		OkCancelPopup.Show(Loc.Get("ui.options.game.resetmedals.conf"), () => {
			serv.scenarios.ClearAllGlobalMedalAchieved();
		});
	}
	
	private void OnAutosave(bool autosave) {
		serv.saveload.player.prefs.game.autosave = autosave;
		_prefsChanged = true;
	}

	private void InitializeGraphicsOptions() {
		// make system quality dropdown
		var qualityDropdown = UIUtil.GetChild(_container, "Graphics/Quality Dropdown").GetComponent<Dropdown>();
		qualityDropdown.onValueChanged.SetListener(OnQuality);
		qualityDropdown.interactable = (ctx == null); // game running? no graphics setting change
		qualityDropdown.options.Clear();
		// One option is added per quality level, labelled by its index through the pluralized key.
		// The dropdown is moved to the active level when the loop reaches it.
		for (var i = 0; i < QualitySettings.names.Length; i++) {
			qualityDropdown.options.Add(new Dropdown.OptionData(Loc.GetPluralized("ui.options.quality", i)));
			if (i == QualitySettings.GetQualityLevel()) qualityDropdown.value = i;
		}

		// overlay colors dropdown
		var overlayDropdown = UIUtil.GetChild(_container, "Graphics/Overlay Dropdown").GetComponent<Dropdown>();
		overlayDropdown.onValueChanged.SetListener(OnOverlayColors);
		overlayDropdown.interactable = (ctx == null);
		overlayDropdown.options.Clear();
		overlayDropdown.AddOptions(GamePreferences.ALL_OVERLAYS.Select(o => Loc.GetPluralized("ui.options.overlay", (int)o)).ToList());
		overlayDropdown.value = GamePreferences.ALL_OVERLAYS.IndexOf(serv.saveload.player.prefs.game.overlaycolors);

		UpdateDropdownTexts();
	}

	private void OnQuality(int index) {
		// UpdateDropdownTexts sets the dropdown back to the active level, and this early return
		// keeps that reset from asking for a restart again.
		if (index == QualitySettings.GetQualityLevel()) return; // if it's what we already have, do nothing

		// Confirming applies the level, closes this popup and stops the game a frame later.
		// Cancelling refreshes the caption so the dropdown returns to the active level.
		TimerUtil.RunNextFrame(() => OkCancelPopup.Show(Loc.Get("ui.options.restart"),
				() => {
					QualitySettings.SetQualityLevel(index);
					serv.dialogs.RemovePopup(this);
					// would prefer to not do this but iffy refresh ordering - especially TextMeshes - causes crashes
					TimerUtil.RunNextFrame(Game.instance.Stop);
				},
				() => TimerUtil.RunNextFrame(UpdateDropdownTexts)
			));
	}

	private void OnOverlayColors(int index) {
		// A bad index is pulled into range, so with three overlays an index of 5 becomes 2.
		index = MathUtil.Clamp(index, 0, GamePreferences.ALL_OVERLAYS.Count - 1);
		var overlaycolors = GamePreferences.ALL_OVERLAYS[index];
		serv.saveload.player.prefs.game.overlaycolors = overlaycolors;
		_prefsChanged = true;
		TimerUtil.RunNextFrame(UpdateDropdownTexts);
	}

	// workaround for captionText
	private void UpdateDropdownTexts() {
		// drop down selection does not update captionText with localized version
		var qualityDropdown = UIUtil.GetChild(_container, "Graphics/Quality Dropdown").GetComponent<Dropdown>();
		// The value and caption are both taken from the active quality level, so a cancelled
		// choice is undone on screen.
		qualityDropdown.value = QualitySettings.GetQualityLevel();
		qualityDropdown.captionText.text = Loc.GetPluralized("ui.options.quality", QualitySettings.GetQualityLevel());
		qualityDropdown.Hide();
	}

	private void InitializeSoundOptions() {
		var musicVol = UIUtil.GetUIComp<Slider>(_container, "Sound/Music Slider");
		musicVol.value = serv.audio.GetMusicVolume();
		// Each slider move is stored in preferences and applied to audio at once, so the player
		// hears the change before the save on release.
		musicVol.onValueChanged.SetListener(value => {
			serv.saveload.player.prefs.game.music = value;
			_prefsChanged = true;
			serv.audio.SetMusicVolume(value);
		});
		var soundsVol = UIUtil.GetUIComp<Slider>(_container, "Sound/Sound Slider");
		soundsVol.value = serv.audio.GetSFXVolume();
		soundsVol.onValueChanged.SetListener(value => {
			serv.saveload.player.prefs.game.sfx = value;
			_prefsChanged = true;
			serv.audio.SetSFXVolume(value);
		});
	}

	private void InitializeAboutBox() {
		var aboutbox = UIUtil.GetChild(_go, "Panel/Container/About");
		UIUtil.GetTextMesh(aboutbox, "Scroll View/Contents/Description").text = Loc.Get("ui.options.abouttext");
		UIUtil.SetScrollRectElasticity(aboutbox, "Scroll View");
		UIUtil.GetButton(aboutbox, "Release Notes Button").gameObject.SetActive(false); // MVP excludes
		UIUtil.GetButton(aboutbox, "Privacy Button").gameObject.SetActive(false); // MVP excludes
		UIUtil.GetButton(aboutbox, "Back Button").onClick.SetListener(ToggleAbout);
		// The box starts hidden and ToggleAbout flips it, from either the Panel About button or
		// the box's Back button.
		aboutbox.SetActive(false);
	}
}
}
