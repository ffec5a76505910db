using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The level editor (LevelEditorScene, with GameLevel loaded on top) on a new My Level, through the Player's inputs:
	// the palette, the mouse on the level, saving, clearing, test play, the settings dialog, the way back.
	public class LevelEditorTests : Launched
	{
		static void Until(Func<bool> done)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < 20) Player.Game.Run(0.1f);
		}

		// a new level of that style in My Levels (or, with none, the first of them) opened in the editor, the camera at its start
		static void Edit(string style)
		{
			Do("startgame", "MyLevels");
			// With no style no new level is made; the first of My Levels opens.
			if (style != null) Do("NewLevel", "click " + style);
			Do("edit");
			// Waits for the editor's GUI to exist and take input, then 1 s more for the camera to
			// reach the start.
			Until(() => LevelEditorGUIController.singleton != null && LevelEditorGUIController.singleton.InputEnabled);
			Do("wait 1");
		}

		static Level Level
		{
			get { return GameController.level; }
		}

		// the level as saved in My Levels
		static LevelObject Saved
		{
			get { return LevelLoader.LoadLevelFromString(PlayerPrefs.GetString("LevelInProgress1Data")); }
		}

		static string MouseAt(float x, float y)
		{
			// Whole pixels, invariant, so no decimal comma reaches the input line.
			return string.Format(CultureInfo.InvariantCulture, "mouse {0:F0} {1:F0}", x, y);
		}

		// the mouse over that point of the level
		static string Mouse(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return MouseAt(p.x, p.y);
		}

		// the piece's box on the screen (x from the left, y from the bottom)
		static Rect OnScreen(GameObject piece)
		{
			Bounds b = piece.renderer.bounds;
			Vector3 min = Camera.main.WorldToScreenPoint(b.min), max = Camera.main.WorldToScreenPoint(b.max);
			// Projected corners can swap order, so min and max are taken per axis.
			return Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
		}

		[Fact]
		public void PaletteShowsTheLevelTypesTabsPagesAndPlaces()
		{
			Launch();
			Edit("Underground");
			Tab[] tabs = TabManager.singleton.topBarT.GetComponentsInChildren<Tab>();
			Assert.Equal(new[] { "GroundTab", "CeilingTab", "DecorationTab", "ObstacleTab", "SpecialTab" }, tabs.Select(t => t.name));
			GameObject[] items = TabManager.singleton.itemButtons;
			Assert.Equal("groundDown", items[2].renderer.material.mainTexture.name);
			Assert.False(items[3].active);

			// the specials: five, four shown; the arrows page by one, and no further
			Do("SpecialTab", "ListArrowLeft");
			Assert.Equal("rocket", items[0].renderer.material.mainTexture.name);
			Do("ListArrowRight", "ListArrowRight");
			// The first page shows rocket to birds; one right shows elevator to babyMarker, and
			// the second changes nothing.
			Assert.Equal(new[] { "elevator", "jumpPlatform", "birds", "babyMarker" }, items.Select(i => i.renderer.material.mainTexture.name));

			// the birds, at the mouse, dropped where they are
			Do(Mouse(new Vector3(0f, 12f, 30f)), "item2", "tap");
			GameObject birds = Level.specials.Single();
			Assert.Equal("birds(Clone)", birds.name);
			Assert.Equal(30f, birds.transform.position.z, 0);
			Assert.Equal("birds", Saved.Specials.Single().type);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void MouseSelectsMovesScalesRotatesAndDeletesPanZoom()
		{
			Launch();
			Edit("Desert");
			Transform cam = Camera.main.transform;
			Do("ObstacleTab", Mouse(new Vector3(0f, 5f, 40f)), "item0", "tap");
			GameObject crate = Level.obstacles.Single();
			// closer in
			Do("scroll -460");
			Assert.Equal(35.5f, cam.position.x, 1);

			// a click selects it; a drag from inside moves it
			Do(Mouse(crate.transform.position), "tap", "press", Mouse(crate.transform.position + new Vector3(0f, 1f, 2f)), "release");
			// Dragged by 1 up and 2 along: y 5 to 6, z 40 to 42.
			Assert.Equal(6f, crate.transform.position.y, 0);
			Assert.Equal(42f, Saved.Obstacles[0].pos.z, 0);

			// its right arrow scales it along the level
			Rect box = OnScreen(crate);
			// The arrow sits 13 px right of the box; dragging it half the box further doubles the
			// length along the level, the height stays.
			Do(MouseAt(box.xMax + 13, (box.yMin + box.yMax) / 2), "press", MouseAt(box.xMax + 13 + (box.width / 2 + 13), (box.yMin + box.yMax) / 2), "release");
			Assert.Equal(2f, crate.transform.localScale.z, 1);
			Assert.Equal(1f, crate.transform.localScale.y, 1);

			// the handle at its top left turns it: a degree a pixel
			box = OnScreen(crate);
			// The handle sits 13 px out from the top left corner; 30 px right is 30 degrees.
			Do(MouseAt(box.xMin - 13, box.yMax + 13), "press", MouseAt(box.xMin + 17, box.yMax + 13), "release");
			Assert.Equal(30f, crate.transform.localEulerAngles.x, 1);
			Assert.Equal(30f, Saved.Obstacles[0].rot.x, 1);

			Do("click Delete");
			Assert.Empty(Level.obstacles);
			// With no obstacles left the saved list is null, not empty.
			Assert.Null(Saved.Obstacles);

			// a drag on the sky pans, the wheel zooms (no nearer than 10)
			Vector3 before = cam.position;
			// Dragging the sky from (500, 600) to (600, 500) moves the camera back along the level
			// and up.
			Do(MouseAt(500, 600), "press", MouseAt(600, 500), "release");
			Assert.True(cam.position.z < before.z && cam.position.y > before.y);
			Do("scroll -100");
			// The wheel zooms no nearer than 10.
			Assert.Equal(10f, cam.position.x);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void GroundTileDropsOnlyAtATileEndAndPushesTheRestOn()
		{
			Launch();
			Edit("Desert");
			// Palette items are on the HUD camera, not the main one.
			Vector3 item = GameObject.Find("HUD/HUDCamera").camera.WorldToScreenPoint(TabManager.singleton.itemButtons[0].transform.position);
			string fromPalette = MouseAt(item.x, item.y);
			float endOfFirst = Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 40f)).x;

			// dragged out of the palette and let go between tile ends: nothing
			Do(fromPalette, "press", MouseAt(endOfFirst + 40, 300), "release");
			// The template's three tiles (start, ground, EndFlag) stay; 40 px past a tile end is
			// too far to drop.
			Assert.Equal(3, Level.groundTiles.Count);
			Assert.Single(Level.transform.Cast<Transform>(), t => t.name == "ground(Clone)");

			// let go near the first tile's end: the new tile follows it, the others move on by its length
			Do(fromPalette, "press", MouseAt(endOfFirst + 10, 300), "release");
			Assert.Equal(new[] { "startWithCollider", "ground", "EndFlag", "ground" }, Saved.GroundTiles.Select(t => t.type));
			// Template at 0, 40, 80, 40 long each: the new ground takes 40, the old ground moves
			// to 80, the flag to 120; the new tile is listed last.
			Assert.Equal(new[] { 0f, 80f, 120f, 40f }, Saved.GroundTiles.Select(t => (float)Math.Round(t.pos.z)));
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void SavedLevelReopensClearAsksThenResetsToTheTemplate()
		{
			// One prefs file for both runs, so the second run reads what the first saved; deleted
			// in finally.
			string prefs = System.IO.Path.GetTempFileName();
			try
			{
				Restart(prefs);
				Edit("Forest");
				// Making a new level earns this.
				Assert.Equal(1, PlayerPrefs.GetInt("createLevelAchievement"));
				Do("DecorationTab", Mouse(new Vector3(0f, 4f, 30f)), "item0", "tap", "SaveLevel");
				Assert.Equal("tree", Saved.Decorations.Single().type);

				// a new run: the level opens with its tree
				Restart(prefs);
				Edit(null);
				Assert.Equal("tree(Clone)", Level.decorations.Single().name);

				Do("ClearLevel");
				Assert.True(Shows("Are you sure you want to clear the entire level?"));
				Do("click Cancel");
				Assert.Single(Level.decorations);
				Do("ClearLevel", "click OK");
				Assert.Empty(Level.decorations);
				Assert.Null(Saved.Decorations);
				Assert.Equal(LevelObject.LevelTypes.forest, Saved.LevelType);
				Assert.Equal(new[] { "startWithCollider", "ground", "EndFlag" }, Saved.GroundTiles.Select(t => t.type));
				// Clearing resets the name to the template's as well.
				Assert.Equal("Level(1)", Saved.Name);
				Assert.Empty(Host.Errors);
			}
			finally
			{
				System.IO.File.Delete(prefs);
			}
		}

		[Fact]
		public void InTheCaveATapSelectsTheCrateAndOnTheCeilingTheCeiling()
		{
			Launch();
			Edit("Underground");
			Do("ObstacleTab", Mouse(new Vector3(0f, 5f, 50f)), "item0", "tap");
			// a tap on the crate in the cave selects the crate, not the ceiling over it
			Do(Mouse(Level.obstacles.Single().transform.position), "tap", "key Delete");
			Assert.Empty(Level.obstacles);
			// The template's three ceiling tiles are untouched.
			Assert.Equal(3, Saved.CeilingTiles.Count);
			// a tap on the ceiling selects its tile
			Do(Mouse(new Vector3(0f, 20f, 50f)), "tap", "key Delete");
			Assert.Equal(2, Saved.CeilingTiles.Count);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void TestPlayAndBackToEditingPutsThingsBack()
		{
			Launch();
			Edit("Forest");
			// a rocket sign, an elevator and a squirrel
			Do("SpecialTab", "ListArrowLeft", Mouse(new Vector3(0f, 1f, 10f)), "item0", "tap", Mouse(new Vector3(0f, 1f, 20f)), "item1", "tap",
				"ListArrowRight", Mouse(new Vector3(0f, 3f, 30f)), "item3", "tap");
			Transform car = GameObject.Find("/Car").transform, rider = GameObject.Find("/allImmigrants/Immigrant0").transform;
			Transform platform = GameObject.Find("/Level/elevator(Clone)/platform").transform;
			Transform squirrel = GameObject.Find("/Level/squirrel(Clone)/squirrel").transform;
			// the squirrel's piece is moved on before the try
			Vector3 squirrelPiece = squirrel.parent.position;
			Do(Mouse(squirrelPiece), "tap", "press", Mouse(squirrelPiece + new Vector3(0f, 0f, 6f)), "release");
			Assert.NotEqual(squirrelPiece, squirrel.parent.position);
			TruckCamera follow = Camera.main.GetComponent<TruckCamera>();
			Vector3 carAt = car.position, riderAt = rider.position, platformAt = platform.position, squirrelAt = squirrel.position, offset = follow.offset;
			Do("PlayLevel");
			Assert.False(LevelEditor.singleton.enabled);
			Assert.True(GameController.singleton.gameEventsEnabled);
			Assert.False(car.rigidbody.isKinematic);
			Assert.NotNull(GameObject.Find("GroundBoxColliders"));
			// the truck drives on, a passenger is thrown about (as physics would move them); the riders live on
			car.position += new Vector3(0f, 2f, 30f);
			rider.position += new Vector3(0f, 1f, 3f);
			// it raises the elevator and takes the rocket sign
			Do("send OnTriggerEnter /Level/elevator(Clone) /Car", "send OnTriggerEnter /Level/rocket(Clone) /Car", "wait 1");
			Assert.True(platform.position.y > platformAt.y + 1f);
			// the level's baby, thrown up as the truck passed its marker, comes down over the cargo: time slows, the view zooms
			((Baby)UnityEngine.Object.FindObjectOfType(typeof(Baby))).rigidbody.velocity = new Vector3(0f, -1f, 0f);
			Do("wait 0.5");
			Assert.True(Time.timeScale < 1f);
			Assert.NotEqual(offset, follow.offset);
			// it sends the squirrel running
			Do("send OnTriggerEnter /Level/squirrel(Clone) /Car");
			Assert.NotEqual(squirrelAt, squirrel.position);
			Assert.All(ImmigrantManager.Singleton.AllImmigrants, i => Assert.True(i.alive));

			// the editor's buttons are away in test play; the game's pause button brings the editing back
			Do("EndPlayMode");
			Assert.False(LevelEditor.singleton.enabled);
			Do("pause");
			Assert.True(LevelEditor.singleton.enabled);
			Assert.Equal(carAt, car.position);
			Assert.Equal(riderAt, rider.position);
			Assert.Equal(platformAt, platform.position);
			Assert.Equal(squirrelAt, squirrel.position);
			Assert.Equal(offset, follow.offset);
			Assert.Equal(1f, Time.timeScale);
			Assert.NotNull(GameObject.Find("/Level/rocket(Clone)"));
			Assert.True(car.rigidbody.isKinematic);
			Assert.Null(GameObject.Find("GroundBoxColliders"));

			// Return plays, Escape edits
			Do("key Return");
			Assert.True(GameController.singleton.gameEventsEnabled);
			Do("key Escape");
			Assert.False(GameController.singleton.gameEventsEnabled);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void SettingsDialogRefusesABadMedalTimeAndSaves()
		{
			Launch();
			Edit("Desert");
			Do("SettingsAndSubmission");
			Assert.True(Shows("Settings & Submission"));
			Assert.True(Shows("[field] Level(1)"));
			Do("type nameField Dunes", "type descriptionField Sandy", "type bronzeField -5", "click Save");
			// A negative bronze time is refused and nothing is saved.
			Assert.True(Shows("Bronze medal time should be a positive number."));
			Do("click OK", "type bronzeField 100", "type speedrunField 40", "click Save");
			Assert.False(GUIDialogs.Singleton.AnyDialogVisible);
			// Each field goes to its own prefs key after "LevelInProgress1": bronze as Medal1Time,
			// speedrun as Medal5Time.
			Assert.Equal(new[] { "Dunes", "Sandy", "100", "40" }, new[] { "Name", "ShortDescription", "Medal1Time", "Medal5Time" }
				.Select(key => PlayerPrefs.GetString("LevelInProgress1" + key)));
			Assert.Equal("Dunes", Saved.Name);
			Assert.Equal(100, Saved.BronzeTime);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void BackToTheMainMenuAsksFirst()
		{
			Launch();
			Edit("Desert");
			Do("BackToMainMenu");
			Assert.True(Shows("Want to quit? Don't worry, your changes will be saved."));
			Do("click Cancel", "wait 1");
			Assert.Equal("LevelEditorScene", Application.loadedLevelName);
			Do("BackToMainMenu", "click OK");
			Until(() => Application.loadedLevelName == "MainMenu");
			Do("wait 1");
			Assert.Equal(0f, CameraX);
			Assert.Empty(Host.Errors);
		}
	}
}
