using UnityEngine;
using Xunit;

public class StartUpTests {

	[Fact]
	public void FirstLaunchGoesFromLogoToHomeWithDefaultsAndEnglishTexts() {
		var game = new Game();
		Assert.Equal(1, PlayerPrefs.GetInt("launch"));
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		string shown = game.Do("wait 3.4");
		Assert.DoesNotContain("[scene] home", shown);
		shown = game.Do("wait 0.2");
		Assert.Contains("[scene] home", shown);
		Assert.Contains("myName: Not connected", shown);
		Assert.Contains("earnCoinsTitle: Earn free coins", shown);
		Assert.Equal("sigurdsson", PlayerPrefs.GetString("players"));
		Assert.Equal(867725562, PlayerPrefs.GetInt("coins"));
		Assert.Equal("en", PlayerPrefs.GetString("lang"));
	}
}
