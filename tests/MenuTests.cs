/*
 * Launches the game from whatever prefs each test sets and drives the main menu by its words. Each
 * test then checks PlayerPrefs, dialogs, the Player's output and the camera's x, which marks the
 * screen: 0 the start screen, 30 the level select, 60 the credits, 90 the legal immigration timer.
 * Some tests move game time on with Player.Game.Run so scrolls, coroutines and downloads can
 * finish.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	// The main menu's jobs: start, screens, site buttons, options, reset, points, news.
	public class MenuTests : Launched
	{
		[Fact]
		public void StartCountsTheLaunchThenOpensTheMainMenu()
		{
			// These prefs mark a returning player: two earlier launches, a first load already done
			// and a rating countdown part way through. Launching adds one to the count.
			PlayerPrefs.SetInt("numTimesLaunched", 2);
			PlayerPrefs.SetInt("firstLoadHappened", 1);
			PlayerPrefs.SetInt("numTimesUntilShowRating", 7);
			Launch();
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal(3, PlayerPrefs.GetInt("numTimesLaunched"));
			// not a first run: the rating countdown is kept
			Assert.Equal(7, PlayerPrefs.GetInt("numTimesUntilShowRating"));
			// With no last played level saved, the first game level is selected.
			Assert.Equal(0f, CameraX);
			Assert.Equal("Tutorial", Select.SelectedLevelName);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void FirstRunSetsTheRatingCountdown()
		{
			// With empty prefs this launch counts as the first, so the countdown starts at 20.
			Launch();
			Assert.Equal(1, PlayerPrefs.GetInt("numTimesLaunched"));
			Assert.Equal(1, PlayerPrefs.GetInt("firstLoadHappened"));
			Assert.Equal(20, PlayerPrefs.GetInt("numTimesUntilShowRating"));
		}

		[Fact]
		public void ScreensAndCredits()
		{
			Launch();
			Do("startgame");
			// The level list draws only while the level select is on screen.
			Assert.Equal(30f, CameraX);
			Assert.True(LevelList.instance.Draw);
			Do("backtomenu");
			Assert.Equal(0f, CameraX);
			Assert.False(LevelList.instance.Draw);
			Do("legalimmigration");
			Assert.Equal(90f, CameraX);
			Do("gotostart", "credits");
			Assert.Equal(60f, CameraX);
			// the credits scroll from -17 up to 10 at 1.2 a second, then the start screen is back
			Player.Game.Run(20f);
			Assert.Equal(60f, CameraX);
			Player.Game.Run(4f);
			Assert.Equal(0f, CameraX);
			Assert.False(Player.Game.Do("quit"));
		}

		// the legal immigration countdown: whole years, months and days, then the hours of the day not yet whole
		[Fact]
		public void LegalTimerCountsWholeDaysToTheDate()
		{
			int years, months, days;
			new GameObject("timer").AddComponent<LegalTimer>().TimeSpanToDate(new System.DateTime(2026, 12, 11, 15, 0, 0), new System.DateTime(2030, 6, 16), out years, out months, out days);
			Assert.Equal(new[] { 3, 6, 4 }, new[] { years, months, days });
		}

		[Fact]
		public void SiteButtonsWarnOnceWhenFullScreen()
		{
			Launch();
			// In full-screen play, opening a site puts up a notice. A site word given while it is
			// up opens nothing until OK closes it, and the next site opens with no notice.
			Do("story");
			Assert.Contains("Application.OpenURL: http://smuggletruck.example", Output.ToString());
			Assert.True(Shows("A webpage has been opened in your browser. Hit Alt+Enter when you come back to re-enter fullscreen mode."));
			// words wait while a dialog is up
			Do("lorvevellabs");
			Assert.DoesNotContain("lorvevellabs.example", Output.ToString());
			Do("click OK", "lorvevellabs");
			Assert.Contains("Application.OpenURL: http://lorvevellabs.example", Output.ToString());
			Assert.Empty(Host.Screen);
			// The quit word ends in a quit request that the host records.
			Do("gotoquit");
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void MusicToggleFadesAndIsKept()
		{
			Launch();
			AudioSource music = MainMenu.singleton.audio;
			// Turning music off saves 0 under music and swaps the toggle's material at once; the
			// volume falls afterwards.
			Do("musicToggle");
			Assert.Equal(0, PlayerPrefs.GetInt("music"));
			Assert.Same(MainMenu.singleton.optionOff, MainMenu.singleton.musicToggleRenderer.sharedMaterial);
			// the fade runs on the real clock
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (music.volume > 0f && clock.Elapsed.TotalSeconds < 5) Player.Game.Run(0.1f);
			Assert.Equal(0f, music.volume);
			Do("musicToggle");
			Assert.Equal(1, PlayerPrefs.GetInt("music"));
			Assert.Same(MainMenu.singleton.optionOn, MainMenu.singleton.musicToggleRenderer.sharedMaterial);
		}

		[Fact]
		public void SnuggleSwapReachesEveryListener()
		{
			Launch();
			// SelectedLevelName stays the same in both modes. Only the shown name, description and
			// medal words follow the snuggle toggle.
			Do("startgame", "key DownArrow", "key DownArrow");
			Assert.Equal("Fuzzy Crossing", Select.SelectedLevelName);
			Assert.Equal("Baby Crossing", ListLine(0, 2));
			Assert.Equal("Baby Crossing", Select.levelNameText.text);
			Assert.Equal("Bring the babies across the dunes.", Select.levelDescriptionText.text);
			Do("medal:3");
			Assert.Equal("Visa Card", Select.nextMedalRegion.nextMedalText.text);

			// The toggle saves snuggle as 1, and each listener updates at once: the menu's word
			// and toggle materials, the list line, the title, the next-medal and earned-medal
			// texts and the trophy case material.
			Do("backtomenu", "gameCenterToggle");
			Assert.Equal(1, PlayerPrefs.GetInt("snuggle"));
			Assert.Same(MainMenu.singleton.snuggleWord, MainMenu.singleton.gameCenterWord.renderer.sharedMaterial);
			Assert.Same(MainMenu.singleton.snugglePlushChar, MainMenu.singleton.gameCenterToggleRenderer.sharedMaterial);
			Assert.Equal("Fuzzy Crossing", ListLine(0, 2));
			Assert.Equal("Fuzzy Crossing", Select.levelNameText.text);
			Assert.Equal("Ark Medal", Select.nextMedalRegion.nextMedalText.text);
			Assert.Equal("Ark Medal Earned!", Select.earnedMedalText[3]);
			Assert.Same(Select.visaMedalUnearnedSnuggle, Select.trophyCase.earnedMedalRenderers[3].sharedMaterial);

			// Snuggle mode has no legal immigration screen
			Do("gameCenterToggle", "legalimmigration", "gameCenterToggle");
			Assert.Equal(0f, CameraX);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void ResetAsksThenClearsProgress()
		{
			// Points, a score and a last played level are set first so the reset has something to
			// clear. The last played level is what the level select opens on.
			PlayerPrefs.SetInt("playerPoints", 120);
			PlayerPrefs.SetString("_levelTake It Easy", "2%0%0%4000%3%");
			PlayerPrefs.SetString("LastPlayedGameLevel", "Going Up");
			Launch();
			Do("startgame");
			Assert.Equal("Going Up", Select.SelectedLevelName);
			Do("resetgame");
			Assert.True(Shows("Reset all game data?"));
			Do("click Cancel");
			Assert.Equal(120, PlayerPrefs.GetInt("playerPoints"));

			// Only the Reset button clears. The level select is then rebuilt from the empty prefs,
			// so the selection falls back to Tutorial and bucket 2 locks again.
			Do("resetgame", "click Reset");
			Assert.Empty(Host.Screen);
			Assert.Equal(0, PlayerPrefs.GetInt("playerPoints"));
			Assert.Equal("", PlayerPrefs.GetString("_levelTake It Easy"));
			Assert.Equal(0, PlayerPrefs.GetInt("numTimesLaunched"));
			Assert.Equal("Tutorial", Select.SelectedLevelName);
			Assert.True(LevelSelect.gameBuckets[2].locked);
			Assert.Equal("Locked", ListLine(2, 0));
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void PointsUnlockBucketsAndFillTheBar()
		{
			Launch();
			TextMesh ratio = BucketProgressBar.Singleton.ratioText;
			Assert.Equal("0/15 medals", ratio.text);
			Assert.True(LevelSelect.gameBuckets[2].locked);

			// The 100 points unlock up to bucket 3. Bucket 2's first line now names a level in
			// place of Locked, the achievement pref is set and the ratio text is hidden.
			Do("unlockbucket");
			Assert.Equal(100, PlayerPrefs.GetInt("playerPoints"));
			Assert.False(LevelSelect.gameBuckets[3].locked);
			Assert.Equal("Treetops", ListLine(2, 0));
			Assert.Equal(1, PlayerPrefs.GetInt("medals100Achievement"));
			Assert.False(ratio.renderer.enabled);
			// only once: the word checks for 0 points
			Do("unlockbucket");
			Assert.Equal(100, PlayerPrefs.GetInt("playerPoints"));

			// Nine of these words change nothing. The tenth raises the points from 100 to 199,
			// which opens bucket 3 at Last Stop.
			for (int i = 0; i < 9; i++) Do("unlockSecretBuckets");
			Assert.Equal(100, PlayerPrefs.GetInt("playerPoints"));
			Do("unlockSecretBuckets");
			Assert.Equal(199, PlayerPrefs.GetInt("playerPoints"));
			Assert.Equal("Last Stop", ListLine(3, 0));
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void NewsBannerReportsAFailedDownload()
		{
			Launch();
			// The pref is set after launch and points at an address the download cannot reach, so
			// a network error is written.
			PlayerPrefs.SetString("newsBannerURL", "http://127.0.0.1:1/files/banner/banner.png");
			News news = (News)Object.FindObjectOfType(typeof(News));
			// The tab pops the banner up to y 2 within a second even though its image failed, and
			// its plane stays hidden. A second press drops it back to -2.
			Do("newsTab", "wait 1");
			Assert.True(news.bannerPopped);
			Assert.Equal(2f, news.bannerParent.transform.position.y, 2);
			Assert.Contains("Network error: ", Output.ToString());
			Assert.False(news.bannerPlane.renderer.enabled);
			Do("newsTab", "wait 1");
			Assert.False(news.bannerPopped);
			Assert.Equal(-2f, news.bannerParent.transform.position.y, 2);
		}
	}
}
