/*
 * Menu writes the version, score and last-result replies before it creates the Game, signs in
 * unless told otherwise, and opens the multiplayer menu. Match adds the replies that find a match
 * and an opponent, and has the opponent's shot reply empty until a test writes one. Replies named
 * Multiplayer.OP answer Multiplayer.php?op=OP, and they stay in the replies folder for later
 * tests, so each test writes every reply it relies on.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The multiplayer menu and matches, as player 1 and as player 2.
public class MultiplayerTests {

	/// <summary>
	/// An opponent's shot in the same star-separated shape that getShotData writes, served through
	/// checkOppShot.
	/// </summary>
	const string Shot = "(1.0,2.0,50.0)*0.3*(1.0,0.0,0.0)";

	static Game Menu(bool signIn = true, string version = "1.0") {
		Game.Reply("Multiplayer.getCurrentVersion", version);
		// A count, then '_'-separated entries of id, name and score.
		Game.Reply("Multiplayer.getScores", "2_100002*U2Ft*7_100001*QWxleA==*3");
		Game.Reply("Multiplayer.getGlobalScores", "1_100002*U2Ft*7");
		Game.Reply("Multiplayer.getLastResults", "Won 2, lost 1");
		var game = new Game();
		if (signIn) game.SignIn(); else game.Home();
		game.Do("click multiplayerBtn", "wait 0.1");
		return game;
	}

	// A match found as player 1 or 2 on a phone with a decimal comma; the opponent's shots wait for a checkOppShot
	// reply.
	static Game Match(int player) {
		// The first field is the player number and the second is the match id, 42. The last field
		// holds match parameters written with decimal points, which must still parse after the
		// culture switches to a decimal comma below.
		Game.Reply("Multiplayer.find", player + "*42*striker*0,0.11,25|1.5,1,50|3");
		Game.Reply("Multiplayer.checkPlayer2", "100002*42*striker");
		Game.Reply("Multiplayer.checkOppShot", "");
		var game = Menu();
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// Player 1 waits through a checkPlayer2 poll before the match scene loads. Player 2 joins
		// an existing match and goes straight in.
		game.Do("click playBtn", player == 1 ? "wait 1.1" : "wait 0");
		return game;
	}

	[Fact]
	public void TheMenuChecksTheVersionAndShowsScoresOrWhatIsMissing() {
		var game = Menu();
		Assert.Contains("rank: #1\nname: Sam\nscore: 7\n", game.Screen);
		Assert.Contains("lastResults: Won 2, lost 1", game.Screen);
		Assert.True(Game.Find("multiPanel").activeSelf);

		game = Menu(signIn: false);
		Assert.Contains("nothing: Connect with Facebook to play multiplayer", game.Screen);
		string signedIn = game.Do("click menuConnectBtn", "wait 0.1");
		Assert.Contains("[scene] multiplayerMenuScene", signedIn);
		Assert.Contains("lastResults: Won 2, lost 1", signedIn);

		// A server version above the game's own shows the update notice instead of the menu.
		game = Menu(version: "0.9");
		Assert.Contains("nothing: A new version of the game is out", game.Screen);
		Assert.Contains("[url] market://details?id=com.dallano.FreeKickKings", game.Do("click updateBtn"));
		var offline = new Game(online: false);
		offline.SignIn();
		Assert.Contains("nothing: An internet connection is required to play online", offline.Do("click multiplayerBtn", "wait 0.1"));
	}

	[Fact]
	public void Player1WaitsForAnOpponentAndMayCancel() {
		Game.Reply("Multiplayer.find", "1*42*striker*0,0.11,25|1,1,50|3");
		Game.Reply("Multiplayer.checkPlayer2", "0*0*0");
		var game = Menu();
		var manager = Game.Get<MultiplayerManager>("multiplayerManager");
		manager.connect();
		// connect sets this text at once, before any frame runs. The next frame replaces it with
		// the searching message.
		Assert.Equal("Preparing the match...", Game.Get<Text>("matchLoading").text);
		Assert.Contains("matchLoading: Looking for an opponent...", game.Do("wait 0.1"));
		Assert.NotNull(Game.Sent("Multiplayer.php?op=find&idUser=100001&selectedPlayer=sigurdsson"));
		game.Do("wait 3");
		// checkPlayer2 is polled for match 42 about once a second: three polls by 3.1 seconds.
		Assert.Equal(3, Game.Requests.Count(r => r.Contains("op=checkPlayer2&idMatch=42")));
		// The reply changes while the wait is running, so the next poll finds player 2, and player
		// 1 takes the first turn.
		Game.Reply("Multiplayer.checkPlayer2", "100002*42*striker");
		string joined = game.Do("wait 1");
		Assert.Contains("[scene] multiplayerScene", joined);
		Assert.Contains("[show] myTurn", joined);
		Assert.NotNull(Game.Find("sigurdsson"));

		Game.Reply("Multiplayer.checkPlayer2", "0*0*0");
		game = Menu();
		game.Do("click playBtn", "wait 3");
		Assert.Contains("[hide] matchLoading", game.Do("click cancelBtn", "wait 0.5"));
		Assert.NotNull(Game.Sent("Multiplayer.php?op=cancel&idMatch=42"));
		Assert.False(Game.Find("overlay").activeSelf);
		int polls = Game.Requests.Count(r => r.Contains("op=checkPlayer2"));
		Game.Reply("Multiplayer.checkPlayer2", "100002*42*striker");
		Assert.DoesNotContain("[scene]", game.Do("wait 3"));
		// After cancel, polling stops: the count stays the same even though the reply would now
		// find an opponent.
		Assert.Equal(polls, Game.Requests.Count(r => r.Contains("op=checkPlayer2")));

		Game.Reply("Multiplayer.checkPlayer2", "0*0*0");
		game = Menu();
		game.Do("click playBtn", "wait 1.5");
		// Later requests go to port 9, where the test expects no answer, so the next poll fails
		// while the game waits.
		System.Environment.SetEnvironmentVariable("WWW_PROXY", "http://127.0.0.1:9");
		string lost = game.Do("wait 1.5");
		Assert.Contains("toast: Please check your internet connection", lost);
		Assert.Contains("[hide] matchLoading", lost);
		Assert.False(Game.Find("overlay").activeSelf);
	}

	[Fact]
	public void AMatchOfFourRoundsEndsWithBothTotalsAndTheWinnerSent() {
		var game = Match(1);
		Assert.NotNull(Game.Get<Image>("myAvatar").sprite);
		Assert.NotNull(Game.Get<Image>("opponentAvatar").sprite);
		Game.Reply("Multiplayer.checkOppShot", Shot);
		string end = "";
		// In each round player 1 hits 0.2 from the target at x 1.5, scoring 9. The replayed
		// opponent shot is hit 2.0 away, scoring 3. After four rounds the totals are 4 × 9 = 36
		// and 4 × 3 = 12.
		for (int round = 0; round < 4; round++) {
			game.Kick();
			game.Do("hit goal 1.7 1 50", "wait 2");
			// shotNb counts rounds from 0.
			Assert.NotNull(Game.Sent("Multiplayer.php?op=addShotData&idMatch=42&playerNb=1&shotData=" + Game.Get<ballScript>("ball").getShotData() + "&score=9&shotNb=" + round));
			Assert.Contains("[anim] striker: shoot", game.Do("wait 1.6"));
			game.Do("hit goal 3.5 1 50");
			end = game.Do("wait 2");
		}
		Assert.Contains("myScore: 36", end);
		Assert.Contains("opponentScore: 12", end);
		Assert.Contains("result: YOU WIN!", end);
		Assert.NotNull(Game.Sent("Multiplayer.php?op=setWinner&idMatch=42&playerNb=1&id=100001"));
	}

	[Fact]
	public void ShotsLeftCountRoundsFromPlayer2sMoves() {
		var game = Match(2);
		var target = Game.Get<TargetMultiplayer>("goal");
		// Player 2 begins by watching. checkOppShot is polled with turn=0, and after the
		// opponent's shot replays, player 2 shoots.
		Assert.False(target.ImShooting);
		Game.Reply("Multiplayer.checkOppShot", Shot);
		game.Do("wait 1.6");
		Assert.NotNull(Game.Sent("Multiplayer.php?op=checkOppShot&idMatch=42&playerNb=2&turn=0"));
		game.Do("wait 2");
		Assert.True(target.ImShooting);
		Assert.Equal(4, target.shotsLeft);
		game.Kick();
		game.Do("wait 2");
		// Player 2's own shot uses up a round, taking shotsLeft from 4 to 3.
		Assert.Equal(3, target.shotsLeft);
		Assert.NotNull(Game.Sent("Multiplayer.php?op=addShotData&idMatch=42&playerNb=2&shotData=" + target.ball.getShotData() + "&score=0&shotNb=0"));

		game = Match(1);
		target = Game.Get<TargetMultiplayer>("goal");
		game.Do(Game.Swipe);
		// The second swipe just after the first starts no shot, so only one kick is taken.
		Assert.DoesNotContain("shoot", game.Kick());
		game.Do("wait 2");
		// Player 1's kick leaves shotsLeft at 4. It only drops once the opponent's shot has
		// arrived and replayed.
		Assert.Equal(4, target.shotsLeft);
		Game.Reply("Multiplayer.checkOppShot", Shot);
		game.Do("wait 3.7");
		Assert.Equal(3, target.shotsLeft);
	}

	[Fact]
	public void AShotWrittenByGetShotDataIsReplayedByRemoteShot() {
		var game = Match(1);
		var ball = Game.Get<ballScript>("ball");
		game.Kick();
		string data = ball.getShotData();
		// Even under the decimal-comma culture set by Match, the shot data starts with '(' and a
		// number with a decimal point and at least two decimals.
		Assert.Matches(@"^\(-?\d+\.\d{2,}", data);
		game.Do("wait 2");
		ball.remoteShot(data);
		game.Do("wait 0.6");
		// Replaying the data through remoteShot leaves the ball reporting the same data, so
		// writing a shot and reading it back give the same string.
		Assert.Equal(data, ball.getShotData());
	}

	[Fact]
	public void TheCountdownWarnsAtFiveAndShootsTheFixedShotWhenItRunsOut() {
		var game = Match(1);
		// If the player does nothing, the warning appears between 9.9 and 10.1 seconds after the
		// match starts.
		Assert.DoesNotContain("countdownWarning", game.Do("wait 9.9"));
		Assert.Contains("[show] countdownWarning", game.Do("wait 0.2"));
		game.Do("wait 9");
		// When the countdown runs out, this fixed shot is sent as shot 0 with a score of 0, and
		// the warning is hidden again.
		Assert.NotNull(Game.Sent("Multiplayer.php?op=addShotData&idMatch=42&playerNb=1&shotData=(10,10,50)*0.2*(0,0,0)&score=0&shotNb=0"));
		Assert.False(Game.Find("countdownWarning").activeSelf);
	}

	[Fact]
	public void ASilentOpponentLosesAndALostConnectionForfeits() {
		var game = Match(2);
		// With empty checkOppShot replies for 30 seconds, player 2 wins by default and sends
		// itself as the winner.
		string left = game.Do("wait 30.1");
		Assert.Contains("toast: Your opponent left the game", left);
		Assert.Contains("result: YOU WIN!", left);
		Assert.NotNull(Game.Sent("Multiplayer.php?op=setWinner&idMatch=42&playerNb=2&id=100001"));
		int polls = Game.Requests.Count(r => r.Contains("checkOppShot"));
		game.Do("wait 3");
		// After the win, polling stops.
		Assert.Equal(polls, Game.Requests.Count(r => r.Contains("checkOppShot")));

		game = Match(2);
		System.Environment.SetEnvironmentVariable("WWW_PROXY", "http://127.0.0.1:9");
		// A failed poll during the match loses it for this player.
		string lost = game.Do("wait 1.1");
		Assert.Contains("toast: Internet Connection Lost", lost);
		Assert.Contains("result: YOU LOSE", lost);
	}
}
