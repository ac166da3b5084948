/*
 * Plays music as a run of short clips, each scheduled on the audio DSP clock so that one starts
 * exactly when the previous one ends. MusicManager owns two alternating AudioSources and picks
 * songs by name. From the manager's Update, each MusicManagerSong schedules its next chunk shortly
 * before the current one ends. A TrackLevel loads its chunk clips from Resources and chooses which
 * one comes next. Volume eases down toward a goal set by the enabled, muted and quiet flags, and
 * rises to that goal at once.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using HeavyDutyInspector;
using ExtensionMethods;

public class MusicManager : MonoBehaviour
{
	// A sythesis of two Unity audio schedule examples:
	//  http://wiki.unity3d.com/index.php?title=AudioScheduling
	//  http://unity3d.com/learn/tutorials/modules/beginner/audio/playscheduled 
	//
	// Song chunks are scheduled to play gaplessly.
	
	
	[SerializeField]
	List<MusicManagerSong> m_songs;
	
	[NonSerialized]
	MusicManagerSong m_currentSong;

	/// <summary>
	/// Two AudioSources used in turn: while one finishes its chunk, the other holds the next chunk,
	/// scheduled to start at the end of the first. flip, always 0 or 1, selects the current one.
	/// </summary>
	public class SourceSwitched
	{
		int flip;
		AudioSource[] 	m_sources = new AudioSource[2];
		
		public void Init(GameObject parent)
		{
			for(int i = 0; i < 2; ++i)
			{
				m_sources[i] = parent.AddComponent<AudioSource>();
				// Sources start silent; MusicManagerSong.UpdateSong sets the real volume on the
				// current source each frame.
				m_sources[i].volume = 0;
			}
		}
		
		public AudioSource GetCurrent()
		{
			return m_sources[flip];
		}
		
		public void Switch()
		{
			flip = 1 - flip;
		}

		internal void StopCurrent()
		{
			GetCurrent().Stop();
		}

		internal void SetVolume(float volume)
		{
			m_sources[0].volume = volume;
			m_sources[1].volume = volume;
		}
	}
	
	SourceSwitched 	m_source = new SourceSwitched();
	
	public float Volume {get {return m_volumeCurrent;} }

	public bool Quiet {get {return m_quiet;} set{m_quiet = value;} }
	public bool Mute {get {return m_muted;} set{m_muted = value;} }

	void Awake()
	{
		Init();
	}
	
	void Init()
	{
		m_source.Init(gameObject);
		
		foreach(MusicManagerSong song in m_songs)
		{
			song.Init(this);
		}
		// if this is unset then we will get 0...
		MusicEnabled = Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC) > 0;
	}
	
	public int GetCurrentLevel()
	{
		if (m_currentSong != null)
		{
			return m_currentSong.CurrentLevel;
		}
		return 0;
	}
	
	/// <summary>
	/// Stops the current source, then the other one, so a chunk already scheduled on the second
	/// source is stopped too.
	/// </summary>
	public void StopMusic()
	{
		m_source.StopCurrent();
		m_source.Switch();
		
		m_source.StopCurrent();
		m_currentSong = null;
	}


	public string SongPlayed
	{
		get { return m_songPlayed; }
	}
	string m_songPlayed;

	/// <summary>
	/// Stores the requested name before it is resolved, so SongPlayed returns the token "songMain"
	/// or "songAmbient" rather than the theme's song name. Asking for the song already playing
	/// changes nothing. A different name stops the current song and starts the match from m_songs.
	/// A name with no match leaves no song playing.
	/// </summary>
	public void PlayMusic(string song)
	{
		m_songPlayed = song;
		//Resolve theme music tokens.
		if (song == "songMain")
		{
			song = Game.Inventory.CurrentTheme.GetMusicMain();
		}
		else if (song == "songAmbient"){
			song = Game.Inventory.CurrentTheme.GetMusicAmbient();
		}

		if (m_currentSong != null && song!= m_currentSong.name)
		{
			StopMusic();
		}
		
		if (m_currentSong == null)
		{
			for (int i = 0; i < m_songs.Count; ++i)
			{
				if (m_songs[i].name == song)
				{
					m_currentSong = m_songs[i];
					m_currentSong.Play();
				}
			}
		}
	}
	
	float m_volumeCurrent;
	float m_volumeQuiet = 0.1f;
	float m_volumeNormal = 0.80f;
	
	public bool MusicEnabled 
	{ 
		get { return m_enabled; }
		set 
		{
			m_enabled = value;

			Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC, (!m_enabled) ? 0 : 1);
		}
	}
	bool m_enabled;

	bool m_muted = false;

	public bool IsPlaying
	{
		get { return m_currentSong != null; }
	}

	bool m_quiet = false;

	void Update()
	{
		if(m_currentSong != null)
		{
			m_currentSong.UpdateSong();
			
			// for gradual volume changes, initially
			// our m_volume stay at the max
			bool gameMusicOff = (!m_enabled || m_muted);
			// Example: with quiet set and the volume at 0.8, each frame multiplies it by 0.9
			// (0.72, 0.648, ...) until it drops below 0.1 after 20 frames; the next frame sets it
			// to exactly 0.1. Going from 0.8 to 0 takes 42 frames to fall below 0.01, and then the
			// volume snaps to 0.
			float goal = (gameMusicOff) ?  0.0f : ((m_quiet) ? m_volumeQuiet : m_volumeNormal);

			if (m_volumeCurrent > goal)
			{
				m_volumeCurrent *= 0.9f;

				if (m_volumeCurrent < 0.01f)
				{
					m_volumeCurrent = 0;
				}
			}
			else if (m_volumeCurrent < goal)
			{
				//now that we are at the max we will
				// keep the same so no gradual change
				m_volumeCurrent = goal;
			}
		}
	}
	
	public void SwitchLevel(int level)
	{
		if (m_currentSong != null)
		{
			if (level!= m_currentSong.CurrentLevel)
			{	
				m_currentSong.SwitchLevel(level);
			}
		}
	}
	
	/// <summary>
	/// Only acts when music is enabled; the volume is set to 0 so playback after unmuting starts
	/// from silence.
	/// </summary>
	public void RecordingMute()
	{
		if(MusicEnabled)
		{
			m_muted = true;
			
			StopMusic();
			m_volumeCurrent = 0;
		}
	}
	
	public void RecordingUnmute()
	{
		// Restarts with the ambient token; the volume reset to 0 is raised to the goal on the next
		// Update, since increases are not eased.
		if(MusicEnabled)
		{
			m_muted = false;
			PlayMusic("songAmbient");
			m_volumeCurrent = 0;
		}
	}

	internal MusicManager.SourceSwitched GetSource()
	{
		return m_source;
	}

	internal string GetSong()
	{
		if (m_currentSong.NotNull())
		{
			return m_currentSong.name;
		}
		return null;
	}
}

/// <summary>
/// One intensity level of a song: an ordered list of chunk names, the clips loaded for them, and
/// the position of the chunk picked last.
/// </summary>
[System.Serializable]
public class TrackLevel
{
	[SerializeField]
	string m_name;
	
	[System.NonSerialized]
	List<AudioClip> m_clips = new List<AudioClip>();

	[SerializeField]
	List<string> m_chunks;
	
	/// <summary>
	/// Maps each playable entry of m_chunks to an index in m_clips, so a name listed twice plays
	/// the same loaded clip twice.
	/// </summary>
	[System.NonSerialized]
	List<int> m_ordering = new List<int>();

	int m_chunkPosition;
	public int ChunkPosition
	{
		get {return m_chunkPosition;}
	}

	/// <summary>
	/// A non-null startingChunk sets the position; CHUNK_POSITION_RANDOM picks one from 0 up to the
	/// chunk count. A null startingChunk advances to the next chunk. The position is then passed
	/// through Wrap with the ordering count before the clip is looked up. Returns null when no
	/// chunk loaded.
	/// </summary>
	public AudioClip PickChunk(int? startingChunk)
	{
		if (m_ordering.Count > 0)
		{
			if(startingChunk!=null)
			{
				if (startingChunk.Value == MusicManagerSong.CHUNK_POSITION_RANDOM)
				{
					m_chunkPosition = UnityEngine.Random.Range(  0, m_chunks.Count);
				}
				else
				{
					m_chunkPosition = startingChunk.Value;
				}
			}
			else
			{
				++m_chunkPosition;
			}

			m_chunkPosition =  m_chunkPosition.Wrap(0, m_ordering.Count);

			AudioClip clip = m_clips[m_ordering[m_chunkPosition]];
			return clip;
		}
		return null;
	}

	/// <summary>
	/// Example: chunks ["a","b","a"] load clips a and b and give the ordering [0,1,0]. Duplicates
	/// are matched against the loaded clip's name. A chunk whose clip fails to load is logged and
	/// left out of the ordering.
	/// </summary>
	public void Init(StringBuilder m_pathBuild, string m_basePath)
	{
		// A second call logs an error and still appends to the existing lists.
		if(m_clips.Count != 0)
		{
			Debug.LogError("Initing track level twice!");
		}

		for(int i = 0; i < m_chunks.Count; ++i)
		{
			bool insert = true;
			int f = 0;
			for (; f < m_clips.Count; ++f) 
			{
				if(m_chunks[i] == m_clips[f].name)
				{
					insert = false;
					break;
				}
			}

			if(insert)
			{
				m_pathBuild.Length = 0; //clears the stringbuilder
				m_pathBuild.Append(m_basePath);
				m_pathBuild.Append(m_chunks[i]);

				AudioClip clip = Resources.Load(m_pathBuild.ToString()) as AudioClip;
				
				if(clip != null)
				{
					m_clips.Add(clip);
					m_ordering.Add(m_clips.Count - 1);
				}
				else
				{
					Debug.LogError("Song Init: missing chunk " + m_pathBuild.ToString());
				}
			}
			else
			{
				m_ordering.Add(f);
			}
		}

		m_chunkPosition = 0;
		if (m_ordering.Count == 0)
		{
			Debug.LogError("Song Init: level " + m_name + " has no valid chunks. Unplayable");
		}
	}
}

public class MusicManagerSong : MonoBehaviour
{
	[SerializeField]
	public float bpm = 120;

	[SerializeField]
	[ReorderableList(true)]
	List<TrackLevel> m_trackLevels;
	
	[SerializeField]
	string m_basePath;
	
	[SerializeField]
	float m_baseVolume = 1.0f;
	
	int m_currentLevel;
	
	/// <summary>
	/// Chunk position for the next pick; null means continue from the level's own position. It is
	/// cleared after each use.
	/// </summary>
	int? m_forceChunkPosition;
	
	public enum ReplayBehaviourType
	{
		SONG_POSITION,
		TRACK_POSITION,
		RANDOM,
		START,
	}

	[SerializeField]
	ReplayBehaviourType m_resumeBehaviour;
	
	/// <summary>
	/// Position of the chunk scheduled last; SONG_POSITION resumes from it on the next Play.
	/// </summary>
	int m_lastPlayedPosition;
	public const int CHUNK_POSITION_RANDOM = -1;
	
	/// <summary>
	/// DSP time at which the chunk after the one scheduled last must start.
	/// </summary>
	double m_nextChunkTime;
	
	const double IMMEDIATE_SWITCH_PERIOD = 0.1;
	const float PRELOAD_TIME = 0.75f; // 750ms old chunk is playing when new chunk starts loading
	
	MusicManager m_manager;

	internal void Init(MusicManager manager)
	{
		m_manager = manager;
		
		StringBuilder pathBuild = new StringBuilder(64);
		for (int i = 0; i < m_trackLevels.Count; ++i)
		{
			m_trackLevels[i].Init(pathBuild, m_basePath);
		}
		
		m_lastPlayedPosition = 0;
	}
	
	/// <summary>
	/// Flips to the other source before assigning the clip, so the chunk still playing is left
	/// alone while the new one waits for its start time. The start time then moves on by the clip's
	/// length; for example, 88200 samples at 44100 Hz adds 2 seconds.
	/// </summary>
	internal void NextChunk(double scheduledTime)
	{
		if (m_trackLevels.Count > 0)
		{
			MusicManager.SourceSwitched source = m_manager.GetSource();
			
			source.Switch();
			
			TrackLevel level = m_trackLevels[m_trackLevels.ClampRange(m_currentLevel)];
			
			AudioClip clip = level.PickChunk(m_forceChunkPosition);
			m_forceChunkPosition = null;
			
			source.GetCurrent().clip = clip;
			source.GetCurrent().PlayScheduled(scheduledTime);
			
			m_nextChunkTime += clip.samples / (double)clip.frequency;
			m_lastPlayedPosition = level.ChunkPosition;
		}
	}
	
	/// <summary>
	/// The level index goes through ClampRange before it is used.
	/// </summary>
	internal void SwitchLevel(int t)
	{
		if (m_trackLevels.Count > 0)
		{
			t = m_trackLevels.ClampRange(t);
			
			m_forceChunkPosition = null;
			// if we are entering a higher level (higher is later in our list)
			// then play the next chunk after the current one has finished
			if(m_currentLevel != t)
			{
				// previously we played a random chunk, now we want the next one
				m_forceChunkPosition = m_trackLevels[m_currentLevel].ChunkPosition + 1;//rain chunk 3 battle seemless
				m_currentLevel = t;
			}
			
		}
	}

	public int CurrentLevel
	{
		get {return m_currentLevel;}
	}

	/// <summary>
	/// Called from MusicManager.Update. Sets the current source's volume to the base volume times
	/// the manager's volume. Once the DSP clock is within PRELOAD_TIME of the next start time, it
	/// schedules that chunk; nothing is scheduled while a rewarded video is showing.
	/// </summary>
	internal void UpdateSong()
	{
		double time = AudioSettings.dspTime;
		
		MusicManager.SourceSwitched source = m_manager.GetSource();
		source.GetCurrent().volume = m_baseVolume * m_manager.Volume;
		if(time + PRELOAD_TIME > m_nextChunkTime)
		{
			if(!Game.AdManager.IsShowingRewardedVideo())
			{
				NextChunk(m_nextChunkTime);
			}
		}
	}

	/// <summary>
	/// Always starts at level 0, 0.1 seconds from now. m_resumeBehaviour picks the first chunk: the
	/// position played last, the level's stored position plus one, a random one, or the first.
	/// </summary>
	internal void Play()
	{
		m_currentLevel = 0;
		m_nextChunkTime = AudioSettings.dspTime + 0.10;
		m_forceChunkPosition = null;
		
		switch(m_resumeBehaviour)
		{
			case ReplayBehaviourType.SONG_POSITION:
			{
				m_forceChunkPosition = m_lastPlayedPosition;
				break;
			}
			case ReplayBehaviourType.TRACK_POSITION:
			{
				m_forceChunkPosition = null;
				break;
			}
			case ReplayBehaviourType.RANDOM:
			{
				m_forceChunkPosition = CHUNK_POSITION_RANDOM;
				break;
			}
			case ReplayBehaviourType.START:
			{
				m_forceChunkPosition = 0;
				break;
			}
		}

		 // start immediately 
		NextChunk(m_nextChunkTime);
	}
}
