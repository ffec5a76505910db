/*
 * Drives the GameLevel scene through the typed inputs that Do passes to the Player, then checks
 * the engine objects and PlayerPrefs the game leaves behind. Each test calls Launch first, then
 * reaches a level through Play, or by setting GameController.levelObj and loading the scene, and
 * moves time on with wait inputs or Until. Contacts that physics would report are sent as send
 * lines, partly built from Flag and Catch. Drive reads the drive forces back from the calls
 * recorded on the truck's rigidbody. Most tests end by asserting that Host.Errors stayed empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Playing a level in the GameLevel scene: the countdown and the keys, the cargo, the finish, the menus, the props,
	// the tutorial. No physics runs: what two objects meeting would send is sent as the Player sends it.
	public class GameLevelTests : Launched
	{
		/// <summary>
		/// The end flag's trigger meeting the truck finishes the run:
		/// FlagEndsTheRunScoresAndUnlocks sees gameEventsEnabled go false right after it.
		/// </summary>
		const string Flag = "send OnTriggerEnter /Level/EndFlag(Clone) /Car";

		/// <summary>
		/// Builds the event of the immigrant with that number entering the truck's cargo trigger;
		/// Catch(1) gives the path ending in Immigrant1.
		/// </summary>
		static string Catch(int immigrant)
		{
			return "send OnTriggerEnter /Car/cargoTrigger /allImmigrants/Immigrant" + immigrant;
		}

		/// <summary>
		/// Steps the game 0.1 s at a time until done holds or 20 s of real time pass; a timeout
		/// returns quietly, so the assertion after it is what fails.
		/// </summary>
		static void Until(Func<bool> done)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < 20) Player.Game.Run(0.1f);
		}

		// the level select's play, then the GameLevel scene
		static void Play(params string[] select)
		{
			// With no select inputs the first level in the list is played, the Tutorial; one
			// DownArrow gives Take It Easy.
			Do("startgame");
			Do(select);
			Do("play");
			// Play only starts the scene load, so this waits for the load to finish.
			Until(() => Application.loadedLevelName == "GameLevel");
		}

		// the forces the truck's engine was given at the last physics step (along the level, per wheel)
		static float[] Drive
		{
			get
			{
				// Takes, from each recorded AddForceAtPosition call, the third comma piece before
				// the first closing parenthesis: a call written AddForceAtPosition((0, 0, 15),
				// ...) gives 15. The invariant culture reads a dot as the decimal point under any
				// locale. Zero forces are dropped, so an empty array means no drive.
				return GameObject.Find("/Car").rigidbody.calls.Where(c => c.StartsWith("AddForceAtPosition"))
					.Select(c => float.Parse(c.Split(')')[0].Split(',')[2], System.Globalization.CultureInfo.InvariantCulture)).Where(z => z != 0f).ToArray();
			}
		}

		[Fact]
		public void PlayedLevelIsBuiltThenCountdownThenKeysDrive()
		{
			Launch();
			// Two DownArrows move two entries down the list, which the assertion below shows is
			// Fuzzy Crossing, and Return plays it.
			Do("startgame", "key DownArrow", "key DownArrow", "key Return");
			Until(() => Application.loadedLevelName == "GameLevel");
			Assert.Equal("Fuzzy Crossing", GameController.levelObj.Name);
			Level level = GameController.level;
			// The built level holds five ground tiles, one decoration, three obstacles, two
			// specials and four babies.
			Assert.Equal(new[] { 5, 1, 3, 2, 4 }, new[] { level.groundTiles.Count, level.decorations.Count, level.obstacles.Count, level.specials.Count, level.babies.Count });
			Assert.Equal("jumpPlatform(Clone)", level.specials[1].name);

			// no driving during the countdown
			Do("keydown RightArrow");
			Assert.Empty(Drive);
			Do("keyup RightArrow", "wait 3");
			LevelTimer timer = GameController.singleton.levelTimer;
			// After the 3 s countdown the level timer runs, so one keydown step moves it on by at
			// least 40 ms.
			int started = timer.CurrentTimeInMilliseconds;
			Do("keydown RightArrow");
			Assert.True(timer.CurrentTimeInMilliseconds >= started + 40);
			// The right arrow gives each of the two driven wheels a force of 15 along the level,
			// and the left arrow gives the same force backwards.
			Assert.Equal(new[] { 15f, 15f }, Drive);
			Do("keyup RightArrow", "keydown LeftArrow");
			Assert.Equal(new[] { -15f, -15f }, Drive);
			// the immigrants ride along, none stuck
			Assert.Equal(6, ImmigrantManager.Singleton.AllImmigrants.Count(i => i.alive));
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void GameLevelOpenedWithNoLevelPlaysTakeItEasy()
		{
			Launch();
			// Loading GameLevel straight from the menu, with no level chosen, builds Take It Easy.
			Application.LoadLevel("GameLevel");
			Do("wait 1");
			Assert.Equal("Take It Easy", GameController.levelObj.Name);
			Assert.Equal(5, GameController.level.groundTiles.Count);
		}

		[Fact]
		public void CargoCountFollowsCatchesAndLosses()
		{
			Launch();
			Play();
			Assert.Equal("Tutorial", GameController.levelObj.Name);
			// Immigrant1 is sent twice, yet the count shows 2: a repeated entry by one immigrant
			// is not counted again.
			Do(Catch(0), Catch(1), Catch(1));
			Assert.Equal("2", GameGUIController.singleton.numCaughtImmigrantsText.text);

			// one bounces out of the bed and hits the ground: it dies, the count drops, the tutorial explains
			Do("send OnTriggerExit /Car/cargoTrigger /allImmigrants/Immigrant1", "send OnCollisionEnter /allImmigrants/Immigrant1 /Level/ground(Clone)/ground_colMesh");
			Assert.Equal(1, ImmigrantManager.Singleton.CaughtImmigrantCount);
			Assert.Equal("1", GameGUIController.singleton.numCaughtImmigrantsText.text);
			Assert.Equal(1, GameObject.Find("/Car/cargoTrigger").GetComponent<CargoTrigger>().InCargoImmigrantCount);
			Assert.True(GameObject.Find("immigrantBubble(Clone)").GetComponentInChildren<TutorialBubble>().bubblePopped);
			// The tutorial's immigrant bubble stops time, as the tutorial signs do in
			// TutorialBubblesPauseUntilSpace.
			Assert.Equal(0f, Time.timeScale);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void FlagEndsTheRunScoresAndUnlocks()
		{
			// The player starts with 23 points; the five new medals bring this to 28, one point
			// each.
			PlayerPrefs.SetInt("playerPoints", 23);
			Launch();
			Play("key DownArrow");
			// The 3.5 s wait gets past the 3 s countdown before the three catches and the flag are
			// sent.
			Do("wait 3.5", Catch(0), Catch(1), Catch(2), Flag);
			Assert.False(GameController.singleton.gameEventsEnabled);
			// Input comes back once the results are done, and by then the score is stored.
			Until(() => GUIController.sharedInstance.InputEnabled);

			// gold, visa and smuggler's run: five new medals
			LevelScore best = new LevelScore(PlayerPrefs.GetString("_levelTake It Easy"));
			Assert.Equal(new[] { 3, 1, 1, 3 }, new[] { best.medalsCompleted, best.visaCardAchieved, best.smugglersRunAchieved, best.bestAliveCargo });
			Assert.InRange(best.bestTime, 1, 500);
			Assert.Equal(28, PlayerPrefs.GetInt("playerPoints"));
			// Five medals earn none of the medal achievements, so all three stay 0.
			Assert.Equal(new[] { 0, 0, 0 }, new[] { "medals50Achievement", "medals100Achievement", "medalsAllAchievement" }.Select(a => PlayerPrefs.GetInt(a)));
			// The new medals unlock the fourth bucket, and the trophy case lights its third medal.
			Assert.False(LevelSelect.gameBuckets[3].locked);
			Assert.True(Select.trophyCase.earnedMedalRenderers[2].enabled);
			// The truck is removed from the scene once the run ends.
			Assert.Null(GameObject.Find("/Car"));

			// too late to restart
			GameController controller = GameController.singleton;
			Do("key R");
			// R leaves the same controller in place, whereas during play R builds a new one, as
			// PauseRestartAndTheDeathMenu shows.
			Assert.Same(controller, GameController.singleton);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void WorseRunKeepsTheBestAndAllBucketsEarnMedalsAll()
		{
			PlayerPrefs.SetInt("playerPoints", 150);
			// This stored best already beats the one-catch run below, so the string stays as it
			// was and no points are added.
			PlayerPrefs.SetString("_levelTake It Easy", "3%1%1%10%3%");
			Launch();
			Play("key DownArrow");
			Do("wait 3.5", Catch(0), Flag);
			Until(() => GUIController.sharedInstance.InputEnabled);
			Assert.Equal("3%1%1%10%3%", PlayerPrefs.GetString("_levelTake It Easy"));
			Assert.Equal(150, PlayerPrefs.GetInt("playerPoints"));
			// With 150 points set before launch, this run sets the medals-all achievement even
			// though it earned no new points.
			Assert.Equal(1, PlayerPrefs.GetInt("medalsAllAchievement"));
		}

		[Fact]
		public void PauseRestartAndTheDeathMenu()
		{
			Launch();
			Play("key DownArrow");
			// Pausing stops time and fades the screen to an alpha of 0.35.
			Do("wait 3.5", "pause");
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(0.35f, FadePlane.Singleton.TargetAlpha);
			// After resume, Escape pauses again and a second Escape resumes: Escape toggles the
			// pause.
			Do("resume", "key Escape");
			Assert.Equal(0f, Time.timeScale);
			Do("key Escape");
			Assert.Equal(1f, Time.timeScale);

			GameController first = GameController.singleton;
			Do("key R");
			// During play R reloads the scene with a new controller.
			Assert.NotSame(first, GameController.singleton);
			Assert.Equal("GameLevel", Application.loadedLevelName);

			// upside down on the ground: 3 s make the death menu, unless it rights itself first
			string ground = " /Car/flipTrigger /Level/ground(Clone)/ground_colMesh";
			// The flip trigger stays on the ground, leaves it and touches it again; leaving
			// restarts the count, so one second later the death menu is not up and pausing is
			// still allowed.
			Do("wait 3.5", "send OnTriggerStay" + ground, "wait 1", "send OnTriggerExit" + ground, "send OnTriggerStay" + ground, "wait 1");
			Assert.True(GameController.singleton.pauseAllowed);
			Do("wait 1.5");
			Assert.False(GameController.singleton.pauseAllowed);
			// The death menu slows time to 0.1 and takes pause away, so the pause input leaves the
			// time scale at 0.1.
			Assert.Equal(0.1f, Time.timeScale);
			Do("pause");
			Assert.Equal(0.1f, Time.timeScale);

			Do("backtolevelselect");
			Until(() => Application.loadedLevelName == "MainMenu");
			Do("wait 1");
			// Back in the main menu the camera stands at x 30, and time runs at 1 again.
			Assert.Equal(30f, CameraX);
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(Host.Errors);
		}

		// every prop in one level
		const string Props = @"<level name=""Props"" description="""" contestwinner="""" author="""" type=""desert"" fileversion=""0.1"" leaderboard="""">
  <scoreparams><bronze time=""60"" cargo=""1"" /><silver time=""45"" cargo=""2"" /><gold time=""30"" cargo=""3"" /><visa cargo=""3"" /><smuggler time=""25"" cargo=""3"" /></scoreparams>
  <tiles><tile type=""startWithCollider"" pos=""0,0,0"" zscale=""1"" /><tile type=""EndFlag"" pos=""0,0,40"" zscale=""1"" /></tiles>
  <obstacles><obstacle type=""TNT"" pos=""0,1,10"" rot=""0,0,0"" scale=""1,1,1"" /><obstacle type=""teeterTotter"" pos=""0,1,20"" rot=""0,0,0"" scale=""1,1,1"" /></obstacles>
  <specials><special type=""rocket"" pos=""0,2,8"" /><special type=""elevator"" pos=""0,2,12"" /><special type=""piston"" pos=""0,2,14"" />
    <special type=""birds"" pos=""0,2,16"" /><special type=""squirrel"" pos=""0,2,18"" /><special type=""jumpPlatform"" pos=""0,2,22"" /><special type=""dropShip"" pos=""0,2,1"" /></specials>
</level>";

		[Fact]
		public void PropsRespondToTheirEvents()
		{
			Launch();
			// GameLevel builds whatever level is set on levelObj before the scene loads.
			GameController.levelObj = LevelLoader.LoadLevelFromString(Props);
			Application.LoadLevel("GameLevel");
			Do("wait 1");
			// the rocket sign spins at its speed
			Transform sign = GameObject.Find("rocket(Clone)/sign").transform;
			float angle = sign.eulerAngles.y;
			// One second of game time turns the sign 90 degrees; DeltaAngle measures the turn
			// across the 0/360 wrap, and the range allows a degree either way.
			Player.Game.Run(1f);
			Assert.InRange(Mathf.DeltaAngle(angle, sign.eulerAngles.y), 89f, 91f);
			Do("wait 1.5", "keydown RightArrow");

			// a shake does nothing until the truck drives through the rocket sign; then it fires the rocket and the net, once
			Powerup powerup = GameObject.Find("/Car").GetComponent<Powerup>();
			// Activate stands for the shake; without the rocket it neither shows the net nor
			// raises the drive.
			GameInput.singleton.Activate();
			Do("wait 0.5");
			Assert.False(powerup.cargoNet.renderer.enabled);
			Assert.Equal(new[] { 15f, 15f }, Drive);
			// Both sides of the meeting are sent, the truck's and the rocket's, and the sign is
			// then gone.
			Do("send OnTriggerEnter /Car /Level/rocket(Clone)", "send OnTriggerEnter /Level/rocket(Clone) /Car");
			Assert.Null(GameObject.Find("rocket(Clone)/sign"));
			GameInput.singleton.Activate();
			Do("wait 1");
			Assert.True(powerup.cargoNet.renderer.enabled);
			// With the rocket taken, a shake shows the net and doubles each wheel's force from 15
			// to 30; 5 s later both are back to normal, and a later shake does nothing.
			Assert.Equal(new[] { 30f, 30f }, Drive);
			Do("wait 5");
			Assert.False(powerup.cargoNet.renderer.enabled);
			Assert.Equal(new[] { 15f, 15f }, Drive);
			GameInput.singleton.Activate();
			Do("wait 0.5");
			Assert.False(powerup.cargoNet.renderer.enabled);

			// TNT goes off only when hit hard
			GameObject tnt = GameObject.Find("/Level/TNT(Clone)/tnt");
			// A hit sent with 2 leaves the TNT standing; a hit sent with 10 hides it and makes the
			// explosion emit exactly once.
			Do("send OnCollisionEnter /Level/TNT(Clone)/tnt /Car 2");
			Assert.True(tnt.renderer.enabled);
			Do("send OnCollisionEnter /Level/TNT(Clone)/tnt /Car 10");
			Assert.False(tnt.renderer.enabled);
			Assert.Equal(1, GameObject.Find("explosion(Clone)").GetComponent<ParticleEmitter>().emitted);

			Assert.NotNull(GameObject.Find("teeterTotter(Clone)/cubeTOP").GetComponent<HingeJoint>());
			Assert.Equal(70, UnityEngine.Object.FindObjectsOfType(typeof(Piston)).Length);
			// the drop ship came back past the start and dropped its cargo by parachute
			Assert.NotNull(GameObject.Find("parachute(Clone)"));

			// the truck sets off the rest; an immigrant does not
			Do("send OnTriggerEnter /Level/birds(Clone) /allImmigrants/Immigrant0");
			// The first bird stays still, because only the truck starts the birds.
			Assert.False(GameObject.Find("birds(Clone)/bird0").GetComponent<SheetSingleAnimation>().isEnabled);
			foreach (string prop in new[] { "elevator", "birds", "squirrel", "jumpPlatform" }) Do("send OnTriggerEnter /Level/" + prop + "(Clone) /Car");
			Do("wait 3.5");
			// 3.5 s after the truck's trigger the elevator platform is at y 8 and the jump
			// platform at y 5, compared to the nearest whole number.
			Assert.Equal(8f, GameObject.Find("elevator(Clone)/platform").transform.position.y, 0);
			Assert.Equal(5f, GameObject.Find("jumpPlatform(Clone)/platform").transform.position.y, 0);
			Assert.False(GameObject.Find("birds(Clone)/bird0").renderer.enabled);
			Assert.False(GameObject.Find("squirrel(Clone)/squirrel").renderer.enabled);
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void TutorialBubblesPauseUntilSpace()
		{
			Launch();
			Play();
			// no countdown in the tutorial
			Assert.True(GameInput.singleton.inputEnabled);
			Do("send OnTriggerEnter /Level/tutorialSign1(Clone) /Car");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameObject.Find("tutorialSign1(Clone)/bubble").GetComponent<TutorialBubble>().bubblePopped);
			Assert.Equal("Press Space Bar to continue...", GameObject.Find("tutorialSign1(Clone)/pressSpace").GetComponent<TextMesh>().text);
			// Space closes it only once it has been up for 0.8 s
			Do("key Space");
			Assert.Equal(0f, Time.timeScale);
			// Game time stands still at a time scale of 0, so the 0.8 s is slept in real time
			// before one more step.
			System.Threading.Thread.Sleep(800);
			Player.Game.Run(0.1f);
			GameObject keys = GameObject.Find("tutorialSign1(Clone)/keysBubble");
			// After the 0.8 s the keys bubble is shown; the next Space resumes time and
			// deactivates it.
			Assert.True(keys.renderer.enabled);
			Do("key Space");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(keys.active);

			Do(Flag);
			// Finishing the tutorial marks it completed and gives one point.
			Until(() => PlayerPrefs.GetInt("tutorialCompleted") == 1);
			Assert.Equal(1, PlayerPrefs.GetInt("playerPoints"));
			Assert.Empty(Host.Errors);
		}

		// a tutorial step's words, shown
		static bool Says(string words)
		{
			// True while any TextMesh in the scene shows exactly these words with its renderer on;
			// hidden text does not count.
			return UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Any(t => ((TextMesh)t).text == words && ((TextMesh)t).renderer.enabled);
		}

		[Fact]
		public void AfterTheFirstTutorialRunOwlbertTakesTheLevelSelectThroughItsSteps()
		{
			Launch();
			Play();
			Do(Flag);
			Until(() => Says("Pick a level from the list."));
			// While Owlbert talks the level list takes no input; input comes back once the last
			// step is done and levelSelectTutorialShown is stored.
			Assert.False(GUIController.sharedInstance.LevelSelectInputEnabled);
			// the last step has no pop-in of its own (a step may have none)
			LevelSelect_Tutorial tutorial = (LevelSelect_Tutorial)UnityEngine.Object.FindObjectOfType(typeof(LevelSelect_Tutorial));
			tutorial.tutorialSteps[tutorial.tutorialSteps.Length - 1].owlbertPopIn = null;
			// a tap moves on once a step is told
			Do("wait 2", "tap");
			Until(() => Says("Play it to earn medals: they unlock more levels."));
			Assert.False(Says("Pick a level from the list."));
			Do("wait 2", "tap");
			Until(() => PlayerPrefs.GetInt("levelSelectTutorialShown") == 1);
			Assert.True(GUIController.sharedInstance.LevelSelectInputEnabled);
			Assert.Empty(Host.Errors);
		}
	}
}
