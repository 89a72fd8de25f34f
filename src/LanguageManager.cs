/*
 * Loads one language's strings from a JSON text resource into a shared static Lang object and
 * writes them into whichever UI Text fields are assigned in the current scene. Awake loads the
 * saved language only when musicTxt is unassigned. setLang saves the language code to PlayerPrefs,
 * parses the resource at "langs/<code>", then calls updateUI. updateUI fills each group of texts
 * only when that group's guard field is set, so one component can serve several panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : MonoBehaviour {

	// here we store the current language object
	public static Lang lang;

	// panel objects' texts
	public Text earnFreeCoinsTxt;
	public Text getCoinsTxt;

	public Text getCoinsPanelTitle;
	public Text getCoinsPanelDesc;
	public Text freeCoinsDailyTxt;
	public Text watchVideoTxt;
	public Text completeOfferTxt;

	public Text musicTxt;
	public Text soundEffectsTxt;
	public Text ambientSoundTxt;
	public Text languageTxt;
	public Text disconnectTxt;

	public Text invitePanelTitleTxt;
	public Text invitePanelDescTxt;
	public Text selectFriendsTxt;
	public Text supportUsTxt;

	public Text feedbackTitleTxt;
	public Text feedbackDescTxt;

	public Text adsBtnTxt;
	public Text noAdsTitleTxt;
	public Text noAdsDescTxt;
	public Text anHourTxt;
	public Text aDayTxt;
	public Text aWeekTxt;

	public Text resumeTxt;
	public Text modeMenuTxt;
	public Text mainMenuTxt;
	public Text bannerTxt;

	public Text suggestTxt;
	public Text suggestTiteTxt;
	public Text suggestDescTxt;
	public Text confirmTxt;
	public Text notEnoughTxt;

	public Text cancelTxt;
	public Text updateBtnTxt;

	// called at the beginning
	void Awake () {
		// check if it is the home's settings panel
		if (musicTxt == null) {
			// "en" is used when no language has been saved yet; when musicTxt is assigned, Awake
			// loads nothing and lang keeps whatever an earlier setLang stored.
			setLang(PlayerPrefs.GetString("lang", "en"));
		}	
	}

	// set language, update UI objects and save setting
	public void setLang(string l){
		// The code is saved before loading, so a later Awake in any scene reloads the same
		// language.
		PlayerPrefs.SetString("lang", l);

		// load json file
		TextAsset file = (TextAsset) Resources.Load ("langs/"+l, typeof(TextAsset));
		// l must name a TextAsset under a Resources/langs folder, so "fr" loads langs/fr; lang is
		// static, so every LanguageManager reads the same parsed strings.
		lang = Lang.CreateFromJSON(file.text);

		// update UI
		updateUI();
	}
		
	// update all UI objects with the correct language
	private void updateUI () {

		// for lastShotPanel
		if (getCoinsPanelTitle != null) {
			// Only getCoinsPanelTitle is tested here, so the other four texts in this group must
			// also be assigned.
			getCoinsPanelTitle.text = lang.earn_free_coins;
			getCoinsPanelDesc.text = lang.get_coins_panel_desc;
			freeCoinsDailyTxt.text = lang.free_coins_daily;
			watchVideoTxt.text = lang.watch_video;
			completeOfferTxt.text = lang.complete_offer;
		}
		// for settings
		if (musicTxt != null) {
			earnFreeCoinsTxt.text = lang.earn_free_coins;
			getCoinsTxt.text = lang.get_coins;

			musicTxt.text = lang.music;
			soundEffectsTxt.text = lang.sound_effects;
			ambientSoundTxt.text = lang.ambient_sound;
			languageTxt.text = lang.language;
			disconnectTxt.text = lang.disconnect_txt;

			invitePanelTitleTxt.text = lang.send_invitations;
			invitePanelDescTxt.text = lang.invite_panel_desc;
			selectFriendsTxt.text = lang.select_friends;
			supportUsTxt.text = lang.support_us;

			feedbackTitleTxt.text = lang.feedback_title;
			feedbackDescTxt.text = lang.feedback_desc;

			adsBtnTxt.text = lang.ads;
			noAdsTitleTxt.text = lang.no_ads;
			noAdsDescTxt.text = lang.ads_desc;
			anHourTxt.text = lang.an_hour;
			aDayTxt.text = lang.a_day;
			aWeekTxt.text = lang.a_week;
		}
		// for pause menu
		if (resumeTxt != null) {
			resumeTxt.text = lang.resume;
			modeMenuTxt.text = lang.modemenu;
			mainMenuTxt.text = lang.mainmenu;
			// precondition for menuOnPause
			if (bannerTxt != null) {
				// Within the pause group, only bannerTxt may be left unassigned.
				bannerTxt.text = lang.banner;
			}
		}
		// for challenge page
		if (suggestTxt != null) {
			suggestTxt.text = lang.suggest;
			suggestTiteTxt.text = lang.suggest_title;
			suggestDescTxt.text = lang.suggest_desc;
			confirmTxt.text = lang.confirm;
			notEnoughTxt.text = lang.not_enough;
		}
		// for updatePanel
		if (cancelTxt != null) {
			cancelTxt.text = lang.cancel;
			updateBtnTxt.text = lang.update_game;
		}
	}
}
