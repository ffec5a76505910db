/*
 * Pools AudioSources, each on its own GameObject that is kept across scene loads. Play reuses the
 * first source that is not playing and creates another when all are busy, so the pool grows but
 * never shrinks. Awake keeps one instance and prewarms initialObjectCount sources. After each
 * scene load, clips are cleared and volume and pitch are reset to 1.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

	private List<AudioSource> audioSources;
	
	/// <summary>
	/// The LINQ query is deferred, so each read re-checks isPlaying across the current list,
	/// including sources added later.
	/// </summary>
	private AudioSource NextFree{
		get{
			if(freeAudioSourceQuery == null)
			{
				freeAudioSourceQuery = audioSources.Where(item => !item.isPlaying);
			}
			
			AudioSource nextFree = freeAudioSourceQuery.FirstOrDefault();
			if (nextFree == null){
				nextFree = CreateAudioSource();
			}
			return nextFree;
		}
	}
	
	public int initialObjectCount;
	
	
	static AudioManager singleton;
	
	IEnumerable<AudioSource> freeAudioSourceQuery;
	
	/// <summary>
	/// Finds or creates the instance on demand. A created one has initialObjectCount 0, so its pool
	/// starts empty.
	/// </summary>
	public static AudioManager Singleton{
		get{
			if (singleton == null){
				singleton = FindObjectOfType(typeof(AudioManager)) as AudioManager;
				if (singleton == null){
					GameObject go = new GameObject("AudioManager");
					singleton = go.AddComponent<AudioManager>();
					return singleton;
				}
				else{
					return singleton;
				}
			}
			else{
				return singleton;	
			}
		}
	}
	
	void Awake()
	{
		if(singleton == null)//Singleton destroy script
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}else if(singleton != this)
		{
			// Only the duplicate component is removed, not its GameObject, and it returns before
			// building a pool.
			Destroy(this);
			return;
		}
		
		
		
		audioSources = new List<AudioSource>(initialObjectCount);
		for (int i = 0; i < initialObjectCount; i++){
			CreateAudioSource();

		}
	}
	
	void OnLevelWasLoaded(int levelIdx) {
		foreach (AudioSource audioSrc in audioSources) {
			audioSrc.clip = null;
			audioSrc.volume = 1f;
			audioSrc.pitch = 1f;
		}
	}

	void OnDestroy()
	{
		if(singleton == this)//Singleton destroy script
		{
			singleton = null;
		}
	}
	
	AudioSource CreateAudioSource(){
		GameObject newAudioGO = new GameObject("audioSrc");
		DontDestroyOnLoad(newAudioGO);
		AudioSource newAudioSource = newAudioGO.AddComponent<AudioSource>();
		
		newAudioSource.playOnAwake = false;
		newAudioSource.loop = false;
		
		audioSources.Add(newAudioSource);
		
		return newAudioSource;
	}
	
	public AudioSource Play(AudioClip clip){
		return Play(clip, false, 1f, 1f);
	}
	
	public AudioSource Play(AudioClip clip, float volume){
		return Play(clip, false, volume, 1f);
	}
	
	public AudioSource Play(AudioClip clip, float volume, float pitch){
		return Play(clip, false, volume, pitch);
	}
		
	/// <summary>
	/// A looping source keeps isPlaying true, so NextFree skips it until it is stopped.
	/// </summary>
	public AudioSource Play(AudioClip clip, bool loop, float volume, float pitch){
		AudioSource audioSource = NextFree;
		
		audioSource.clip = clip;
		audioSource.loop = loop;
		audioSource.volume = volume;
		audioSource.pitch = pitch;
		
		audioSource.Play();
		
		return audioSource;
	}
}
