using UnityEngine;
using System.Collections.Generic;

public class AudioQueue : MonoBehaviour 
{
	public AudioSource source;
	
	//you can add clips to this anytime you want, it will play as soon as the current ones are done
	List<AudioClip> queue = new List<AudioClip>();
	
	//due to the singleton pattern, all events can access the "audioQueue" variable and add to the queue;
	public static AudioQueue singleton;
	
	void Awake()
	{
		singleton = this; 
		// If no source is assigned, it falls back to the AudioSource on this GameObject.
		if (source == null) source = audio;
	}
	
	public void AddAudio(AudioClip clip)
	{
		queue.Add(clip);
	}
	
	void Update()
	{
		if (queue.Count > 0)
		{
			// Clips play first in, first out. The next clip starts only after the current one
			// stops.
			if (!source.isPlaying)
			{
				source.clip = queue[0];
				source.Play();
				queue.RemoveAt(0);
			}
		}
	}
}
