/*
 * Runs the Player against a local PortalServer that each test creates and Dispose closes, and
 * checks the portal jobs end to end. These cover usernames, submitting and editing, the newest,
 * top rated and search lists, downloading to play and edit, ratings, and the messages shown once
 * the server is gone. Other players' data goes to the server directly over HTTP through Seed and
 * Rate. StartWith begins each Player run on a prefs file or a new machine, with the portal
 * tutorial marked as shown, so two runs on one file act as one machine restarted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using LevelPortal;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The Level Portal jobs, from the Player's inputs, against the stand-in started on a free port.
	public class PortalTests : Launched, IDisposable
	{
		readonly PortalServer portal = new PortalServer();
		/// <summary>
		/// One client serves every test. Each call blocks on Wait or Result, so the server holds
		/// the data before the Player reads it.
		/// </summary>
		static readonly HttpClient http = new HttpClient();

		/// <summary>
		/// Because this class lists IDisposable again, the interface maps to this method. The
		/// server is closed first, then the base class's cleanup runs.
		/// </summary>
		public new void Dispose()
		{
			portal.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// The root that every request path is built on, under the server's base URL.
		/// </summary>
		string Api
		{
			get { return portal.BaseUrl + "smuggle_truck/backend/"; }
		}

		static PrimaryController Controller
		{
			get { return PrimaryController.Singleton; }
		}

		// another player's game: registers them (id "<user>-id") and submits their levels; returns the levels' ids
		List<string> Seed(string user, params string[] levels)
		{
			// Registers the player under the id form user + "-id", which the setData path below
			// then carries.
			http.GetStringAsync(Api + "users/saveUserData/gameCenterUserID:" + user + "-id/gameCenterUsername:" + user + "/.xml").Wait();
			List<string> ids = new List<string>();
			foreach (string level in levels)
			{
				// Each level is the DesertSource resource renamed. WriteData fills Data, which is
				// sent as levelData.
				LevelObject made = LevelLoader.LoadLevelFromResources("DesertSource");
				made.Name = level;
				made.WriteData();
				Dictionary<string, string> form = new Dictionary<string, string> { { "name", level }, { "shortDescription", "by " + user }, { "levelData", made.Data } };
				// Medal i needs i cargo and 70 - 10i seconds, so the five times are 60, 50, 40, 30
				// and 20.
				for (int i = 1; i <= 5; i++)
				{
					form["medal" + i + "Cargo"] = i.ToString();
					form["medal" + i + "Time"] = (70 - 10 * i).ToString();
				}
				HttpResponseMessage reply = http.PostAsync(Api + "levels/setData/gameCenterUserID:" + user + "-id/.xml", new FormUrlEncodedContent(form)).Result;
				// The id is read from the reply with the same parser the game uses.
				ids.Add(CustomParser.GetLevelIDFromXML(reply.Content.ReadAsStringAsync().Result));
			}
			return ids;
		}

		void Rate(string user, string levelId, int rating)
		{
			// Waited on so the rating is stored before any Player list is loaded.
			http.GetStringAsync(Api + "ratings/setRating/gameCenterUserID:" + user + "-id/rating:" + rating + "/levelID:" + levelId + "/.xml").Wait();
		}

		static void SignIn(string user)
		{
			// Signing in is just the two prefs the game reads. The id takes the same user + "-id"
			// form Seed registers, so a player signed in here owns the levels seeded under that
			// name.
			PlayerPrefs.SetString("levelLobbyUsername", user);
			PlayerPrefs.SetString("levelLobbyUserID", user + "-id");
		}

		// the level list's lines, in order
		static List<string> Lines()
		{
			List<string> lines = new List<string>();
			// Reads bucket 0 line by line until ListLine returns null, so an empty list gives an
			// empty result.
			for (int i = 0; ListLine(0, i) != null; i++) lines.Add(ListLine(0, i));
			return lines;
		}

		// a new run of the Player on that prefs file (null: a new machine), pointed at the stand-in
		void StartWith(string prefsFile, params string[] user)
		{
			// Setup points the Player at the prefs file and this server. The tutorial flag, and
			// the sign-in when a user is given, are written before Launch so they are already in
			// place when the game starts.
			Host.Reset();
			Player.Game.Setup(prefsFile, portal.BaseUrl, false);
			PlayerPrefs.SetInt("levelPortalTutorialShown", 1);
			if (user.Length > 0) SignIn(user[0]);
			Launch();
		}

		// a new level in My Levels, opened in the level editor, named and submitted in its Settings & Submission dialog
		static void SubmitNewLevel(string name)
		{
			// The wait lets the editor scene load before its dialog is opened. What follows Submit
			// Level depends on the name checks and on whether a username is set.
			Do("startgame", "MyLevels", "NewLevel", "click Desert", "edit", "wait 3", "SettingsAndSubmission",
				"type nameField " + name, "type descriptionField up", "click Submit Level");
		}

		// the portal's newest levels, as it lists them
		string Newest()
		{
			// Read directly from the server, so tests see what the portal stores rather than what
			// the Player shows.
			return http.GetStringAsync(Api + "levels/getList/newest:/.xml").Result;
		}

		[Fact]
		public void GuestChoosesAUsernameThenTheSubmissionGoesOn()
		{
			string prefs = Path.GetTempFileName();
			try
			{
				// Another player already holds a name. A two-letter name is refused for length,
				// and that player's name with a capital letter is refused as taken.
				Seed("ann", "Ramp");
				StartWith(prefs);
				SubmitNewLevel("Hill");
				Assert.True(Shows("Choose your username"));
				Do("type  ab", "click Save");
				Assert.True(Shows("Please choose a username that has at least 3 characters and less than 14 characters."));
				Do("click OK", "type  Ann", "click Save");
				Assert.True(Shows("This username is already taken. Please choose a different username."));
				Do("click OK", "type  bob", "click Save");
				Assert.True(Shows("Level successfully submitted."));
				// The stored id parses as a GUID, unlike the ids Seed registers. The level is the
				// portal's second, id 2.
				string id = PlayerPrefs.GetString("levelLobbyUserID");
				Assert.Equal("bob", PlayerPrefs.GetString("levelLobbyUsername"));
				Assert.True(Guid.TryParse(id, out Guid _));
				LevelObject hill = Controller.selectedLevel;
				Assert.Equal("2", hill.Id);
				Assert.Equal(LevelObject.StatusType.Submitted, hill.Status);
				Assert.Equal(id, hill.UserID);
				Assert.Equal(1, PlayerPrefs.GetInt("submitLevelAchievement"));
				Assert.Contains("<id>2</id><author>bob</author><name>Hill</name><shortdescription>up</shortdescription>", Newest());
				Assert.Empty(Host.Errors);

				// the level's local copy gone: after a restart the user's levels come from the portal
				PlayerPrefs.DeleteKey("LocalLevelIDList");
				StartWith(prefs);
				Do("startgame", "MyLevels");
				Assert.Equal("bob", Controller.UserObj.Username);
				Assert.True(Controller.IsUserOnlineEnabled);
				Assert.Equal(new[] { "Hill" }, Lines());
				Assert.Equal(LevelObject.StatusType.Submitted, Select.SelectedLevelObject.Status);
			}
			finally
			{
				File.Delete(prefs);
			}
		}

		[Fact]
		public void SubmissionChecksTheNameAndAnEditUpdatesTheLevel()
		{
			Seed("ann", "Ramp");
			Seed("bob");
			StartWith(null, "bob");
			// Names are checked in order: a game level's name is refused first, then the portal
			// refuses a taken name even in lower case with a trailing space.
			SubmitNewLevel("Tutorial");
			Assert.True(Shows("A game level by the name Tutorial already exists."));
			Do("click OK", "type nameField ramp ", "click Submit Level");
			Assert.True(Shows("Level name already exists in the Level Portal. Please choose a different level name."));
			Do("click OK", "type nameField Hill", "click Submit Level");
			Assert.True(Shows("Level successfully submitted."));

			// an edit goes to the same level on the portal
			Do("click OK", "SettingsAndSubmission", "type descriptionField steeper", "click Save");
			// Saving the dialog marks local changes. Submitting again updates id 2 on the portal,
			// so no level 3 appears.
			Assert.Equal(LevelObject.StatusType.SubmittedWithLocalChanges, Controller.selectedLevel.Status);
			Do("SettingsAndSubmission", "click Submit Level");
			Assert.True(Shows("Level successfully submitted."));
			string newest = Newest();
			Assert.Contains("<id>2</id><author>bob</author><name>Hill</name><shortdescription>steeper</shortdescription>", newest);
			Assert.DoesNotContain("<id>3</id>", newest);
		}

		[Fact]
		public void PortalListsNewestTopRatedAndSearched()
		{
			Seed("ann", "Ramp");
			StartWith(null);
			// On a new machine the portal opens on the saved levels bucket, empty and with no
			// designer header.
			Do("startgame", "LevelPortal");
			Assert.True(Select.IsSavedBuckets);
			Assert.True(Select.emptySavedLevelsParent.active);
			Assert.False(Select.designerHeaderText.gameObject.active);
			Do("NewestLevels");
			Assert.Equal(new[] { "Ramp" }, Lines());
			Do("TopRatedLevels");
			Assert.Equal(new[] { "Ramp" }, Lines());

			Do("SearchLevels");
			Assert.True(Shows("Level name or Author name"));
			Do("type searchField zzz", "click Search");
			Assert.Empty(Lines());
			// its words show; the last level's designer and medal requirements go
			Assert.True(Select.noResultsFoundTextRenderer.enabled);
			Assert.NotEmpty(Select.noResultsFoundTextRenderer.GetComponent<TextMesh>().text);
			Assert.False(Select.designerText.gameObject.active);
			Assert.False(Select.nextMedalRegion.cargoRequirementText.renderer.enabled);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void DownloadedLevelsOpenToPlayAndEdit()
		{
			string prefs = Path.GetTempFileName();
			try
			{
				Seed("ann", "Ramp");
				StartWith(prefs);
				// Play downloads the level and loads GameLevel, and the wait lets that scene load.
				// The level is the seeded DesertSource copy, so its type, 3 ground tiles and end
				// flag at z 80 come from that resource.
				Do("startgame", "LevelPortal", "NewestLevels", "play", "wait 3");
				Assert.Equal("GameLevel", Application.loadedLevelName);
				Assert.Equal("Ramp", GameController.levelObj.Name);
				Assert.Equal(LevelObject.LevelTypes.desert, GameController.levelObj.LevelType);
				Assert.Equal(3, GameController.levelObj.GroundTiles.Count);
				Assert.Empty(Host.Errors);
				Assert.Equal(80f, GameObject.Find("EndFlag(Clone)").transform.position.z);

				// played before: kept in Saved Levels
				StartWith(prefs);
				Do("startgame", "LevelPortal");
				Assert.Equal(new[] { "Ramp" }, Lines());

				// the user's own level, listed from the portal, opens in the editor; an edit there is kept on this machine
				Seed("bob", "Hill");
				StartWith(prefs, "bob");
				Do("startgame", "MyLevels", "edit", "wait 3");
				Assert.Equal("LevelEditorScene", Application.loadedLevelName);
				Assert.Equal("Hill", GameController.levelObj.Name);
				Assert.Equal(3, GameController.levelObj.GroundTiles.Count);
				Do("SettingsAndSubmission", "type descriptionField steeper", "click Save");
				// The server still holds the seeded description, so reading steeper after this
				// restart shows the edit was kept in the prefs file.
				StartWith(prefs, "bob");
				Do("startgame", "MyLevels");
				Assert.Equal("steeper", Select.SelectedLevelObject.ShortDescription);
			}
			finally
			{
				File.Delete(prefs);
			}
		}

		[Fact]
		public void ALevelGoneFromThePortalIsNotOpened()
		{
			Seed("ann", "Ramp");
			StartWith(null);
			Do("startgame", "LevelPortal", "NewestLevels");
			// The port is kept so an empty server can take the same address. The listed level is
			// still selected but no longer stored, so play shows the load error and the menu
			// stays.
			int port = new Uri(portal.BaseUrl).Port;
			portal.Dispose();
			using (new PortalServer(port))
			{
				Do("play", "wait 3");
				Assert.True(Shows("Could not load level data. Please try again soon."));
				Assert.Equal("MainMenu", Application.loadedLevelName);
			}
		}

		[Fact]
		public void RatingShowsTheNewAverageButNotOnYourOwnLevel()
		{
			// One other rating of 2 is stored first, so after this player's 5 the average is (2 +
			// 5) / 2 = 3.5.
			List<string> ids = Seed("ann", "Ramp");
			Rate("cid", ids[0], 2);
			StartWith(null);
			Do("startgame", "LevelPortal", "NewestLevels");
			Assert.Equal("Rating", Select.bestRunRegion.ratingHeaderText.text);
			// A guest who rates is first asked for a username. Once it is saved the rating goes
			// through, and the header turns to the player's own rating.
			Do("rate5");
			Assert.True(Shows("Choose your username"));
			Do("type  dan", "click Save");
			Assert.Equal("3.5", Select.SelectedLevelObject.Rating);
			Assert.Equal(5, Select.SelectedLevelObject.PlayerRating);
			Assert.Equal("Your Rating", Select.bestRunRegion.ratingHeaderText.text);

			// the average in stars, on a machine whose locale writes a decimal comma too
			StartWith(null, "ann");
			// The list loads under a decimal-comma locale, yet the rating must still read 3.5,
			// drawn as 4 lit stars.
			using (new CommaDecimals()) Do("startgame", "LevelPortal", "NewestLevels");
			Assert.Equal("3.5", Select.SelectedLevelObject.Rating);
			Assert.Equal(4, Select.bestRunRegion.ratingStarTransforms.Count(t => t.renderer.enabled));
			// The level's author is signed in, so the rating is refused and the player rating
			// stays -1.
			Do("rate1");
			Assert.True(Shows("You can't rate your own levels."));
			Assert.Equal(-1, Select.SelectedLevelObject.PlayerRating);
		}

		[Fact]
		public void WithThePortalDownActionsAskForTheInternet()
		{
			Seed("ann", "Ramp");
			StartWith(null);
			Do("startgame", "LevelPortal", "NewestLevels");
			// The server closes after the list is shown, so each later action meets a dead
			// connection and shows its own message: rating asks for the Internet, play cannot load
			// the level, a list cannot reach the portal.
			portal.Dispose();
			Do("rate3");
			Assert.True(Shows("Please make sure you're connected to the Internet."));
			Do("click OK", "click Cancel", "play", "wait 3");
			Assert.True(Shows("Could not load level data. Please try again soon."));
			Do("click OK", "TopRatedLevels");
			Assert.True(Shows("Unable to connect to the Level Portal. This feature requires a network connection."));

			// On a fresh run the name check before submission fails as well, and the progress
			// dialog is not left up.
			StartWith(null, "bob");
			SubmitNewLevel("Hill");
			Assert.True(Shows("Failure checking level name. Please make sure you're connected to the Internet."));
			Assert.False(GUIDialogs.Singleton.ShowProgressDialog);
		}
	}
}
