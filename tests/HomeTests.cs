using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What starts at home: start-up, the Facebook account, language, navigation, skins, coins, ad-free time,
// like and rate, pause and sound.
public class HomeTests {

	[Fact]
	public void StartUpGoesFromLogoToHomeWithFirstLaunchDefaultsKeptForTheNextRun() {
		var game = new Game();
		// These are already set when the constructor returns, before the logo has finished, so the
		// first-launch defaults are written at start-up.
		Assert.Equal(1, PlayerPrefs.GetInt("launch"));
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		// Together with the next step, this places the switch to home between 3.4 and 3.6 seconds
		// after start.
		Assert.DoesNotContain("[scene] home", game.Do("wait 3.4"));
		string home = game.Do("wait 0.2");
		Assert.Contains("[scene] home", home);
		Assert.Contains("myName: Not connected", home);
		Assert.Contains("earnCoinsTitle: Earn free coins", home);
		Assert.Contains("[facebook] event firstLaunch", home);
		Assert.Equal("items/players/sigurdsson", Game.Get<Image>("skin").sprite.name);
		Assert.Equal("sigurdsson", PlayerPrefs.GetString("players"));
		// This is the starting total on a first launch. The later tests count their rewards up
		// from it.
		Assert.Equal(867725562, PlayerPrefs.GetInt("coins"));
		// A value other than the default, so that the next run can only show 120 if it reads the
		// saved total.
		PlayerPrefs.SetInt("coins", 120);

		// The same data folder makes this the second launch, so the saved coins come back and the
		// first-launch event is not sent again.
		var next = new Game(data: game.data);
		string again = next.Home();
		Assert.Contains("myCoins: 120", again);
		Assert.DoesNotContain("firstLaunch", again);
	}

	[Fact]
	public void FacebookLoginShowsTheAccountRewardsOnceAndKeepsTheAvatar() {
		var game = new Game();
		game.Home();
		// Connecting raises the total from 867725562 to 867725612, a reward of 50.
		string login = game.Do("click connectBtn", "wait 2");
		Assert.Contains("myName: Alex", login);
		Assert.Contains("myCoins: 867725612", login);
		Assert.False(Game.Find("connectReward").activeInHierarchy);
		// Sent matches the start of the path and query that the server logged. Query values arrive
		// percent-encoded: '@' becomes %40 and '+' becomes %2B.
		Assert.NotNull(Game.Sent("addUser.php?id=100001&name=Alex&email=100001%40example.com&gender=male&ageRange=21%2B"));
		Assert.NotNull(Game.Sent("updateCoins.php?idUser=100001&coins=867725612"));
		// Requests keeps the server's log lines in the order they arrived, so the user must be
		// added before their coins are updated.
		Assert.True(Array.FindIndex(Game.Requests, r => r.Contains("addUser")) < Array.FindIndex(Game.Requests, r => r.Contains("updateCoins")));
		// The avatar is saved in an avatars folder beside the data folder, keyed by the account
		// id.
		Assert.True(File.Exists(Path.Combine(game.data, "../avatars/100001")));

		string reset = game.Do("click settingsBtn", "click disconnectBtn");
		Assert.Contains("myName: Not connected", reset);
		Assert.Contains("[show] connectBtn", reset);
		// Reloading home still shows no account, so the disconnect was saved and not just drawn.
		Assert.Contains("myName: Not connected", game.Load("home"));
		// Connecting a second time prints no coin change, so the reward is given only once per
		// data folder.
		Assert.DoesNotContain("myCoins:", game.Do("click connectBtn", "wait 2"));
		Assert.Equal(867725612, PlayerPrefs.GetInt("coins"));

		// On the next launch the account comes back signed in, and the screen mentions no picture.
		string next = new Game(data: game.data).Home();
		Assert.Contains("myName: Alex", next);
		Assert.DoesNotContain("picture", next);
	}

	[Fact]
	public void SetLangFillsEveryTextGroupAndIsKept() {
		var game = new Game();
		game.Home();
		game.Do("click settingsBtn");
		// Blanking both texts proves that the English button fills them; otherwise the scene's own
		// text could pass.
		Game.Get<Text>("musicTxt").text = Game.Get<Text>("aWeekTxt").text = "";
		game.Do("click englishBtn");
		Assert.Equal("Music", Game.Get<Text>("musicTxt").text);
		Assert.Equal("A week", Game.Get<Text>("aWeekTxt").text);
		Assert.Equal("en", PlayerPrefs.GetString("lang"));
		// Each scene loaded after the choice comes up in English, because the choice is kept in
		// the "lang" pref.
		Assert.Contains("suggestTitleTxt: Challenge your friends", game.Load("challengeMenu"));
		Assert.Contains("updateTxt: Update", game.Load("multiplayerMenuScene"));
		Assert.Contains("modeMenuTxt: Mode menu", game.Load("timeoutScene"));
	}

	[Fact]
	public void NavigationLoadsScenesAfterTheirDelaysAndEscapeGoesHomeOrQuits() {
		var game = new Game();
		game.Home();
		// The timeout menu loads between 1.1 and 1.3 seconds after the click, after the button's
		// delay.
		Assert.DoesNotContain("[scene]", game.Do("click timeoutBtn", "wait 1.1"));
		Assert.Contains("[scene] timeoutMenu", game.Do("wait 0.2"));
		Assert.Contains("[scene] home", game.Do("key escape"));
		Assert.Contains("[scene] crossbarMenu", game.Do("click crossbarBtn", "wait 1.3"));
		Assert.Contains("[scene] home", game.Do("click backBtn"));
		// The multiplayer menu loads at once, with no wait.
		Assert.Contains("[scene] multiplayerMenuScene", game.Do("click multiplayerBtn"));
		game.Do("key escape", "click challengesBtn", "wait 1.3");
		// Old challenge parameters are planted here. Starting a new challenge must clear them, so
		// that the scene opens its setup rather than replaying them.
		PlayerPrefs.SetString("challengeParams", "1,0.11,20|0,1,50|1,0,29|3");
		Assert.Contains("[scene] challengeScene", game.Do("click newChallengeBtn", "wait 1.3"));
		Assert.Equal("", PlayerPrefs.GetString("challengeParams"));

		game.Load("home");
		// Two presses 1.2 seconds apart do not quit. Two presses 0.5 seconds apart do, so the
		// double-press window lies between the two.
		game.Do("key escape", "wait 1.2", "key escape");
		Assert.False(Engine.quit);
		game.Do("key escape", "wait 0.5", "key escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void ChosenSkinsAreSavedPerTabAndWornInPlay() {
		var game = new Game();
		game.Home();
		// Two owned items on each tab, then a reload so that the menu lists them.
		PlayerPrefs.SetString("players", "sigurdsson,striker");
		PlayerPrefs.SetString("decors", "wales,night");
		game.Load("home");
		// A right arrow on the players tab and another on the decors tab select index 1 on each.
		// Switching tabs keeps each tab's index under its own pref, "p" or "d".
		game.Do("click rightArrow", "click decorsTab", "click rightArrow", "click playersTab");
		Assert.Equal(1, PlayerPrefs.GetInt("p"));
		Assert.Equal(1, PlayerPrefs.GetInt("d"));
		Assert.Equal("items/players/striker", Game.Get<Image>("skin").sprite.name);
		game.Load("timeoutScene");
		Assert.NotNull(Game.Find("striker"));
		Assert.Null(Game.Find("sigurdsson"));
		Assert.NotNull(Game.Find("night"));
		// The ball tab was never moved, so play uses the first ball.
		Assert.Equal("balls/classic", Game.Get<ballPlayerContainer>("ballContainer").ball.material.mainTexture.name);
	}

	[Fact]
	public void MenuItemArrowsStopAtBothEnds() {
		var game = new Game();
		game.Home();
		PlayerPrefs.SetString("balls", "classic,gold,night");
		game.Load("home");
		game.Do("click ballsTab");
		Assert.False(Game.Get<Button>("leftArrow").interactable);
		// With three balls the indices run from 0 to 2. Two right clicks reach the end, and a
		// third is refused with the index left at 2.
		game.Do("click rightArrow", "click rightArrow");
		Assert.False(Game.Get<Button>("rightArrow").interactable);
		Assert.True(Game.Get<Button>("leftArrow").interactable);
		Assert.Contains("can't be clicked", game.Do("click rightArrow"));
		Assert.Equal(2, PlayerPrefs.GetInt("b"));
	}

	[Fact]
	public void CoinsComeFromDailyCoinsAndAdsAndTheNeededCostIsChecked() {
		var game = new Game();
		game.Home();
		game.Do("click coinsPlusBtn");
		// The daily coins add 10: 867725562 + 10 = 867725572. A second claim on the same day is
		// refused.
		Assert.Contains("myCoins: 867725572", game.Do("click dailyCoinsBtn", "wait 2"));
		Assert.Contains("toast: Already claimed today", game.Do("click dailyCoinsBtn"));
		// Game's constructor clears the ad reward variable, so no ad is available. The spinner
		// must show before the failure toast.
		string noAd = game.Do("click watchVideoBtn");
		Assert.True(noAd.IndexOf("[show] spinner") < noAd.IndexOf("toast: Please check your internet connection"));
		Assert.Contains("toast: Please check your internet connection", game.Do("click offerBtn"));
		// With a reward of 25 the ad pays out: 867725572 + 25 = 867725597, saved as well as shown.
		Environment.SetEnvironmentVariable("FYBER_REWARD", "25");
		Assert.Contains("myCoins: 867725597", game.Do("click watchVideoBtn", "wait 2"));
		Assert.Equal(867725597, PlayerPrefs.GetInt("coins"));

		game.Load("timeoutScene");
		PlayerPrefs.SetInt("coins", 10);
		// With 10 coins, a needed cost of 50 can't be paid, so closing the earn-coins panel falls
		// back to the score panel.
		game.Do("click earnCoins show 50");
		Assert.Contains("[show] scorePanel", game.Do("click closeEarnCoinsBtn"));
		game.Load("timeoutScene");
		PlayerPrefs.SetInt("coins", 60);
		// With 60 coins the same cost is paid after closing: 60 - 50 = 10.
		game.Do("click earnCoins show 50", "click closeEarnCoinsBtn", "wait 1");
		Assert.Equal(10, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void CoinsPanelCountsUpAndDownToTheSavedTotal() {
		var game = new Game();
		game.Home();
		PlayerPrefs.SetInt("coins", 100);
		var panel = Game.Get<CoinsPanel>("coinsPanel");
		Text coins = Game.Get<Text>("myCoins");
		// The saved total changes at once, while the shown number counts toward it. After 0.1
		// seconds it is strictly between the old and new totals, and after 2 more seconds it has
		// arrived.
		panel.changeCoins(40);
		Assert.Equal(140, PlayerPrefs.GetInt("coins"));
		game.Do("wait 0.1");
		int midway = int.Parse(coins.text);
		Assert.InRange(midway, 101, 139);
		game.Do("wait 2");
		Assert.Equal("140", coins.text);
		panel.changeCoins(-40);
		game.Do("wait 0.1");
		Assert.InRange(int.Parse(coins.text), 101, 139);
		game.Do("wait 2");
		Assert.Equal("100", coins.text);
	}

	[Fact]
	public void AdFreeTimeIsBoughtWithCoinsAndKept() {
		var game = new Game();
		game.Home();
		PlayerPrefs.SetInt("coins", 199);
		// 199 coins can't buy an hour, so the earn-coins panel opens and the coins stay untouched.
		Assert.Contains("[anim] earnCoins: earnCoinsShow", game.Do("click noAdsBtn", "click hourBtn"));
		Assert.Equal(199, PlayerPrefs.GetInt("coins"));
		PlayerPrefs.SetInt("coins", 1100);
		// The expiry is bought under a decimal-comma culture, and the next run reads it under the
		// invariant culture that Game's constructor sets. The time left must survive that change.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		string day = game.Do("click dayBtn", "wait 2");
		Assert.Contains("noAdsTimeLeft: 24 hours", day);
		// A day costs 1000: 1100 - 1000 = 100.
		Assert.Equal(100, PlayerPrefs.GetInt("coins"));
		Assert.Contains("noAdsTimeLeft: 24 hours", new Game(data: game.data).Home());
	}

	[Fact]
	public void AdFreeTimeLeftIsInMinutesUnderAnHourAndInHoursAbove() {
		var game = new Game();
		game.Home();
		// The expiry is written with the current culture's DateTime format, as the game stores it.
		PlayerPrefs.SetString("noAds", DateTime.UtcNow.AddMinutes(30).ToString());
		Assert.Contains("noAdsTimeLeft: 30 minutes", game.Load("home"));
		PlayerPrefs.SetString("noAds", DateTime.UtcNow.AddMinutes(90.5).ToString());
		// 90.5 minutes, about 1.51 hours, is shown as 2 hours. Under an hour the time is shown in
		// minutes.
		Assert.Contains("noAdsTimeLeft: 2 hours", game.Load("home"));
		PlayerPrefs.SetString("noAds", DateTime.UtcNow.AddMinutes(-1).ToString());
		// An expiry in the past shows no time left at all.
		Assert.DoesNotContain("noAdsTimeLeft", game.Load("home"));
	}

	[Fact]
	public void LikeAndRateRewardOnceAndLowRatingsAskForFeedback() {
		var game = new Game();
		game.Home();
		// Liking adds 5 (867725562 + 5 = 867725567). The badge drops from reward10 to reward5, the
		// coins still left to claim.
		string like = game.Do("click rateLikeBtn", "click likeBtn", "wait 2");
		Assert.Contains("[url] fb://page/YOUR_PAGE_ID", like);
		Assert.Contains("myCoins: 867725567", like);
		Assert.Equal("reward5", Game.Get<Image>("rateBadge").sprite.name);
		Assert.DoesNotContain("myCoins:", game.Do("click likeBtn", "wait 2"));

		// Two stars open the feedback window rather than rewarding a rating, and sending an empty
		// message is refused.
		string feedback = game.Do("select stars 2", "click rateBtn", "wait 0.5", "click sendFeedbackBtn");
		Assert.Contains("[show] feedbackWindow", feedback);
		Assert.Contains("toast: Please write something first", feedback);
		string sent = game.Do("type feedbackField Too hard", "click sendFeedbackBtn", "wait 2");
		// The message goes out form-encoded, with its space written as '+'.
		Assert.NotNull(Game.Sent("feedback.php?msg=Too+hard"));
		Assert.Contains("toast: Thank you for your feedback", sent);
		Assert.Contains("[hide] rateBadge", sent);
		// Rating adds the last 5: 867725567 + 5 = 867725572. Rating again pays nothing.
		Assert.Equal(867725572, PlayerPrefs.GetInt("coins"));
		Assert.DoesNotContain("myCoins:", game.Do("click rateLikeBtn", "select stars 0", "click rateBtn", "wait 2"));

		// When sending fails, the window stays open so the text is not lost. Closing it hides it
		// after its 0.5-second clip.
		var offline = new Game(online: false);
		offline.Home();
		string failed = offline.Do("click settingsBtn", "click feedbackBtn", "type feedbackField Hi", "click sendFeedbackBtn");
		Assert.Contains("toast: Please check your internet connection", failed);
		Assert.True(Game.Find("feedbackWindow").activeSelf);
		offline.Do("click closeFeedbackBtn", "wait 0.5");
		Assert.False(Game.Find("feedbackWindow").activeSelf);
	}

	[Fact]
	public void TheRewardBadgeShowsTheCoinsStillToClaim() {
		var game = new Game();
		game.Home();
		// With neither reward claimed the badge shows 10. Each claimed reward lowers it, and with
		// both claimed it is hidden.
		Assert.Equal("reward10", Game.Get<Image>("rateBadge").sprite.name);
		PlayerPrefs.SetInt("rateRewarded", 1);
		game.Load("home");
		Assert.Equal("reward5", Game.Get<Image>("rateBadge").sprite.name);
		Assert.False(Game.Find("rateReward").activeSelf);
		PlayerPrefs.SetInt("likeRewarded", 1);
		Assert.Contains("[hide] rateBadge", game.Load("home"));
	}

	[Fact]
	public void PauseStopsTimeAfterItsClipAndEveryWayOutStartsItAgain() {
		var game = new Game();
		game.Home();
		game.Load("timeoutScene");
		game.Do("click pauseBtn", "wait 0.2");
		// Time keeps running while the pause clip plays, between 0.2 and 0.4 seconds, and stops
		// only once it ends.
		Assert.Equal(1, Time.timeScale);
		game.Do("wait 0.2");
		Assert.Equal(0, Time.timeScale);
		game.Do("click resumeBtn");
		Assert.Equal(1, Time.timeScale);
		game.Do("click pauseBtn", "wait 0.5");
		Assert.Contains("[scene] timeoutMenu", game.Do("click modeMenuBtn"));
		Assert.Equal(1, Time.timeScale);
		game.Load("timeoutScene");
		game.Do("click pauseBtn", "wait 0.5");
		Assert.Contains("[scene] home", game.Do("click mainMenuBtn"));
		Assert.Equal(1, Time.timeScale);
		// The multiplayer scene needs match parameters and an opponent skin in prefs before it
		// loads.
		PlayerPrefs.SetString("multiParams", "0,0.11,25|0,1,50|3");
		PlayerPrefs.SetString("MopponentPlayer", "sigurdsson");
		game.Load("multiplayerScene");
		game.Do("click pauseBtn", "wait 1");
		// A multiplayer match never stops time on pause.
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void SoundsPlayAtTheSavedVolumesAndTheCrossbarLouderForAHarderHit() {
		var game = new Game();
		game.Home();
		PlayerPrefs.SetFloat("envVolume", 0.3f);
		PlayerPrefs.SetFloat("sfxVolume", 0.6f);
		game.Load("timeoutScene");
		Assert.Equal(0.3f, Game.Get<AudioSource>("ambient").volume);
		Assert.Equal(0.6f, Game.Get<AudioSource>("crossbar").volume);
		Assert.Equal(0.6f, Game.Get<AudioSource>("kick").volume);
		Game.Get<Rigidbody>("ball").velocity = new Vector3(0, 0, 10);
		// The volume follows the ball's speed under the sfx volume of 0.6: a speed of 10 gives
		// 0.23 and 20 gives 0.47.
		Assert.Contains("[sound] crossbar at volume 0.23", game.Do("hit crossbar 0 2.44 50"));
		Game.Get<Rigidbody>("ball").velocity = new Vector3(0, 0, 20);
		Assert.Contains("[sound] crossbar at volume 0.47", game.Do("hit crossbar 0 2.44 50"));
	}
}
