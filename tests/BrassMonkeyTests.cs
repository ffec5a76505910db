using BrassMonkey;
using BrassMonkey.Devices;
using BrassMonkey.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Brass Monkey, a phone as the controller: a phone stand-in (BrassMonkey.Phones) announces itself, is picked in the
	// device picker and sends strings on the game's string channel (4); the game's strings reach it.
	public class BrassMonkeyTests : Launched, System.IDisposable
	{
		// the SDK as a new process has it, before and after each test
		public BrassMonkeyTests()
		{
			Phones.Reset();
		}

		/// <summary>
		/// new hides Launched.Dispose; because this class lists IDisposable again, disposing
		/// through the interface calls this one, so it must call base.Dispose itself to give
		/// Host.Out back.
		/// </summary>
		public new void Dispose()
		{
			// Reset before the base's Dispose, so the SDK is back at its start before the next
			// test launches.
			Phones.Reset();
			base.Dispose();
		}

		static BrassMonkeyWebDetection Detection
		{
			get { return BrassMonkeyWebDetection.instance; }
		}

		static Material Icon
		{
			get { return GameObject.Find("StartScreen/BMIcon").renderer.sharedMaterial; }
		}

		static void Say(TouchDevice phone, string text)
		{
			// After the string is sent, run the game on so its effect is in place before the next
			// assertion.
			Phones.SendString(phone, 4, text);
			Player.Game.Run(Player.Game.Settle);
		}

		static void Until(System.Func<bool> done)
		{
			// Polls in 0.1 s game steps for at most 20 s of wall-clock time and returns without
			// failing when time runs out; the assertion after it is what fails.
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < 20) Player.Game.Run(0.1f);
		}

		static TouchDevice Connect(string name)
		{
			// Use Device takes the phone the picker has selected; callers connect when no other
			// phone is listed.
			TouchDevice phone = Phones.MakeAvailable(name);
			Do("click Use Device");
			return phone;
		}

		[Fact]
		public void APhoneDrivesTheMenu()
		{
			Launch();
			Assert.Same(Detection.bmLogoMat, Icon);
			TouchDevice bob = Phones.MakeAvailable("Bob");
			// One step lets the announcement reach the picker, which lists the name indented by
			// two spaces (Shows matches a whole screen line).
			Player.Game.Run(0.1f);
			Assert.True(Shows("  Bob"));
			Assert.Same(Detection.bmLogoWithDeviceMat, Icon);
			Do("click Use Device");
			// Using a device closes the picker.
			Assert.Empty(Host.Screen);
			Assert.Same(Detection.bmLogoWithConnectionMat, Icon);
			Say(bob, "selectlevel");
			Assert.Equal(30f, CameraX);
			Say(bob, "nextlevel");
			Assert.Equal("Take It Easy", Select.SelectedLevelName);
			Say(bob, "previouslevel");
			Assert.Equal("Tutorial", Select.SelectedLevelName);
			Say(bob, "backtomenu");
			Assert.Equal(0f, CameraX);
			// an unknown string does nothing
			Say(bob, "jump");
			Assert.Equal(0f, CameraX);
			// The game tells the phone each screen it enters; nextlevel, previouslevel and the
			// unknown string send nothing.
			Assert.Equal(new[] { "LevelSelect", "Menu" }, Phones.Received(bob));
			Assert.Empty(Host.Errors);
		}

		[Fact]
		public void APhoneDrivesTheGame()
		{
			Launch();
			TouchDevice bob = Connect("Bob");
			Say(bob, "selectlevel");
			Say(bob, "nextlevel");
			Say(bob, "play");
			Until(() => Application.loadedLevelName == "GameLevel");
			Assert.Equal("Take It Easy", GameController.levelObj.Name);
			// 3.5 s takes the run past the countdown, so input is taken.
			Player.Game.Run(3.5f);
			// "1" is the gas: BMAcceleration goes to 1.
			Say(bob, "1");
			Assert.Equal(1, GameInput.singleton.BMAcceleration);
			Say(bob, "pausegame");
			Assert.Equal(0f, Time.timeScale);
			Say(bob, "resume");
			Assert.Equal(1f, Time.timeScale);
			int fired = 0;
			Detection.PowerupEvent += () => fired++;
			Say(bob, "powerup");
			Assert.Equal(1, fired);
			GameController first = GameController.singleton;
			Say(bob, "restart");
			Assert.NotSame(first, GameController.singleton);
			Say(bob, "backtomenu");
			Until(() => Application.loadedLevelName == "MainMenu");
			// LevelSelect, then Game on play, Pause, Game on resume, Game again on restart, Menu;
			// nextlevel and powerup send nothing.
			Assert.Equal(new[] { "LevelSelect", "Game", "Pause", "Game", "Game", "Menu" }, Phones.Received(bob));
			Assert.Empty(Host.Errors);
		}

		// a phone that quits mid-run lets go of the gas
		[Fact]
		public void APhoneThatQuitsReleasesControl()
		{
			Launch();
			TouchDevice bob = Connect("Bob");
			Say(bob, "play");
			Until(() => Application.loadedLevelName == "GameLevel");
			Player.Game.Run(3.5f);
			Say(bob, "1");
			Phones.Disconnect(bob);
			Assert.Null(BrassMonkeyWebDetection.iphone);
			// Losing the phone drops its gas back to 0.
			Assert.Equal(0, GameInput.singleton.BMAcceleration);
		}

		[Fact]
		public void TheIconOpensThePickerTheKeyboardPlaysOnAndAReleasedPhoneIsReset()
		{
			Launch();
			Do("BMIcon");
			Assert.StartsWith("NO DEVICES AVAILABLE*", Host.Screen[0]);
			// the menu waits while the picker is up
			Do("startgame");
			Assert.Equal(0f, CameraX);
			Do("click Use Keyboard", "startgame");
			Assert.Equal(30f, CameraX);

			// a second phone comes while the first controls: the keyboard is chosen, the first is released
			TouchDevice bob = Connect("Bob");
			Phones.MakeAvailable("Ann");
			Player.Game.Run(0.1f);
			Assert.True(Shows("  Ann"));
			Do("click Use Keyboard");
			// Choosing the keyboard while Bob controls disconnects Bob.
			Assert.Equal(ConnectionState.DISCONNECTED, bob.GetConnectionState());
			Say(bob, "backtomenu");
			// The released phone's strings are ignored: the camera stays at the level select.
			Assert.Equal(30f, CameraX);
			// the icon opens the picker again once the release is done (1.5 s)
			Do("BMIcon");
			Assert.Empty(Host.Screen);
			Do("wait 0.5", "BMIcon");
			Assert.True(Shows("  Ann"));
		}

		// another copy of the game holds the server's port (the discovery service's listen port, 9051)
		[Fact]
		public void ReconnectAfterThePortWasTaken()
		{
			// Taken before Launch, so the game's server cannot bind it.
			System.Net.Sockets.TcpListener other = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 9051);
			other.Start();
			try
			{
				Launch();
				Assert.Same(Detection.bmLogoErrorMat, Icon);
				Do("BMIcon");
				Assert.True(Shows("FATAL ERROR"));
				Assert.True(Shows("This connection is already bound.\n  Make sure only one instance of the game\n is running or try and\n restart your browser."));
				// still taken: the new try fails too
				Do("click Reconnect", "wait 5");
				Assert.Empty(Host.Screen);
			}
			finally
			{
				// Stopped in finally, so a failed assertion does not leave the port held for the
				// tests that follow in this process.
				other.Stop();
			}

			// The reconnect takes between 4 and 5 s: still connecting at 4, done at 5.
			Do("BMIcon", "click Reconnect", "wait 4");
			Assert.True(Shows("Establishing Connection"));
			Do("wait 1");
			Assert.False(Shows("Establishing Connection"));
			Assert.Same(Detection.bmLogoMat, Icon);
			TouchDevice bob = Connect("Bob");
			Say(bob, "selectlevel");
			Assert.Equal(30f, CameraX);
		}

		// The phone's app is the game's BrassMonkeyController scene; on iOS its native plugin connects it, which opens the
		// scene. Here the scene opens as the connection would open it, and runs without the plugin.
		[Fact]
		public void TheControllerAppRunsWithoutItsPlugin()
		{
			Launch();
			Application.LoadLevel("BrassMonkeyController");
			Player.Game.Run(Player.Game.Settle);
			Assert.Equal(30f, CameraX);
			// its buttons' strings go to the plugin, which is not here: the app stays on its first screen
			Do("selectlevel", "play", "pausegame", "jump");
			Assert.Equal("BrassMonkeyController", Application.loadedLevelName);
			Assert.Equal(30f, CameraX);
			Assert.Empty(Host.Errors);
			Do("gotomainmenu");
			// The one button string the scene handles itself.
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		[Fact]
		public void PickingAnotherPhoneHandsItControl()
		{
			Launch();
			TouchDevice bob = Connect("Bob");
			TouchDevice ann = Phones.MakeAvailable("Ann");
			Player.Game.Run(0.1f);
			// "click" plus Ann's picker line with its two leading spaces; 2 s is more than the 1.5
			// s release.
			Do("click   Ann", "click Use Device", "wait 2");
			Assert.Equal(ConnectionState.DISCONNECTED, bob.GetConnectionState());
			// Bob's release, done meanwhile, leaves Ann in control
			Assert.Same(ann, BrassMonkeyWebDetection.iphone);
			Do("BMIcon");
			Assert.Empty(Host.Screen);
			Say(ann, "selectlevel");
			Assert.Equal(30f, CameraX);
		}

		[Fact]
		public void BackInTheMainMenuThePhoneStillControls()
		{
			Launch();
			TouchDevice bob = Connect("Bob");
			Application.LoadLevel("MainMenu");
			Player.Game.Run(Player.Game.Settle);
			Assert.Equal(new[] { "Menu" }, Phones.Received(bob));
			Say(bob, "selectlevel");
			Assert.Equal(30f, CameraX);
			Phones.Disconnect(bob);
			Do("wait 1.5", "BMIcon");
			Assert.StartsWith("NO DEVICES AVAILABLE*", Host.Screen[0]);
		}
	}
}
