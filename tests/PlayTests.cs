/*
 * Drives the game through the Game harness and checks the log text that Do returns, plus scene
 * objects, PlayerPrefs and sent requests. Do runs scripted commands such as clicks, waits, swipes
 * and injected hits, and returns the output they produce for the tests to search. Mode, and the
 * wall test directly, build a fresh Game and call Home before any other command. Goal hits skip
 * real flight: they are injected as "hit goal x y z" strings that Near builds from the target
 * position.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Shooting, the timeout mode and the crossbar mode.
public class PlayTests {

	/// <summary>
	/// Each click is followed by a 1.3 s wait before the next command, and the game is returned
	/// ready for its first shot.
	/// </summary>
	static Game Mode(string menuButton) {
		var game = new Game();
		game.Home();
		game.Do("click " + menuButton, "wait 1.3", "click newGameBtn", "wait 1.3");
		return game;
	}

	[Fact]
	public void ASwipeFromTheBallShootsAfterTheKickClipCurvingToTheBend() {
		var game = Mode("timeoutBtn");
		var ball = Game.Get<ballScript>("ball");
		// The 0.4 s and 0.2 s waits split the kick. After 0.4 s only the shoot animation has run
		// and the camera is not yet following. By 0.6 s the kick sound, the clock at 59, camera
		// follow and forward velocity have all appeared.
		Assert.Contains("[anim] sigurdsson: shoot", game.Do(Game.Swipe, "wait 0.4"));
		Assert.False(Game.Get<CameraScript>("Main Camera").getFollow());
		string kick = game.Do("wait 0.2");
		Assert.Contains("[sound] kick", kick);
		Assert.Contains("time: 59", kick);
		Assert.True(Game.Get<CameraScript>("Main Camera").getFollow());
		Assert.True(Game.Get<Rigidbody>("ball").velocity.z > 0);
		// A shot from Game.Swipe records a bend of (1,0,0) and aims the ball up and to the right.
		Assert.EndsWith("*(1,0,0)", ball.getShotData());
		Vector3 aim = ball.transform.forward;
		Assert.True(aim.x > 0 && aim.y > 0);

		game.Do("wait 2", "swipe 640 152 660 230 680 300 690 360 690 410", "wait 0.6");
		Vector3 bend = Game.Find("ballContainer").transform.right * -1;
		// The "R" format matches the recorded bend exactly, which is the negated right vector of
		// ballContainer.
		Assert.EndsWith($"*({bend.x:R},{bend.y:R},{bend.z:R})", ball.getShotData());
		game.Do("wait 2");
		// None of these starts a shot. The first begins far to the left, the second runs the path
		// in reverse, and the third has only two points.
		foreach (string miss in new[] { "swipe 100 152 645 230 655 300 670 360 690 410", "swipe 640 410 640 300 640 230 640 152", "swipe 640 152 640 410" })
			Assert.DoesNotContain("shoot", game.Do(miss, "wait 1"));
	}

	// The ball hits the goal this far right of the target.
	static string Near(float dx) {
		Vector3 t = Game.Get<TargetTimeout>("goal").getTargetPos();
		return $"hit goal {t.x + dx} {t.y} 50";
	}

	[Fact]
	public void ATimeoutGameScoresAddsTimeAndEndsWithTheLastShot() {
		var game = Mode("timeoutBtn");
		// With no kick yet, 2 s pass without any "time:" output.
		Assert.DoesNotContain("time:", game.Do("wait 2"));
		Transform ball = Game.Find("ballContainer").transform;
		Vector3 start = ball.position;
		game.Kick();
		string hit = game.Do(Near(0));
		Assert.Contains("shotScore: 10", hit);
		Assert.Contains("addedTime: +10", hit);
		Assert.Contains("score: 10", game.Do("wait 1"));
		game.Do("wait 1");
		// Two seconds after the scoring shot, ballContainer has moved away from its start.
		Assert.NotEqual(start, ball.position);

		// With 60 coins, the last-shot offer appears within 70 s. Buying it leaves 10, so it costs
		// 50.
		PlayerPrefs.SetInt("coins", 60);
		Assert.Contains("[show] lastShotPanel", game.Do("wait 70"));
		game.Do("click lastShotBtn", "wait 1");
		Assert.Equal(10, PlayerPrefs.GetInt("coins"));
		// The bonus shot 1.5 off scores 4, giving 10 + 4 = 14, a new float highscore. Coins end at
		// 33.
		game.Kick();
		game.Do(Near(1.5f));
		string end = game.Do("wait 3");
		Assert.Contains("finalScore: 14", end);
		Assert.Contains("highscore: WOHOO!\\nNEW HIGHSCORE", end);
		Assert.Equal(14f, PlayerPrefs.GetFloat("timeoutScore"));
		Assert.Equal(33, PlayerPrefs.GetInt("coins"));
		Assert.NotNull(Game.Sent("updateTimeoutScore.php?idUser=&score=14"));

		// After a retry, a hit 3.5 off scores 2. That beats nothing, so the stored 14 is shown.
		Assert.Contains("score: 0", game.Do("click tryAgainBtn"));
		game.Kick();
		game.Do(Near(3.5f), "wait 62");
		string ranOut = game.Do("wait 5");
		Assert.Contains("finalScore: 2", ranOut);
		Assert.Contains("highscore: HIGHSCORE:  14", ranOut);

		game.Do("click tryAgainBtn");
		game.Kick();
		game.Do("wait 3");
		// hotTryAgainBtn resets the clock to 60, and it does not tick again without a new kick.
		Assert.Contains("time: 60", game.Do("click hotTryAgainBtn"));
		Assert.DoesNotContain("time: 59", game.Do("wait 3"));
	}

	[Fact]
	public void TimeoutScoresByDistanceWithTimeBonusesAboveSevenEightAndNine() {
		var game = Mode("timeoutBtn");
		// Each entry is a horizontal offset, the expected shotScore and the added time, with null
		// meaning no bonus.
		var bands = new (float x, string score, string bonus)[] {
			(0.1f, "9.5", "+10"), (0.3f, "8.5", "+7"), (0.5f, "7.5", "+4"), (0.7f, "6.5", null),
			(1.5f, "4", null), (2.5f, "3", null), (3.5f, "2", null), (4.5f, "1", null) };
		foreach (var b in bands) {
			string hit = game.Do(Near(b.x));
			// The trailing "\n" stops "4" from matching a longer score such as "4.5".
			Assert.Contains("shotScore: " + b.score + "\n", hit);
			if (b.bonus != null) Assert.Contains("addedTime: " + b.bonus, hit); else Assert.DoesNotContain("addedTime", hit);
			game.Do("wait 2");
		}
	}

	[Fact]
	public void TheEndOfTimeStopsPlay() {
		var game = Mode("timeoutBtn");
		game.Kick();
		game.Do("wait 3");
		// Counting the first 3 s, the clock reads 0 within 61 s of the kick. After that, time
		// output stops and swipes no longer shoot.
		Assert.Contains("time: 0", game.Do("wait 58"));
		Assert.DoesNotContain("time:", game.Do("wait 2"));
		Assert.DoesNotContain("shoot", game.Do(Game.Swipe, "wait 1"));
	}

	[Fact]
	public void ACrossbarRoundCountsHitsAndTimeOverFiveShots() {
		var game = Mode("crossbarBtn");
		string end = "";
		for (int shot = 1; shot <= 5; shot++) {
			game.Kick();
			// Odd shots hit the crossbar, giving hit, miss, hit, miss, hit on the indicators and 3
			// hits.
			if (shot % 2 == 1) game.Do("hit crossbar 0 2.44 50");
			end = game.Do("wait 3");
		}
		Assert.Equal(new[] { "hit", "miss", "hit", "miss", "hit" }, Enumerable.Range(1, 5).Select(i => Game.Get<Image>("shot" + i).sprite.name));
		Assert.Contains("hits: 3", end);
		Assert.Contains("finalScore: 42", end);
		Assert.Contains("highscore: Amazing!\\nNEW HIGHSCORE", end);
		Assert.Equal(42, PlayerPrefs.GetInt("crossbarHighscore"));
		Assert.NotNull(Game.Sent("updateCrossbarScore.php?idUser=&score=42"));
		game.Do("wait 2");
		Assert.Equal(867725585, PlayerPrefs.GetInt("coins"));

		// Both tryAgainBtn and hotTryAgainBtn reset the shot indicators to "dot". The hot retry
		// also zeroes the counter.
		game.Do("click tryAgainBtn");
		Assert.Equal("dot", Game.Get<Image>("shot1").sprite.name);
		game.Kick();
		game.Do("hit crossbar 0 2.44 50", "wait 3");
		Assert.Contains("counter: 0", game.Do("click hotTryAgainBtn"));
		Assert.Equal("dot", Game.Get<Image>("shot1").sprite.name);
	}

	[Fact]
	public void ASlowCrossbarRoundLosesItsTimeBonus() {
		var game = Mode("crossbarBtn");
		string end = "";
		for (int shot = 1; shot <= 5; shot++) {
			game.Kick();
			game.Do("hit crossbar 0 2.44 50");
			// All five shots hit, but a 60 s stall before the fifth limits the total to 125.
			end = game.Do("wait 3", shot == 4 ? "wait 60" : "wait 0");
		}
		Assert.Contains("finalScore: 125\n", end);
	}

	[Fact]
	public void TheWallGrowsToTenShrinksOnlyAtTheEndOfTheFrameAndIsSetBothWays() {
		var game = new Game();
		game.Home();
		game.Do("click challengesBtn", "wait 1.3", "click newChallengeBtn", "wait 1.3");
		var wall = Game.Get<ManqsScript>("wall");
		Vector3 start = wall.transform.position;
		// Eleven clicks cap the wall at 10. Each member shifts the wall 0.235 left.
		for (int i = 0; i < 11; i++) game.Do("click addWallBtn");
		Assert.Equal(10, wall.getManqNumber());
		Assert.Equal(start.x - 10 * 0.235f, wall.transform.position.x, 3);
		// Removal applies only after a frame passes, here 0.02 s.
		wall.removeManq();
		Assert.Equal(10, wall.getManqNumber());
		game.Do("wait 0.02");
		Assert.Equal(9, wall.getManqNumber());
		wall.setManq(3);
		game.Do("wait 0.02");
		Assert.Equal(3, wall.getManqNumber());
		Assert.Equal(start.x - 3 * 0.235f, wall.transform.position.x, 3);
		// The position form is checked straight away. Members are spaced 0.47 apart, so child 4
		// sits at 1.88.
		wall.setManq(5, new Vector3(2, 0, 30));
		Assert.Equal(5, wall.getManqNumber());
		Assert.Equal(new Vector3(2, 0, 30), wall.getManqPos());
		Assert.Equal(4 * 0.47f, wall.transform.GetChild(4).localPosition.x, 3);
	}
}
