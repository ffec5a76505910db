// The Loader scene: the launch counter and first-run prefs, then the main menu.
using UnityEngine;

namespace Player
{
	internal static class LoaderScene
	{
		public static void Build()
		{
			Scene.Root("Main Camera", typeof(Camera)).tag = "MainCamera";
			GameObject loader = Scene.Root("Loader", typeof(AudioSource), typeof(LoaderSceneManager), typeof(FirstLoad));
			AudioSource pop = loader.GetComponent<AudioSource>();
			pop.clip = new AudioClip("pop", 1f);
			pop.playOnAwake = false;
			loader.GetComponent<LoaderSceneManager>().emitter = Scene.Child(loader, "Particles", typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
		}
	}
}
