/*
 * Plays one looping music clip at a time from Resources through this GameObject's AudioSource, and
 * unloads the previous clip when a different path is requested. The mute flag is stored in
 * PlayerPrefs and restored in Start, and while muted PlayMusic does nothing. _volume keeps the
 * chosen level so unmuting can restore it. Instance points to the most recently constructed
 * object.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {
	public string resourcePrefix = "Audio/";
	
	AudioClip _currentMusicClip;
	
	bool _isMuted = false;
	string _currentMusicPath = string.Empty;
	float _volume = 1;
	
	public float volume 
	{
		get {return AudioListener.volume;}
		set {
			_volume = value;
			// Muting keeps _volume and sets the global listener to 0; that volume is restored when
			// unmuted.
			if(_isMuted) AudioListener.volume = 0;
			else AudioListener.volume = _volume;
		}
	}

	public bool isMuted 
	{
		get {return gameObject.audio.volume == 0;}
		set 
		{
			_isMuted = value;
			PlayerPrefs.SetInt("MusicManager_IsMusicMuted",_isMuted ? 1 : 0);
			if(_isMuted)
			{
				gameObject.audio.Pause();
				gameObject.audio.volume = 0;
			}
			else
			{
				gameObject.audio.Play();
				gameObject.audio.volume = _volume;
				AudioListener.volume = _volume;
			}
		}
	}

	public string InGameMusic
	{
		get
		{
			return "Tales_of_Adventures_and_Epic_Battles__90s_Flowing";
		}
	}

	public string MenuMusic
	{
		get
		{
			return "Dark_Epic_Power_Trailer__30s_Instrumental";
		}
	}

	static MusicManager m_instance;
	public static MusicManager Instance
	{
		get
		{
			return m_instance;
		}
	}
	
	public MusicManager()
	{
		m_instance = this;
	}

	void Start () {
		if(PlayerPrefs.HasKey("MusicManager_IsMusicMuted"))
		{
			isMuted = PlayerPrefs.GetInt("MusicManager_IsMusicMuted") == 1;
		}
	}
	
	public void PlayMusic(string resourceName, float volume)
	{
		PlayMusic(resourceName, volume, true);
	}

	/// <summary>
	/// Requesting the same path as the current one restarts it at the new volume only when the flag
	/// is true, and otherwise leaves it playing; a different path stops and unloads the old clip
	/// first.
	/// </summary>
	public void PlayMusic(string resourceName, float volume, bool shouldRestartIfSameSongIsAlreadyPlaying)
	{
		if(_isMuted) return;
		
		string musicPath = resourcePrefix + resourceName;
		if(_currentMusicClip != null)
		{
			if(_currentMusicPath == musicPath)
			{
				if(shouldRestartIfSameSongIsAlreadyPlaying)
				{
					gameObject.audio.Stop();
					gameObject.audio.volume = volume;
					gameObject.audio.loop = true;
					gameObject.audio.Play();
				}
				return;
			}

			gameObject.audio.Stop();
			Resources.UnloadAsset(_currentMusicClip);
			_currentMusicClip = null;
			_currentMusicPath = string.Empty;
		}
		
		_currentMusicClip = Resources.Load(musicPath) as AudioClip;
		// When the clip is not found it is logged, _currentMusicPath stays empty and nothing
		// plays.
		if(_currentMusicClip == null)
		{
			Debug.Log("Error! Couldn't find music clip " + musicPath);
		}
		else
		{
			_currentMusicPath = musicPath;
			gameObject.audio.clip = _currentMusicClip;
			gameObject.audio.volume = volume;
			gameObject.audio.loop = true;
			gameObject.audio.Play();
			_volume = volume;
			
			// With the flag false, a newly loaded clip starts silent and fades up to _volume over
			// 3 seconds at pitch 1.
			if(!shouldRestartIfSameSongIsAlreadyPlaying)
			{
				gameObject.audio.volume = 0;
				iTween.AudioTo(gameObject,_volume,1,3);
			}
		}
	}
	
	public void PlayMusic(string resourceName)
	{
		PlayMusic(resourceName,1);
	}

	public void FadeStopMusic()
	{
		// The fade goes to 0 over 2 seconds, then StopMusic unloads the current clip so the next
		// PlayMusic reloads it.
		iTween.AudioTo(gameObject,iTween.Hash("volume",0,
		                                      "oncomplete","StopMusic",
		                                      "time",2f));
	}
	
	public void StopMusic()
	{
		gameObject.audio.Stop();
		UnloadMusic();
		_currentMusicClip = null;
		_currentMusicPath = string.Empty;
	}
	
	public void PauseMusic()
	{
		gameObject.audio.Pause();
	}
	
	public void ResumeMusic()
	{
		gameObject.audio.Play();
	}
	
	public void UnloadMusic()
	{
		if(_currentMusicClip != null)
		{
			Resources.UnloadAsset(_currentMusicClip);
			_currentMusicClip = null;
			_currentMusicPath = string.Empty;
		}
	}
}
