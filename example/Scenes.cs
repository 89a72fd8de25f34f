// The engine's scenes, prefabs and animation clips, built in code with only the objects and fields that the
// game's scripts use, wired as they expect.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds every scene of the game in code. Register parses the English texts, records each
/// animation clip's length and end event, gives Engine.Build a function that makes the prefabs, and
/// maps each scene name to the method that builds that scene. Every scene but the logo starts from
/// Common, which makes the shared canvas HUD and returns it as a Hud. Menu scenes then add the
/// profile and online script through Online. Play scenes add the pitch through Field, returned as a
/// Pitch, and then wire a mode's target to it. The names given through Go, Ui, Txt and Btn are the
/// ones Host's commands look up.
/// </summary>
public static class Scenes {

	/// <summary>
	/// English texts, set at the start of Register. Home copies them into the settings panel, so
	/// Register must run before any Home build.
	/// </summary>
	static Lang en;
	/// <summary>
	/// Set inside the Build function. Every Field call hands it to the wall's ManqsScript as its
	/// manq, so it is null if the Build function has not run.
	/// </summary>
	static GameObject defender;

	/// <summary>
	/// One scene's shared HUD, returned by Common so that scene builders can wire more components
	/// to its parts.
	/// </summary>
	class Hud {
		public Transform canvas;
		public Overlay overlay;
		public CoinsPanel coins;
		public EarnCoins earn;
		public SFX sfx;
		public LanguageManager lang;
	}

	/// <summary>
	/// The play field parts made by Field, kept so that each play scene can wire its own target to
	/// them.
	/// </summary>
	class Pitch {
		public GameObject goal, bar;
		public ballScript ball;
		public ballPlayerContainer container;
		public ManqsScript wall;
		public Transform hitPoint, panel;
		public ScoreShot scoreShot;
		public ScorePanel scorePanel;
		public GameObject stars;
	}

	public static void Register() {
		// Parsed before anything else, so en is set before any scene builder reads it.
		en = Lang.CreateFromJSON(Resources.Load<TextAsset>("langs/en").text);
		Clips();
		// Makes the two player prefabs, two decors and the defender. The defender is also kept in
		// the static field for Field.
		Engine.Build(() => {
			Player("sigurdsson", 0.5f, 2, 3);
			Player("striker", 0.4f, 4, 1);
			Engine.AddPrefab("decors/wales", Go("wales"));
			Engine.AddPrefab("decors/night", Go("night"));
			Engine.AddPrefab("defender", defender = Go("defender"));
			return 0;
		});
		// Menu buttons and OpenSceneScript use these same strings, for example "DCMenu". The three
		// mode menus share ModeMenu with mode 0, 1 and 2.
		Engine.AddScene("logo", Logo);
		Engine.AddScene("home", Home);
		Engine.AddScene("challengeMenu", () => ModeMenu(0));
		Engine.AddScene("timeoutMenu", () => ModeMenu(1));
		Engine.AddScene("crossbarMenu", () => ModeMenu(2));
		Engine.AddScene("DCMenu", DCMenu);
		Engine.AddScene("multiplayerMenuScene", MultiMenu);
		Engine.AddScene("challengeScene", ChallengeScene);
		Engine.AddScene("timeoutScene", TimeoutScene);
		Engine.AddScene("crossbarScene", CrossbarScene);
		Engine.AddScene("DCScene", DCScene);
		Engine.AddScene("multiplayerScene", MultiScene);
	}

	// A player prefab: the kick's clip length, power and curve.
	static void Player(string name, float duration, int power, int curve) {
		GameObject player = Go(name);
		Add<Animator>(player);
		playerScript ps = Add<playerScript>(player);
		ps.animDuration = duration;
		ps.powerIndex = power;
		ps.curveIndex = curve;
		// Registered under a path, so the striker becomes "players/striker", with a 0.4 s clip,
		// power 4 and curve 1.
		Engine.AddPrefab("players/" + name, player);
	}

	// Each clip's length and the animation event that the scripts expect at its end.
	static void Clips() {
		// C writes the (length, event) pair into Animator.clips under the clip's name, and a
		// repeated name overwrites the pair. For example, "overlayHide" lasts 0.3 s and then sends
		// "onAnimEnd", while "overlayShow" has a null event.
		void C(string name, float length, string evt = null) => Animator.clips[name] = (length, evt);
		C("logo", 2f, "onAnimEnd");
		C("menuOut", 1f);
		C("slideDown", 1f, "disable");
		C("overlayShow", 0.3f);
		C("overlayHide", 0.3f, "onAnimEnd");
		C("windowShow", 0.3f);
		C("windowHide", 0.3f, "onAnimEnd");
		C("earnCoinsShow", 0.4f);
		C("earnCoinsHide", 0.4f);
		C("toastShow", 2f);
		C("coinsIn", 0.5f);
		C("coinsOut", 0.5f);
		C("pausePanelShow", 0.3f, "onShowEnd");
		C("pausePanelHide", 0.3f);
		C("retryShotProgress", 5f, "activeFalse");
		C("showAddedTime", 1f, "onAnimEnd");
		C("showScoreShot", 1.5f, "onAnimEnd");
		C("scorePanelIn", 0.5f);
		C("scorePanelOut", 0.5f, "onAnimEnd");
		C("timeTxtShow", 0.5f);
		C("hitsTxtShow", 0.5f);
		C("manqMenu", 0.3f);
		C("manqMenuHide", 0.3f, "activeFalse");
		C("shoot", 0.5f);
		// A zero-length clip, the only one with no duration.
		C("idle", 0f);
		C("shake", 0.5f);
	}

	/// <summary>
	/// Parenting with worldPositionStays false keeps the new object's local transform as created.
	/// The active state is set after parenting, so an inactive object is inactive under its parent
	/// from the start. With a null parent it stays a root object.
	/// </summary>
	static GameObject Go(string name, Transform parent = null, bool active = true, params Type[] types) {
		var g = new GameObject(name, types);
		if (parent != null) g.transform.SetParent(parent, false);
		g.SetActive(active);
		return g;
	}

	/// <summary>
	/// Passing RectTransform as a creation type is what makes the later casts of .transform to
	/// RectTransform valid.
	/// </summary>
	static GameObject Ui(string name, Transform parent, bool active = true) => Go(name, parent, active, typeof(RectTransform));
	static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();
	static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
	/// <summary>
	/// A sprite with only its name set.
	/// </summary>
	static Sprite Art(string name) => new Sprite { name = name };

	static Text Txt(string name, Transform parent, string text = "") {
		Text t = Add<Text>(Ui(name, parent));
		t.text = text;
		return t;
	}

	/// <summary>
	/// Listeners are added in argument order, and onClick calls them in that order. In
	/// "closeNoAdsBtn", for example, the overlay hides before the window.
	/// </summary>
	static GameObject Btn(string name, Transform parent, params UnityAction[] calls) {
		GameObject g = Ui(name, parent);
		Button b = Add<Button>(g);
		foreach (UnityAction c in calls) b.onClick.AddListener(c);
		return g;
	}

	static GameObject Animated(string name, Transform parent, bool active = true) {
		GameObject g = Ui(name, parent, active);
		Add<Animator>(g);
		return g;
	}

	// What every scene but the logo has: toast, overlay, sounds, coins, the earn-coins panel and a LanguageManager.
	static Hud Common() {
		// A root UI object with no parent. Every HUD element below is placed under it.
		var h = new Hud { canvas = Ui("canvas", null).transform };
		GameObject toast = Animated("toastPanel", h.canvas);
		Txt("toast", toast.transform);
		// The loading mark starts inactive inside the toast panel.
		Ui("toastLoading", toast.transform, false);
		Add<Toast>(toast);
		// The overlay starts inactive. Handlers that show it, like feedbackBtn's, activate it
		// first.
		h.overlay = Add<Overlay>(Animated("overlay", h.canvas, false));
		// The sounds sit outside the canvas on their own root object, with one AudioSource child
		// per sound.
		GameObject sfx = Go("sfx");
		h.sfx = Add<SFX>(sfx);
		h.sfx.kick = Add<AudioSource>(Go("kick", sfx.transform));
		h.sfx.coinsIn = Add<AudioSource>(Go("coinsIn", sfx.transform));
		GameObject cp = Animated("coinsPanel", h.canvas);
		h.coins = Add<CoinsPanel>(cp);
		// The panel animates through the Animator that Animated already added to it.
		h.coins.coinsAnim = cp.GetComponent<Animator>();
		h.coins.coinsTxt = Txt("coins", cp.transform);
		h.coins.sfx = h.sfx;
		GameObject ec = Animated("earnCoins", h.canvas);
		h.earn = Add<EarnCoins>(ec);
		h.earn.coinsPanel = h.coins;
		h.earn.overlay = h.overlay;
		h.earn.loadingSpinner = Ui("spinner", ec.transform, false);
		// Created here so that TimeoutScene can add its listeners to them.
		h.earn.gotTheNeededCoins = new UnityEvent();
		h.earn.DidntgotTheNeededCoins = new UnityEvent();
		// The coins panel and the earn-coins panel reference each other, through coinsPanel here
		// and earnCoinsPanel there.
		h.coins.earnCoinsPanel = h.earn;
		Btn("coinsPlusBtn", cp.transform, h.coins.onCoinsPlusClick);
		Btn("dailyCoinsBtn", ec.transform, h.earn.onDailyCoinsClick);
		Btn("watchVideoBtn", ec.transform, h.earn.onWatchVideoClick);
		Btn("offerBtn", ec.transform, h.earn.onCompleteOfferClick);
		Btn("closeEarnCoinsBtn", ec.transform, h.earn.onCloseClick);
		h.lang = Add<LanguageManager>(Go("languageManager"));
		// The LanguageManager sits on a root object of its own, while the texts it fills live
		// under the earn-coins panel.
		h.lang.getCoinsPanelTitle = Txt("earnCoinsTitle", ec.transform);
		h.lang.getCoinsPanelDesc = Txt("earnCoinsDesc", ec.transform);
		h.lang.freeCoinsDailyTxt = Txt("dailyCoinsTxt", ec.transform);
		h.lang.watchVideoTxt = Txt("watchVideoTxt", ec.transform);
		h.lang.completeOfferTxt = Txt("offerTxt", ec.transform);
		return h;
	}

	/// <summary>
	/// A sceneNum of -1 builds the home's profile with a connect button inside it. Values 0 to 4
	/// are the menu scenes, which get a no-results text, a menu connect button and a back button
	/// instead.
	/// </summary>
	static MainOnlineScript Online(Hud h, int sceneNum) {
		// Under the canvas, so that it starts before the home's skin picker, which reads the defaults it writes.
		GameObject g = Go("mainOnline", h.canvas);
		MainOnlineScript m = Add<MainOnlineScript>(g);
		m.sceneNum = sceneNum;
		m.coinsPanel = h.coins;
		Transform profile = Ui("profile", h.canvas).transform;
		// Home later finds "profile" as this text's parent.
		m.myName = Txt("myName", profile);
		// The coins panel's text is the profile's coin count.
		m.myCoins = h.coins.coinsTxt;
		// After the rename and move, commands must name this text "myCoins", found under
		// "profile". CoinsPanel still holds the same Text as coinsTxt.
		m.myCoins.name = "myCoins";
		m.myCoins.transform.SetParent(profile, false);
		if (sceneNum >= 0) {
			m.nothingTxt = Txt("nothing", h.canvas);
			m.menuConnectBtn = Btn("menuConnectBtn", h.canvas, m.fbLogin);
			// Both connect buttons start inactive.
			m.menuConnectBtn.SetActive(false);
			// BackBtn lives on the mainOnline object itself.
			Btn("backBtn", h.canvas, Add<BackBtn>(g).onBackBtn);
		} else {
			m.fbConnectBtn = Btn("connectBtn", profile, m.fbLogin);
			m.fbConnectBtn.SetActive(false);
		}
		// Placed, inactive, under whichever connect button this branch made.
		m.fbConnectRewardImg = Ui("connectReward", (sceneNum >= 0 ? m.menuConnectBtn : m.fbConnectBtn).transform, false);
		return m;
	}

	/// <summary>
	/// Has only the animated logo and a LanguageManager, with no HUD. The "logo" clip lasts 2 s and
	/// then sends "onAnimEnd".
	/// </summary>
	static void Logo() {
		GameObject logo = Go("logo");
		Add<Animator>(logo).Play("logo");
		Add<LogoScript>(logo);
		Add<LanguageManager>(Go("languageManager"));
	}

	static void Home() {
		Hud h = Common();
		MainOnlineScript m = Online(h, -1);
		// This is the "profile" object that Online made.
		Transform profile = m.myName.transform.parent;
		m.myAvatar = Add<Image>(Ui("avatar", profile));
		m.defaultAvatar = Art("defaultAvatar");

		MenuManager menu = Add<MenuManager>(Animated("menu", h.canvas));
		// These names match scenes added in Register.
		Btn("challengesBtn", menu.transform, () => menu.onElementClick("challengeMenu"));
		Btn("timeoutBtn", menu.transform, () => menu.onElementClick("timeoutMenu"));
		Btn("crossbarBtn", menu.transform, () => menu.onElementClick("crossbarMenu"));
		Btn("dailyChallengeBtn", menu.transform, () => menu.onElementClick("DCMenu"));
		OpenSceneScript open = Add<OpenSceneScript>(menu.gameObject);
		// Multiplayer opens through OpenSceneScript on the menu object, not through
		// menu.onElementClick.
		Btn("multiplayerBtn", menu.transform, () => open.openScene("multiplayerMenuScene"));

		GameObject skin = Ui("skin", h.canvas);
		Add<Image>(skin);
		MenuItemScript items = Add<MenuItemScript>(skin);
		items.tabs = new RectTransform[4];
		string[] keys = { "p", "f", "b", "d" }, tabs = { "playersTab", "fieldsTab", "ballsTab", "decorsTab" };
		for (int i = 0; i < 4; i++) {
			// Each lambda needs its own copy of the key. A lambda that captured i would read it
			// after the loop, when i is 4, and keys[4] is out of range. With the copy, "ballsTab"
			// passes "b".
			string key = keys[i];
			// The cast holds because Btn builds through Ui.
			items.tabs[i] = (RectTransform)Btn(tabs[i], skin.transform, () => items.tabPressed(key)).transform;
		}
		items.rightArrow = Btn("rightArrow", skin.transform, items.rightArrowPressed).GetComponent<Button>();
		items.leftArrow = Btn("leftArrow", skin.transform, items.leftArrowPressed).GetComponent<Button>();

		// The settings panel's texts are authored in English; its LanguageManager sets them when a language is picked.
		GameObject settings = Ui("settingsPanel", h.canvas, false);
		// Opening and closing the settings panel only toggle its active state.
		Btn("settingsBtn", h.canvas, () => settings.SetActive(true));
		Btn("closeSettingsBtn", settings.transform, () => settings.SetActive(false));
		// The LanguageManager is on the settings panel itself, so it is on an inactive object
		// until the panel opens.
		LanguageManager sl = Add<LanguageManager>(settings);
		Btn("englishBtn", settings.transform, () => sl.setLang("en"));
		Btn("disconnectBtn", settings.transform, m.resetPlayerUI);
		Transform st = settings.transform;
		// The English defaults come from en, which Register sets.
		sl.earnFreeCoinsTxt = Txt("earnFreeCoinsTxt", st, en.earn_free_coins);
		sl.getCoinsTxt = Txt("getCoinsTxt", st, en.get_coins);
		sl.musicTxt = Txt("musicTxt", st, en.music);
		sl.soundEffectsTxt = Txt("soundEffectsTxt", st, en.sound_effects);
		sl.ambientSoundTxt = Txt("ambientSoundTxt", st, en.ambient_sound);
		sl.languageTxt = Txt("languageTxt", st, en.language);
		sl.disconnectTxt = Txt("disconnectTxt", st, en.disconnect_txt);
		sl.invitePanelTitleTxt = Txt("invitePanelTitleTxt", st, en.send_invitations);
		sl.invitePanelDescTxt = Txt("invitePanelDescTxt", st, en.invite_panel_desc);
		sl.selectFriendsTxt = Txt("selectFriendsTxt", st, en.select_friends);
		sl.supportUsTxt = Txt("supportUsTxt", st, en.support_us);
		sl.feedbackTitleTxt = Txt("feedbackTitleTxt", st, en.feedback_title);
		sl.feedbackDescTxt = Txt("feedbackDescTxt", st, en.feedback_desc);
		sl.adsBtnTxt = Txt("adsBtnTxt", st, en.ads);
		sl.noAdsTitleTxt = Txt("noAdsTitleTxt", st, en.no_ads);
		sl.noAdsDescTxt = Txt("noAdsDescTxt", st, en.ads_desc);
		sl.anHourTxt = Txt("anHourTxt", st, en.an_hour);
		sl.aDayTxt = Txt("aDayTxt", st, en.a_day);
		sl.aWeekTxt = Txt("aWeekTxt", st, en.a_week);

		NoAdsManager noAds = Add<NoAdsManager>(Go("noAdsManager"));
		noAds.noAdsBtn = Btn("noAdsBtn", h.canvas, noAds.showPanel);
		// The time-left display starts hidden.
		noAds.remainingGO = Ui("noAdsRemaining", h.canvas, false);
		noAds.remainingTxt = Txt("noAdsTimeLeft", noAds.remainingGO.transform);
		noAds.overlay = h.overlay;
		noAds.noAdsWindow = Add<Window>(Animated("noAdsWindow", h.canvas, false));
		noAds.earnCoins = h.earn;
		noAds.coinsPanel = h.coins;
		Btn("hourBtn", noAds.noAdsWindow.transform, noAds.onBuyHour);
		Btn("dayBtn", noAds.noAdsWindow.transform, noAds.onBuyDay);
		Btn("weekBtn", noAds.noAdsWindow.transform, noAds.onBuyWeek);
		// The overlay hides first, then the window.
		Btn("closeNoAdsBtn", noAds.noAdsWindow.transform, h.overlay.hide, noAds.noAdsWindow.hide);

		RateLike rate = Add<RateLike>(Go("rateLike"));
		rate.window = Add<Window>(Animated("rateWindow", h.canvas, false));
		rate.feedbackWindow = Add<Window>(Animated("feedbackWindow", h.canvas, false));
		rate.overlay = h.overlay;
		rate.coinsPanel = h.coins;
		// "select stars N" sets this dropdown, and "type feedbackField TEXT" sets the field below.
		rate.dropdown = Add<Dropdown>(Ui("stars", rate.window.transform));
		rate.field = Add<InputField>(Ui("feedbackField", rate.feedbackWindow.transform));
		rate.likeRewardGO = Ui("likeReward", rate.window.transform);
		rate.rateRewardGO = Ui("rateReward", rate.window.transform);
		rate.rewardImg = Add<Image>(Ui("rateBadge", h.canvas));
		rate.reward5 = Art("reward5");
		rate.reward10 = Art("reward10");
		Btn("rateLikeBtn", h.canvas, rate.onButtonClick);
		Btn("likeBtn", rate.window.transform, rate.onLikePage);
		Btn("rateBtn", rate.window.transform, rate.onRate);
		Btn("closeRateBtn", rate.window.transform, rate.onClose);
		Btn("sendFeedbackBtn", rate.feedbackWindow.transform, rate.onFeedbackSend);
		Btn("closeFeedbackBtn", rate.feedbackWindow.transform, h.overlay.hide, rate.feedbackWindow.hide);
		// Lives in the settings panel. Its four listeners run in order, so each object is
		// activated before its show handler is called.
		Btn("feedbackBtn", st, () => h.overlay.gameObject.SetActive(true), h.overlay.show,
			() => rate.feedbackWindow.gameObject.SetActive(true), rate.feedbackWindow.show);
	}

	/// <summary>
	/// Builds a root row, registers it as the "scoreRow" prefab and returns its script. The medal
	/// starts hidden.
	/// </summary>
	static ScoreItemScript ScoreRow() {
		GameObject r = Ui("scoreRow", null);
		Add<Image>(r);
		ScoreItemScript s = Add<ScoreItemScript>(r);
		s.rankTxt = Txt("rank", r.transform);
		s.nameTxt = Txt("name", r.transform);
		s.scoreTxt = Txt("score", r.transform);
		s.avatar = Add<Image>(Ui("avatar", r.transform));
		s.medal = Add<Image>(Ui("medal", r.transform, false));
		s.medalGold = Art("medalGold");
		s.medalSilver = Art("medalSilver");
		s.medalBronze = Art("medalBronze");
		Engine.AddPrefab("scoreRow", r);
		return s;
	}

	// The friends' and global score lists, side by side, and the toggle between them.
	static void Leaderboard(MainOnlineScript m, Transform panel) {
		// Each call builds and registers another "scoreRow" prefab.
		m.scoreItem = ScoreRow().gameObject;
		m.ScoresContainerScroll = (RectTransform)Ui("friendsScores", panel).transform;
		// The scroll and its content are the same RectTransform. Both lists are children of the
		// panel.
		m.ScoresContainer = m.ScoresContainerScroll;
		m.globalScoresContainerScroll = (RectTransform)Ui("globalScores", panel).transform;
		m.globalScoresContainer = m.globalScoresContainerScroll;
		GameObject toggle = Btn("leaderboardToggle", panel, m.toggleScores);
		// The toggle's Image takes the friends or global sprite.
		m.leaderboardToggle = Add<Image>(toggle);
		m.leaderboardToggleFriends = Art("friends");
		m.leaderboardToggleGlobal = Art("global");
	}

	// The challenge, timeout and crossbar menus; their lists are shown from the start.
	static void ModeMenu(int mode) {
		Hud h = Common();
		MainOnlineScript m = Online(h, mode);
		Add<MenuPanel>(Animated("menuPanel", h.canvas));
		Ui("loading", h.canvas);
		NewGameBtn newGame = Add<NewGameBtn>(Go("newGame"));
		// The list object is "challengesPanel" for mode 0, otherwise "leaderboardPanel".
		GameObject list = Ui(mode == 0 ? "challengesPanel" : "leaderboardPanel", h.canvas);
		if (mode == 0) {
			Btn("newChallengeBtn", h.canvas, newGame.onNewChallengeClick);
			// Built as a root and registered as the "challengeRow" prefab. Each row's own Button
			// opens its challenge, and NAME#N picks one row.
			GameObject r = Ui("challengeRow", null);
			ChallengeItemScript c = Add<ChallengeItemScript>(r);
			c.avatar = Add<Image>(Ui("avatar", r.transform));
			c.titleTxt = Txt("title", r.transform);
			c.highscoreTxt = Txt("highscore", r.transform);
			c.highscorerTxt = Txt("highscorer", r.transform);
			c.newGo = Ui("new", r.transform, false);
			Add<Button>(r).onClick.AddListener(c.onChallengeClick);
			Engine.AddPrefab("challengeRow", r);
			m.challengeItem = r;
			RectTransform friends = (RectTransform)Ui("friendsChallenges", list.transform).transform;
			RectTransform mine = (RectTransform)Ui("myChallenges", list.transform).transform;
			// Offset by (0, 500) from the friends list, with both under the same panel.
			mine.anchoredPosition = Vector2.up * 500;
			m.challengesContainer = friends;
			m.myChallengesContainer = mine;
			GameObject ft = Ui("friendsTab", list.transform), mt = Ui("myTab", list.transform);
			Add<Image>(ft);
			Add<Image>(mt);
			friendsTabScript fts = Add<friendsTabScript>(ft);
			myTabScript mts = Add<myTabScript>(mt);
			fts.itemsList = friends;
			mts.itemsList = mine;
			// Both tabs share the same on and off sprites.
			fts.on = mts.on = Art("tabOn");
			fts.off = mts.off = Art("tabOff");
			// Each tab enables itself and disables the other. The friends tab passes false to
			// noChallenge and the my-challenges tab passes true.
			Add<Button>(ft).onClick.AddListener(() => { fts.enableTab(); mts.disableTab(); m.noChallenge(false); });
			Add<Button>(mt).onClick.AddListener(() => { mts.enableTab(); fts.disableTab(); m.noChallenge(true); });
			Add<ChallengeMenuScript>(list).mainOnline = m;
			// These language texts exist only in mode 0.
			h.lang.suggestTxt = Txt("suggestTxt", h.canvas);
			h.lang.suggestTiteTxt = Txt("suggestTitleTxt", h.canvas);
			h.lang.suggestDescTxt = Txt("suggestDescTxt", h.canvas);
			h.lang.confirmTxt = Txt("confirmTxt", h.canvas);
			h.lang.notEnoughTxt = Txt("notEnoughTxt", h.canvas);
		} else {
			// The cast gives the conditional a type, since two method groups alone have none. Mode
			// 1 starts a timeout game and mode 2 a crossbar game.
			Btn("newGameBtn", h.canvas, mode == 1 ? (UnityAction)newGame.onNewTimeoutClick : newGame.onNewCrossbarClick);
			m.bestScoreTxt = Txt("bestScore", h.canvas);
			Leaderboard(m, list.transform);
			if (mode == 1)
				Add<TimeoutMenuScript>(list).mainOnline = m;
			else
				Add<CrossbarMenuScript>(list).mainOnline = m;
		}
	}

	static void DCMenu() {
		Hud h = Common();
		MainOnlineScript m = Online(h, 3);
		// Stores the panel and takes its transform in one expression.
		Transform ui = (m.DCUIcontainer = Ui("DCPanel", h.canvas)).transform;
		GameObject r = Ui("DCRow", null);
		Add<Image>(r);
		Add<LayoutElement>(r);
		DCScoreItemScript d = Add<DCScoreItemScript>(r);
		d.rankTxt = Txt("rank", r.transform);
		d.nameTxt = Txt("name", r.transform);
		d.rewardTxt = Txt("reward", r.transform);
		d.avatar = Add<Image>(Ui("avatar", r.transform));
		d.throne = Ui("throne", r.transform, false);
		d.medal = Add<Image>(Ui("medal", r.transform, false));
		d.medalGold = Art("medalGold");
		d.medalSilver = Art("medalSilver");
		d.medalBronze = Art("medalBronze");
		Engine.AddPrefab("DCRow", r);
		m.scoreItemDC = r;
		// Here the scores container is the DC list, not a leaderboard.
		m.ScoresContainer = Ui("DCScores", ui).transform;
		m.serverTime = Txt("serverTime", ui);
		m.rankDCtxt = Txt("myRank", ui);
		m.todayDCScoreTxt = Txt("todayScore", ui);
		m.getRewardDCBtn = Btn("getRewardBtn", ui, m.onGetRewardDC);
		// The reward button starts hidden and the new-game button non-interactable. Host's click
		// refuses such buttons with "can't be clicked now" until a script changes them.
		m.getRewardDCBtn.SetActive(false);
		m.newDCgame = Btn("newDCGameBtn", ui, m.onNewDCgame).GetComponent<Button>();
		m.newDCgame.interactable = false;
	}

	static void MultiMenu() {
		Hud h = Common();
		MainOnlineScript m = Online(h, 4);
		Transform ui = (m.MultiUIcontainer = Ui("multiPanel", h.canvas)).transform;
		Leaderboard(m, ui);
		m.MultiLastResultsTxt = Txt("lastResults", ui);
		MultiplayerManager mm = Add<MultiplayerManager>(Go("multiplayerManager"));
		mm.overlay = h.overlay;
		// Sits under the overlay and starts hidden.
		mm.matchLoading = Txt("matchLoading", h.overlay.transform);
		mm.matchLoading.gameObject.SetActive(false);
		Btn("playBtn", ui, mm.connect);
		// The cancel button sits under the overlay, and its label is the LanguageManager's
		// cancelTxt.
		h.lang.cancelTxt = Txt("cancelTxt", Btn("cancelBtn", h.overlay.transform, mm.onCancel).transform);
		m.updateBtn = Btn("updateBtn", h.canvas, mm.onUpdateClick);
		h.lang.updateBtnTxt = Txt("updateTxt", m.updateBtn.transform);
		// The update button starts hidden.
		m.updateBtn.SetActive(false);
	}

	// The pitch of the play scenes: camera and wall ride with the ball and player, the goal's target takes the
	// ball's hits, the "detec" layer over the goal takes the swipe's aim; plus the score panel and the pause menu.
	static Pitch Field(Hud h, string modeMenu, bool multi) {
		var p = new Pitch();
		p.goal = Go("goal");
		// The goal stands 25 units beyond the ball container at z 25.
		p.goal.transform.position = V(0, 0, 50);
		p.goal.transform.rotation = Quaternion.Euler(-90, 0, 0);
		Add<Renderer>(p.goal);
		BoxCollider gc = Add<BoxCollider>(p.goal);
		// Along local z the collider spans 1.22 ± 1.22, so 0 to 2.44, the same figure as the
		// crossbar's height.
		gc.center = V(0, 0, 1.22f);
		gc.size = V(7.32f, 0.2f, 2.44f);
		GameObject detec = Go("detec");
		// Layer 8 and the "detec" tag are how this collider is told apart.
		detec.layer = 8;
		detec.tag = "detec";
		detec.transform.position = V(0, 3, 50);
		// At (0, 3, 50) the 40 by 12 box covers x from -20 to 20 and y from -3 to 9, and is 0.1
		// thick.
		Add<BoxCollider>(detec).size = V(40, 12, 0.1f);
		GameObject net = Go("net");
		net.tag = "net";
		Add<Animator>(net);
		Add<netScript>(net);
		p.bar = Go("crossbar");
		p.bar.transform.position = V(0, 2.44f, 50);
		Add<BoxCollider>(p.bar).size = V(7.32f, 0.12f, 0.12f);
		Add<AudioSource>(p.bar);
		Add<crossbar>(p.bar);

		GameObject cont = Go("ballContainer");
		// Every child below uses this object's position as its origin.
		cont.transform.position = V(0, 0.11f, 25);
		p.container = Add<ballPlayerContainer>(cont);
		p.container.goal = p.goal.transform;
		p.container.field = Add<Renderer>(Go("field"));
		p.container.decorContainer = Go("decor").transform;
		p.container.multiplayerMode = multi;
		// A child of the container, so it moves with it. It has the tag "b" and mass 2.
		GameObject ball = Go("ball", cont.transform);
		ball.tag = "b";
		Add<Rigidbody>(ball).mass = 2;
		p.container.ball = Add<Renderer>(ball);
		GameObject touch = Go("bTouch", ball.transform);
		touch.tag = "bTouch";
		// A 1.5-unit cube touch collider that moves with the ball.
		Add<BoxCollider>(touch).size = V(1.5f, 1.5f, 1.5f);
		GameObject cam = Go("Main Camera", cont.transform);
		cam.tag = "MainCamera";
		// From the container at (0, 0.11, 25), this puts the camera at (0, 1.11, 22) in the world.
		cam.transform.localPosition = V(0, 1, -3);
		Add<Camera>(cam);
		CameraScript cs = Add<CameraScript>(cam);
		cs.ball = ball.transform;
		cs.goal = p.goal.transform;
		// The trail is a root object, handed to the ball as a touchScript.
		GameObject trail = Go("trail");
		Add<TrailRenderer>(trail);
		p.ball = Add<ballScript>(ball);
		p.ball.camScript = cs;
		p.ball.goal = p.goal.transform;
		p.ball.sBall = Go("ballShadow", cont.transform);
		p.ball.trail = Add<touchScript>(trail);
		p.ball.sfx = h.sfx;
		GameObject wall = Go("wall", cont.transform);
		// In world space this is (0, 0.11, 34.15), between the ball and the goal.
		wall.transform.localPosition = V(0, 0, 9.15f);
		p.wall = Add<ManqsScript>(wall);
		p.wall.manq = defender;
		p.hitPoint = Go("hitPoint").transform;
		// Starts at (0, -10, 0).
		p.hitPoint.position = Vector3.up * -10f;
		GameObject shot = Animated("shotScore", h.canvas);
		Add<Text>(shot);
		p.scoreShot = Add<ScoreShot>(shot);
		// The stars are a root object and start inactive.
		p.stars = Go("starsParticles", null, false);
		// The score panel starts inactive, and every text later put under p.panel is hidden with
		// it.
		p.scorePanel = Add<ScorePanel>(Animated("scorePanel", h.canvas, false));
		p.panel = p.scorePanel.transform;
		GameObject ambient = Go("ambient");
		Add<AudioSource>(ambient);
		Add<AmbientSound>(ambient);

		PausePanel pause = Add<PausePanel>(Animated("pausePanel", h.canvas));
		pause.overlay = h.overlay;
		// Multiplayer uses showMulti, every other mode uses show.
		Btn("pauseBtn", h.canvas, multi ? (UnityAction)pause.showMulti : pause.show);
		h.lang.resumeTxt = Txt("resumeTxt", Btn("resumeBtn", pause.transform, pause.onResumeClick).transform);
		h.lang.mainMenuTxt = Txt("mainMenuTxt", Btn("mainMenuBtn", pause.transform, pause.onMainMenuClick).transform);
		// The captured scene name, for example "timeoutMenu", is passed to onModeMenuClick on each
		// click.
		h.lang.modeMenuTxt = Txt("modeMenuTxt", Btn("modeMenuBtn", pause.transform, () => pause.onModeMenuClick(modeMenu)).transform);
		h.lang.bannerTxt = Txt("bannerTxt", pause.transform);
		return p;
	}

	// The goal's target of the challenge, daily challenge and match scenes.
	static T Aim<T>(Hud h, Pitch p) where T : Target {
		// The target goes on the goal object, next to the goal's collider.
		T t = Add<T>(p.goal);
		t.scorePanel = p.scorePanel;
		t.starsParticles = p.stars;
		t.ball = p.ball;
		t.hitPoint = p.hitPoint;
		t.scoreShot = p.scoreShot;
		// Both texts sit under the inactive score panel.
		t.highscore = Txt("highscore", p.panel);
		t.txtscoref = Txt("finalScore", p.panel);
		t.coinsPanel = h.coins;
		return t;
	}

	static void TimeoutScene() {
		Hud h = Common();
		Pitch p = Field(h, "timeoutMenu", false);
		// This target is wired by hand: the same fields as Aim plus the container, the wall, the
		// timer and the coin costs.
		TargetTimeout t = Add<TargetTimeout>(p.goal);
		p.ball.targetTimeout = t;
		t.targetLocalPos = V(0, 0, 1.2f);
		t.scorePanel = p.scorePanel;
		t.starsParticles = p.stars;
		t.ball = p.ball;
		t.ballContainer = p.container;
		t.manq = p.wall;
		t.hitPoint = p.hitPoint;
		t.scoreShot = p.scoreShot;
		t.highscore = Txt("highscore", p.panel);
		t.txtscoref = Txt("finalScore", p.panel);
		t.scoreTxt = Txt("score", h.canvas, "0");
		Btn("tryAgainBtn", p.panel, t.onTryAgain);
		t.hotTryAgainBtn = Btn("hotTryAgainBtn", h.canvas, t.onHotTryAgain);
		t.screenshotBtn = Ui("screenshotBtn", h.canvas, false);
		t.coinsPanel = h.coins;
		t.earnCoinsPanel = h.earn;
		// The last shot costs 50 coins, and a new highscore rewards 20.
		t.lastshotCost = 50;
		t.highscoreReward = 20;
		GameObject tg = Ui("timer", h.canvas);
		Add<Image>(tg);
		TimerScript timer = t.timer = Add<TimerScript>(tg);
		timer.timerTxt = Txt("time", tg.transform);
		// The timer starts at 60.
		timer.startTime = 60;
		timer.target = t;
		timer.ball = p.ball;
		GameObject added = Animated("addedTime", h.canvas);
		Add<Text>(added);
		timer.addedTime = Add<AddedTimeScript>(added);
		GameObject last = Animated("lastShotPanel", h.canvas);
		t.lastShotPanel = Add<LastShotPanel>(last);
		t.lastShotPanel.target = t;
		Btn("lastShotBtn", last.transform, t.onLastShotPressed);
		// Both coin outcomes are wired: getting the coins calls the same handler as lastShotBtn,
		// and not getting them calls onLastShotEnd.
		h.earn.gotTheNeededCoins.AddListener(t.onLastShotPressed);
		h.earn.DidntgotTheNeededCoins.AddListener(t.onLastShotEnd);
	}

	static void CrossbarScene() {
		Hud h = Common();
		Pitch p = Field(h, "crossbarMenu", false);
		// TheCrossBar goes on the crossbar object.
		TheCrossBar c = Add<TheCrossBar>(p.bar);
		p.ball.crossbar = c;
		c.ball = p.ball;
		c.ballContainer = p.container;
		c.manq = p.wall;
		c.icons = new Image[5];
		// Named "shot1" to "shot5", one icon per shot.
		for (int i = 0; i < 5; i++) c.icons[i] = Add<Image>(Ui("shot" + (i + 1), h.canvas));
		c.hit = Art("hit");
		c.miss = Art("miss");
		c.dot = Art("dot");
		c.scorePanel = p.scorePanel;
		GameObject hits = Animated("hits", p.panel);
		Add<Text>(hits);
		c.hitsTxt = Add<HitsTxtScript>(hits);
		GameObject time = Animated("roundTime", p.panel);
		Add<Text>(time);
		c.timeTxt = Add<TimeTxtScript>(time);
		c.starsParticles = p.stars;
		c.finalScoreTxt = Txt("finalScore", p.panel);
		c.highScoreTxt = Txt("highscore", p.panel);
		// The hit counter starts at "0".
		c.counter = Txt("counter", h.canvas, "0");
		Btn("tryAgainBtn", p.panel, c.onTryAgain);
		c.hotTryAgainBtn = Btn("hotTryAgainBtn", h.canvas, c.hotTryAgain);
		c.screenshotBtn = Ui("screenshotBtn", h.canvas, false);
		c.highscoreReward = 20;
		c.coinsPanel = h.coins;
	}

	static void ChallengeScene() {
		Hud h = Common();
		Pitch p = Field(h, "challengeMenu", false);
		// The target is both stored on the ball and kept locally for wiring.
		Target t = p.ball.target = Aim<Target>(h, p);
		ChallengeOnlineScript online = Add<ChallengeOnlineScript>(Go("challengeOnline"));
		online.ballContainer = p.container;
		online.manq = p.wall;
		online.target = t;
		t.targetLocalPos = V(0, 0, 1.2f);
		t.challengeOnline = online;
		t.sendBtn = Btn("sendBtn", p.panel, online.addChallenge);
		// The send button starts hidden on the score panel.
		t.sendBtn.SetActive(false);
		Btn("tryAgainBtn", p.panel, t.onTryAgain);

		// Setting up a new challenge: the eagle view places the ball, the wall menu builds the wall.
		GameObject setup = t.setupView = Go("setupView");
		GameObject eagle = Go("eagleCam", setup.transform);
		// Looks straight down on the container's z of 25 from 20 up. An orthographic size of 10
		// shows 20 units vertically.
		eagle.transform.position = V(0, 20, 25);
		eagle.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera ec = Add<Camera>(eagle);
		ec.orthographic = true;
		ec.orthographicSize = 10;
		// A depth of 1 draws this camera after cameras of lower depth.
		ec.depth = 1;
		Add<eagleCameraScript>(eagle);
		GameObject field = Go("aimField", setup.transform);
		BoxCollider fc = Add<BoxCollider>(field);
		// Covers x from -30 to 30 and z from -5 to 55, taking in both the container at 25 and the
		// goal at 50.
		fc.center = V(0, 0, 25);
		fc.size = V(60, 0.1f, 60);
		aimScript aim = Add<aimScript>(field);
		aim.aimIndicator = Go("aimIndicator", setup.transform).transform;
		// The indicator starts at the container, at (0, 0.11, 25).
		aim.aimIndicator.position = p.container.transform.position;
		aim.eagleCam = eagle;
		aim.container = p.container;
		ManqMenu menu = Add<ManqMenu>(Animated("wallMenu", setup.transform));
		Btn("addWallBtn", menu.transform, p.wall.addManq);
		Btn("removeWallBtn", menu.transform, p.wall.removeManq);
		Btn("wallLeftBtn", menu.transform, p.wall.moveleft);
		Btn("wallRightBtn", menu.transform, p.wall.moveRight);
		Btn("wallDoneBtn", menu.transform, menu.hideMenu);
		// The menu is activated before showMenu runs.
		Btn("wallBtn", setup.transform, () => menu.gameObject.SetActive(true), menu.showMenu);
		// setAim runs while the setup view is still active, and only then is the view hidden.
		Btn("readyBtn", setup.transform, aim.setAim, () => setup.SetActive(false));
	}

	static void DCScene() {
		Hud h = Common();
		Pitch p = Field(h, "DCMenu", false);
		TargetDC t = p.ball.targetDC = Aim<TargetDC>(h, p);
		ChallengeOnlineScript online = Add<ChallengeOnlineScript>(Go("challengeOnline"));
		online.ballContainer = p.container;
		online.manq = p.wall;
		online.targetDC = t;
		// This text shows the tries left.
		t.triesTxt = Txt("triesLeft", h.canvas);
		t.tryAgainBtn = Btn("tryAgainBtn", p.panel, t.onTryAgain);
		t.challengeOnline = online;
		// The menu button's opener lives on the score panel.
		OpenSceneScript open = Add<OpenSceneScript>(p.panel.gameObject);
		Btn("menuBtn", p.panel, () => open.openScene("DCMenu"));
	}

	static void MultiScene() {
		Hud h = Common();
		Pitch p = Field(h, "multiplayerMenuScene", true);
		TargetMultiplayer t = p.ball.targetMulti = Aim<TargetMultiplayer>(h, p);
		MultiplayerManager mm = Add<MultiplayerManager>(Go("multiplayerManager"));
		mm.target = t;
		mm.overlay = h.overlay;
		t.manager = mm;
		// The turn and countdown indicators start hidden.
		t.turnIndicator = Ui("myTurn", h.canvas, false);
		t.oppTurnIndicator = Ui("opponentTurn", h.canvas, false);
		t.countdownWarning = Ui("countdownWarning", h.canvas, false);
		t.ballContainer = p.container;
		t.manq = p.wall;
		t.myAvatar = Add<Image>(Ui("myAvatar", h.canvas));
		t.oppAvatar = Add<Image>(Ui("opponentAvatar", h.canvas));
		t.myScoreTxt = Txt("myScore", h.canvas, "0");
		t.oppScoreTxt = Txt("opponentScore", h.canvas, "0");
		t.resultTxt = Txt("result", p.panel);
		OpenSceneScript open = Add<OpenSceneScript>(p.panel.gameObject);
		// Returns to the multiplayer menu scene.
		Btn("menuBtn", p.panel, () => open.openScene("multiplayerMenuScene"));
	}
}
