/*
 * Replies carry names as UTF-8 Base64, which B64 produces. A challenge row is star-separated: id,
 * challenger name, parameters, highscore, highscorer name and challenger id. The parameters are
 * the ball position, the target, the wall position and the wall count, as
 * AFriendsChallengeIsPlacedAndABetterScoreIsSent traces. FriendsChallenge writes the prefs that
 * clicking a row would write and loads the challenge scene directly. Each test writes its own
 * replies, since they stay in the replies folder for later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Challenges, leaderboards and the daily challenge, on replies that each test writes.
public class OnlineTests {

	/// <summary>
	/// UTF-8 before Base64 lets a non-ASCII name such as "Zoé" round-trip.
	/// </summary>
	static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
	const string Params = "-12.5,0.11,24|1.8,1.2,50|-8.5,0.11,33|4";
	static readonly string Sam = "31*" + B64("Sam") + "*" + Params + "*7.5*" + B64("Kim") + "*100002";
	static readonly string Kim = "27*" + B64("Kim") + "*" + Params + "*6*" + B64("Kim") + "*100003";

	static Game ChallengeList(bool online = true) {
		var game = new Game(online);
		game.SignIn();
		// The challenge menu loads after a delay of up to 1.4 seconds.
		game.Do("click challengesBtn", "wait 1.4");
		return game;
	}

	[Fact]
	public void ChallengeListsShowFriendsAndMyChallengesAndOpenOne() {
		// The first field is how many rows from the top are marked new, the second is saved as
		// "lastCheck", and the rows follow.
		Game.Reply("getChallenges", "1_500_" + Sam + "_" + Kim);
		Game.Reply("getMyChallenges", "0_500");
		var game = new Game();
		Assert.Contains("nothing: Connect with Facebook to see your friends' challenges", game.Do("wait 4", "click challengesBtn", "wait 1.3"));
		// Under a decimal-comma culture the highscores show one decimal with a comma: 7.5 as "7,5"
		// and 6 as "6,0".
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		string rows = game.Do("click menuConnectBtn", "wait 2");
		Assert.Equal(2, Engine.All().Count(g => g.name == "challengeRow"));
		Assert.Contains("title: Sam's Challenge\nhighscore: 7,5\nhighscorer: Kim", rows);
		Assert.Contains("title: Kim's Challenge\nhighscore: 6,0", rows);
		// A new count of 1 marks only the first row.
		Assert.True(Game.Find("new#1").activeSelf);
		Assert.False(Game.Find("new#2").activeSelf);
		Assert.Equal("500", PlayerPrefs.GetString("lastCheck"));
		Assert.Contains("nothing: You have not created any challenge yet", game.Do("click myTab"));
		// With no challenges of its own, the my-challenges panel slides to the origin and shows
		// its message.
		Assert.Equal(Vector2.zero, ((RectTransform)Game.Find("myChallenges").transform).anchoredPosition);
		// The friends tab has rows, so its message is empty.
		Assert.Contains("nothing: \n", game.Do("click friendsTab"));

		Assert.Contains("[anim] menuPanel: slideDown", game.Do("click challengeRow#1"));
		// Clicking a row copies its parameters, highscore and challenger id into prefs, then loads
		// the challenge scene after the menu slides away.
		Assert.Equal(Params, PlayerPrefs.GetString("challengeParams"));
		Assert.Equal(7.5f, PlayerPrefs.GetFloat("challengeHighscore"));
		Assert.Equal("100002", PlayerPrefs.GetString("challengerId"));
		Assert.Contains("[scene] challengeScene", game.Do("wait 1.2"));

		Game.Reply("getChallenges", "0_600");
		Assert.Contains("nothing: No challenges from your friends yet", ChallengeList().Screen);
		Assert.Contains("nothing: An internet connection is required to see the challenges", ChallengeList(online: false).Screen);
	}

	[Fact]
	public void NewChallengesAreMarkedByTheirCount() {
		Game.Reply("getChallenges", "2_1_" + Sam + "_" + Kim + "_" + Sam);
		Game.Reply("getMyChallenges", "0_1");
		ChallengeList();
		// A count of 2 marks the first two of three rows.
		Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => Game.Find("new#" + i).activeSelf));
	}

	static Game FriendsChallenge(string challenger, string highscorer) {
		var game = new Game();
		game.SignIn();
		PlayerPrefs.SetString("challengeId", "31");
		PlayerPrefs.SetString("challengeParams", Params);
		PlayerPrefs.SetFloat("challengeHighscore", 7.5f);
		PlayerPrefs.SetString("challengerId", challenger);
		PlayerPrefs.SetString("challengerUsername", "Sam");
		PlayerPrefs.SetString("highscorerId", highscorer);
		game.Load("challengeScene");
		return game;
	}

	[Fact]
	public void AFriendsChallengeIsPlacedAndABetterScoreIsSent() {
		var game = FriendsChallenge("100002", "Kim");
		// With parameters given, the setup view stays hidden, and the ball, target, wall and wall
		// count come from the four parts of Params.
		Assert.False(Game.Find("setupView").activeSelf);
		Assert.Equal(new Vector3(-12.5f, 0.11f, 24), Game.Find("ballContainer").transform.position);
		Assert.Equal(new Vector3(1.8f, 1.2f, 50), Game.Get<Target>("goal").getTargetPos());
		Assert.Equal(4, Game.Get<ManqsScript>("wall").getManqNumber());
		Assert.Equal(new Vector3(-8.5f, 0.11f, 33), Game.Find("wall").transform.position);
		game.Kick();
		game.Do("hit goal 3 1.2 50");
		// A hit 1.2 from the target at x 1.8 doesn't beat 7.5, so the old highscore stays.
		Assert.Contains("highscore: HIGHSCORE:  7.5", game.Do("wait 2"));
		game.Do("click tryAgainBtn", "wait 0.5");
		game.Kick();
		game.Do("hit goal 1.9 1.2 50");
		// A hit 0.1 away does beat it, and the score of 9.5 is sent for challenge 31.
		Assert.Contains("highscore: WOHOO!\\nNEW HIGHSCORE", game.Do("wait 2"));
		Assert.NotNull(Game.Sent("updateChallenge.php?id=31&userId=100001&score=9.5"));
		string requests = game.Do("wait 3");
		Assert.Contains("[facebook] app request to Kim: I surpassed you on Sam's challenge!", requests);
		// About 3 seconds later, app requests go to the surpassed highscorer and to the
		// challenger.
		Assert.Contains("[facebook] app request to 100002: Try harder in your next challenge. Check my new score!", requests);
	}

	[Fact]
	public void AppRequestsGoToWhoeverTheNewScoreSurpassed() {
		// The signed-in id is 100001. It never gets a request, a person who is both highscorer and
		// challenger gets only one, and the highscorer comes before the challenger.
		var cases = new (string challenger, string highscorer, string[] to)[] {
			("100001", "100003", new[] { "100003" }), ("100001", "100001", new string[0]),
			("100002", "100002", new[] { "100002" }), ("100002", "100001", new[] { "100002" }),
			("100002", "100003", new[] { "100003", "100002" }) };
		foreach (var c in cases) {
			var game = FriendsChallenge(c.challenger, c.highscorer);
			Game.Get<ChallengeOnlineScript>("challengeOnline").updateChallenge(9f);
			string sent = game.Do("wait 3.1");
			// Word 4 of "[facebook] app request to ID: ..." is the recipient id with its colon
			// trimmed.
			Assert.Equal(c.to, sent.Split('\n').Where(l => l.StartsWith("[facebook] app request to ")).Select(l => l.Split(' ')[4].TrimEnd(':')));
		}
	}

	[Fact]
	public void ChallengeParamsWrittenByGetParamsAreReadBackBySetParams() {
		var game = FriendsChallenge("100002", "Kim");
		var online = Game.Get<ChallengeOnlineScript>("challengeOnline");
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// getParams writes decimal points even under a decimal-comma culture, and setParams reads
		// the same form back after a frame.
		Assert.Equal(Params, online.getParams());
		online.setParams("3,0.11,20|-1,0.5,50|2,0.11,29|2");
		game.Do("wait 0.1");
		Assert.Equal("3,0.11,20|-1,0.5,50|2,0.11,29|2", online.getParams());
	}

	[Fact]
	public void ANewChallengeIsSetUpShotAndSent() {
		var game = new Game();
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		game.SignIn();
		game.Do("click challengesBtn", "wait 1.3", "click newChallengeBtn", "wait 1.3");
		Assert.True(Game.Find("setupView").activeSelf);
		// A new challenge starts in setup, with the aim indicator at its default spot.
		Assert.Equal(new Vector3(0, 0.11f, 25), Game.Get<aimScript>("aimField").aimIndicator.position);
		game.Do("swipe 300 300 350 350 400 400 450 420");
		// Add, add, remove and add leave two wall players, then the wall is moved right.
		game.Do("click addWallBtn", "click addWallBtn", "click removeWallBtn", "click addWallBtn", "click wallRightBtn", "click wallDoneBtn", "wait 0.5", "click readyBtn");
		Vector3 ball = Game.Find("ballContainer").transform.position;
		// The swipe on the aim field has moved the ball left of -1 and farther than 25.
		Assert.True(ball.x < -1 && ball.z > 25);
		Assert.Equal(2, Game.Get<ManqsScript>("wall").getManqNumber());
		game.Kick();
		game.Do("hit goal 0.3 1.2 50");
		Assert.Contains("[show] sendBtn", game.Do("wait 2"));
		string online = Game.Get<ChallengeOnlineScript>("challengeOnline").getParams();
		Assert.Contains("toast: Your challenge was sent to your friends", game.Do("click sendBtn"));
		// The params are sent URL-escaped except for their commas, along with the score of the
		// shot.
		Assert.NotNull(Game.Sent("addChallenge.php?id=100001&params=" + Uri.EscapeDataString(online).Replace("%2C", ",") + "&score=8.5"));
		Assert.False(Game.Find("sendBtn").activeSelf);

		// Without a connection, sending fails and the button stays so the player can retry.
		Environment.SetEnvironmentVariable("WWW_PROXY", "http://127.0.0.1:9");
		game.Do("click tryAgainBtn", "wait 0.5");
		game.Kick();
		game.Do("hit goal 0.3 1.2 50", "wait 2");
		Assert.Contains("toast: Please check your internet connection", game.Do("click sendBtn"));
		Assert.True(Game.Find("sendBtn").activeSelf);
	}

	[Fact]
	public void LeaderboardsListFriendsAndGlobalScoresWithMedalsAndToggle() {
		Assert.Contains("nothing: Connect with Facebook to see the leaderboard", new Game().Do("wait 4", "click timeoutBtn", "wait 1.3"));
		// A count, then '_'-separated rows of id, Base64 name and score.
		Game.Reply("getTimeoutScores", "3_100002*" + B64("Sam") + "*48.5_100001*" + B64("Alex") + "*42_100003*" + B64("Kim") + "*37.24_100004*" + B64("Lee") + "*12");
		Game.Reply("getTimeoutGlobalScores", "1_900001*" + B64("Zoé") + "*99.5");
		Game.Reply("getCrossbarScores", "1_100002*" + B64("Sam") + "*125");
		var game = new Game();
		game.SignIn();
		PlayerPrefs.SetFloat("timeoutScore", 42f);
		string rows = game.Do("click timeoutBtn", "wait 1.4");
		Assert.Contains("bestScore: 42", rows);
		Assert.Contains("rank: #1\nname: Sam\nscore: 48.5", rows);
		// Scores are shown to one decimal at most: 37.24 becomes 37.2, while 42 stays 42.
		Assert.Contains("rank: #3\nname: Kim\nscore: 37.2", rows);
		Assert.Contains("rank: #1\nname: Zoé\nscore: 99.5", rows);
		// Only the top three rows get medals.
		Assert.Equal(new[] { "medalGold", "medalSilver", "medalBronze" }, new[] { 1, 2, 3 }.Select(i => Game.Get<Image>("medal#" + i).sprite.name));
		Assert.False(Game.Find("medal#4").activeSelf);
		// The signed-in player's row, second here, is tinted.
		Assert.Equal(new Color(1f, 1f, 0.8f), Game.Get<Image>("scoreRow#2").color);
		var friends = (RectTransform)Game.Find("friendsScores").transform;
		var global = (RectTransform)Game.Find("globalScores").transform;
		// The global list starts off to the side at x 500. The toggle swaps the two lists and the
		// toggle's sprite.
		Assert.Equal(500, global.anchoredPosition.x);
		game.Do("click leaderboardToggle");
		Assert.Equal(new Vector2(500, 0), friends.anchoredPosition);
		Assert.Equal(0, global.anchoredPosition.x);
		Assert.Equal("global", Game.Get<Image>("leaderboardToggle").sprite.name);

		Assert.Contains("rank: #1\nname: Sam\nscore: 125\n", game.Do("click backBtn", "click crossbarBtn", "wait 1.4"));
		var offline = new Game(online: false);
		offline.SignIn();
		Assert.Contains("nothing: An internet connection is required to see the leaderboard", offline.Do("click crossbarBtn", "wait 1.4"));
	}

	/// <summary>
	/// Fields are '_'-separated: the server time, the current game date, the date of the reward
	/// being claimed, this player's rank, then Base64 rows of the top players.
	/// </summary>
	static string DCResult(int rank) => "2026-12-13 12:00_2026-12-13_2026-12-12_" + rank + "_100003*" + B64("Kim") + "_100002*" + B64("Sam");

	[Fact]
	public void TheDailyChallengeMenuShowsRankRewardAndStartsTheDaysGame() {
		Game.Reply("DC.result", DCResult(2));
		Game.Reply("DC.params", "5,0.11,22|-1,1,50|3");
		var game = new Game();
		game.Home();
		string signedOut = game.Do("click dailyChallengeBtn", "wait 1.3");
		Assert.Contains("nothing: Connect with Facebook to play the daily challenge", signedOut);
		Assert.Contains("[hide] DCPanel", signedOut);
		string menu = game.Do("click menuConnectBtn", "wait 2");
		Assert.Contains("[scene] DCMenu", menu);
		Assert.Contains("serverTime: Server Time: 2026-12-13 12:00", menu);
		Assert.Contains("myRank: 2", menu);
		// The first row shows the rank-1 reward of 2000 and the throne.
		Assert.Contains("name: Kim\nreward: 2000\nrank: #1", menu);
		Assert.True(Game.Find("throne").activeSelf);
		game.Do("click getRewardBtn", "wait 2");
		// Rank 2 pays 1500 on top of the signed-in total of 867725612. The claimed date is then
		// saved, so the button stays hidden on reload.
		Assert.Equal(867725612 + 1500, PlayerPrefs.GetInt("coins"));
		Assert.Equal("2026-12-12", PlayerPrefs.GetString("lastDCRewardDate"));
		game.Load("DCMenu");
		Assert.False(Game.Find("getRewardBtn").activeSelf);
		Assert.Contains("[scene] DCScene", game.Do("click newDCGameBtn"));
		// Starting the day's game saves its date and parameters and allows three tries.
		Assert.Equal("2026-12-13", PlayerPrefs.GetString("currentDCRewardDate"));
		Assert.Equal("5,0.11,22|-1,1,50|3", PlayerPrefs.GetString("currentDCparams"));
		Assert.Equal(3, PlayerPrefs.GetInt("tryAgainLeft"));

		PlayerPrefs.SetString("lastDCGame", "2026-12-13");
		PlayerPrefs.SetFloat("DCScore", 8.5f);
		Assert.Contains("todayScore: Your Score Today: 8.5", game.Load("DCMenu"));
		// A game already played today shows today's score and can't be started again.
		Assert.Contains("can't be clicked", game.Do("click newDCGameBtn"));
	}

	[Fact]
	public void TheDailyRewardFollowsTheRank() {
		// Ranks 1 and 2 pay 2000 and 1500, ranks 3 to 10 pay 1000, ranks 11 to 20 pay 500, and
		// rank 21 gets no reward button.
		foreach (var (rank, reward) in new[] { (1, 2000), (2, 1500), (3, 1000), (10, 1000), (11, 500), (20, 500), (21, 0) }) {
			Game.Reply("DC.result", DCResult(rank));
			var game = new Game();
			game.SignIn();
			game.Do("click dailyChallengeBtn", "wait 1.3");
			Assert.Equal(reward > 0, Game.Find("getRewardBtn").activeSelf);
			if (reward > 0) game.Do("click getRewardBtn", "wait 2");
			Assert.Equal(867725612 + reward, PlayerPrefs.GetInt("coins"));
		}
	}

	[Fact]
	public void TheDailyChallengeGameKeepsTheBestOfThreeTries() {
		Game.Reply("DC.result", DCResult(5));
		Game.Reply("DC.params", "5,0.11,22|-1,1,50|3");
		var game = new Game();
		game.SignIn();
		// This score is from an earlier day, so the new game ignores it: the first try scores 5.5
		// and still counts as best.
		PlayerPrefs.SetFloat("DCScore", 9f);
		game.Do("click dailyChallengeBtn", "wait 1.3", "click newDCGameBtn");
		Assert.Equal(new Vector3(5, 0.11f, 22), Game.Find("ballContainer").transform.position);
		Assert.Equal(3, Game.Get<ManqsScript>("wall").getManqNumber());
		// With the target at x -1, hits 0.9, 0.2 and 2.5 away score 5.5, then 9, then less than 9.
		// Only improvements are saved, and ToString under the invariant culture gives "5.5" and
		// "9".
		foreach (var (x, best, shown) in new[] { (0.9f, "5.5", "WOHOO!"), (0.2f, "9", "WOHOO!"), (2.5f, "9", "BEST TODAY:  9") }) {
			game.Kick();
			game.Do($"hit goal {x - 1} 1 50");
			Assert.Contains("highscore: " + shown, game.Do("wait 2"));
			Assert.Equal(best, PlayerPrefs.GetFloat("DCScore").ToString());
			game.Do("click tryAgainBtn", "wait 0.5");
		}
		// Only the two improvements are sent.
		Assert.NotNull(Game.Sent("DC.php?op=add&userId=100001&score=5.5&date=2026-12-13"));
		Assert.NotNull(Game.Sent("DC.php?op=add&userId=100001&score=9&date=2026-12-13"));
		Assert.Equal("2026-12-13", PlayerPrefs.GetString("lastDCGame"));
		Assert.False(Game.Find("tryAgainBtn").activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("tryAgainLeft"));
		// With no tries left, onTryAgain shows the score panel instead of restarting.
		Game.Get<TargetDC>("goal").onTryAgain();
		Assert.True(Game.Find("scorePanel").activeSelf);
	}
}
