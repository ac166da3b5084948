using UnityEngine;

[RequireComponent(typeof(AudioSource))]

public class MusicSchedule : MonoBehaviour
{
	// A sythesis of two Unity audio schedule examples:
	//  http://wiki.unity3d.com/index.php?title=AudioScheduling
	//  http://unity3d.com/learn/tutorials/modules/beginner/audio/playscheduled 
	//
	// Song chunks are scheduled to play gaplessly.
	// Use SwitchTrack() instead of audioSource.Play()
	// because multiple seemless audio scheduling
	// for the same gameobject is hard to get working.

	public float bpm = 120.0f;
	public int   beatsPerChunk = 8;
	public AudioClip[] clips = new AudioClip[2];
	
	double nextEventTime;
	int flip;
	bool running = false;
	
	int track = 0;
	int chunk = 0;

	AudioSource[] chunkSource = new AudioSource[2];

	void Start()
	{
		for(int i = 0; i < 2; i++)
		{
			GameObject p = new GameObject("Player");
			p.transform.parent = this.gameObject.transform;
			chunkSource[i] = p.AddComponent<AudioSource>();
		}

		chunkSource[0].clip = Resources.Load ("Game/Music/Resources/Main/chunk00") as AudioClip;
		chunkSource[1].clip = Resources.Load ("Game/Music/Resources/Main/chunk01") as AudioClip;
	}

	//Only a manager should call - PlayMusic
	public void PlayMusic()
	{
		if ( running == false )
		{
			// The first chunk is scheduled one second ahead.
			nextEventTime = AudioSettings.dspTime + 1.0f;
			running = true;
		}
	}
	
	void Update()
	{
		if ( running == false )
			return;
		
		double time = AudioSettings.dspTime;

		// Each chunk is scheduled a second before its start, alternating between the two sources.
		if (time + 1.0f > nextEventTime)
		{	
			chunkSource[flip].clip = Resources.Load ("Game/Music/Resources/Main/chunk" + track + chunk) as AudioClip;
			chunkSource[flip].PlayScheduled(nextEventTime);
			Debug.Log("Scheduled chunk" + track + chunk + " to start at time " + nextEventTime);
			
			// Chunk length comes from tempo, so 120 bpm with 8 beats gives 60 / 120 * 8 = 4 s.
			nextEventTime += 60.0f / bpm * beatsPerChunk;

			flip = 1 - flip;
			
			// Chunks cycle 0 to 5. The path joins track and chunk digits, so track 2 chunk 3 loads
			// "chunk23".
			chunk++;
			if ( chunk > 5 )
				chunk = 0;
		}
	}
	
	public void SwitchTrack(int t)
	{
		// A new track takes effect at the next scheduled chunk.
		if(t<4)
		{
			track = t;
		}
		else
		{
			Debug.Log("Invalid track selection! Please select a value between 0 and 3");
			return;
		}
	}

}
