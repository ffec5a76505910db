using UnityEngine;
using Xunit;

namespace Tests
{
	public class LoaderTests : Fresh
	{
		// LoaderSceneManager: its coroutines pop the sound at 0.6 s, stop the particles
		// at 1.5 s and ask for the main menu 1 s later, which opens at the end of that frame.
		[Fact]
		public void CoroutinesRunInGameTime()
		{
			// At 0.5 s the sound has not popped; by 0.7 s it has.
			Host.LoadScene("Loader");
			LoaderSceneManager loader = (LoaderSceneManager)Object.FindObjectOfType(typeof(LoaderSceneManager));
			bool asked = false;
			loader.LoadingMainMenuEvent += () => asked = true;

			Player.Game.Run(0.5f);
			Assert.False(loader.audio.isPlaying);
			Player.Game.Run(0.2f);
			Assert.True(loader.audio.isPlaying);
			Assert.True(loader.emitter.emit);
			// At 1.6 s the particles have stopped, since they stop at 1.5 s.
			Player.Game.Run(0.9f);
			Assert.False(loader.emitter.emit);
			// At 2.5 s the 1 s wait is over, but the ask is not yet seen. The next 0.2 s lets it
			// and the scene switch through.
			Player.Game.Run(0.9f);
			Assert.False(asked);
			Player.Game.Run(0.2f);
			Assert.True(asked);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}
	}
}
