using UnityEngine;
using DeepThought;

/// <summary>
/// Plays sounds and music by id, with clips from Resources/Sounds/&lt;id&gt;. Sounds are OneShotAudio objects;
/// music plays on audioController (the object that carries the listener and that the camera moves), and a new
/// piece cross-fades with the last one over the fade time, advanced on each tick (a relay in the root's tick
/// list must target this node). musicEnabled and sfxEnabled mute what they cover.
/// </summary>
public class AudioFacade : Neuron
{
	private const string SOUND_PATH = "Sounds/";

	private GameObject _audioController;
	private AudioSource _music;
	private AudioSource _oldMusic;
	private string _musicId;
	private float _musicVolume;
	private float _oldMusicVolume;
	private float _fadeStart;
	private float _fadeTime;
	private bool _musicEnabled = true;
	private bool _sfxEnabled = true;
	private float[] _samples = new float[256];

	public AudioFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<AudioFacade>.Register(this);
	}

	public static AudioClip GetSound(string id)
	{
		return Resources.Load(SOUND_PATH + id, typeof(AudioClip)) as AudioClip;
	}

	public GameObject audioController
	{
		get
		{
			if (_audioController == null)
			{
				_audioController = new GameObject("AudioController");
				_audioController.AddComponent<AudioListener>();
				GameObject.DontDestroyOnLoad(_audioController);
			}
			return _audioController;
		}
	}

	public bool musicEnabled
	{
		get { return _musicEnabled; }
		set
		{
			_musicEnabled = value;
			if (_music != null)
			{
				_music.mute = !value;
			}
			if (_oldMusic != null)
			{
				_oldMusic.mute = !value;
			}
		}
	}

	public bool sfxEnabled
	{
		get { return _sfxEnabled; }
		set { _sfxEnabled = value; }
	}

	/// <summary>
	/// The loudness (root mean square of the latest output samples) of the music playing now.
	/// </summary>
	public float musicLevel
	{
		get
		{
			if (_music == null || !_music.isPlaying)
			{
				return 0f;
			}
			_music.GetOutputData(_samples, 0);
			float sum = 0f;
			foreach (float sample in _samples)
			{
				sum += sample * sample;
			}
			return Mathf.Sqrt(sum / _samples.Length);
		}
	}

	/// <summary>
	/// A sound without a place follows audioController, so it is heard as if at the listener.
	/// </summary>
	public OneShotAudio PlaySound(string id, float volume = 1f)
	{
		return PlaySound(id, audioController.transform, false, volume, false);
	}

	public OneShotAudio PlaySound(string id, Transform target, bool randomPitch = false, float volume = 1f, bool loop = false)
	{
		OneShotAudio sound = CreateSound(id);
		sound.Init(GetSound(id), target, randomPitch, volume, loop);
		return sound;
	}

	public OneShotAudio PlaySound(string id, Vector3 position, bool randomPitch, float volume, bool loop)
	{
		OneShotAudio sound = CreateSound(id);
		sound.transform.position = position;
		sound.Init(GetSound(id), null, randomPitch, volume, loop);
		return sound;
	}

	private OneShotAudio CreateSound(string id)
	{
		GameObject sound = new GameObject("Sound " + id);
		sound.AddComponent<AudioSource>().mute = !_sfxEnabled;
		return sound.AddComponent<OneShotAudio>();
	}

	/// <summary>
	/// Asking again for the piece that is playing only changes its volume and loop.
	/// </summary>
	public void StartMusic(string id, float fadeTime = 0f, float volume = 1f, bool loop = true)
	{
		if (_music != null && _music.isPlaying && _musicId == id)
		{
			_musicVolume = volume;
			_music.loop = loop;
			UpdateFade();
			return;
		}

		if (_oldMusic != null)
		{
			StopSource(_oldMusic);
		}
		_oldMusic = _music;
		_oldMusicVolume = _music != null ? _music.volume : 0f;

		_music = audioController.AddComponent<AudioSource>();
		_music.clip = GetSound(id);
		_music.loop = loop;
		_music.mute = !_musicEnabled;
		_music.volume = 0f;
		_music.Play();

		_musicId = id;
		_musicVolume = volume;
		_fadeTime = fadeTime;
		_fadeStart = Time.realtimeSinceStartup;
		UpdateFade();
	}

	public void StopMusic()
	{
		if (_music != null)
		{
			StopSource(_music);
		}
		if (_oldMusic != null)
		{
			StopSource(_oldMusic);
		}
		_music = null;
		_oldMusic = null;
		_musicId = null;
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);

		if (messageItem.getName() == TICK_STRING)
		{
			UpdateFade();
		}
	}

	private void UpdateFade()
	{
		float t = _fadeTime > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - _fadeStart) / _fadeTime) : 1f;
		if (_music != null)
		{
			_music.volume = _musicVolume * t;
		}
		if (_oldMusic != null)
		{
			_oldMusic.volume = _oldMusicVolume * (1f - t);
			if (t >= 1f)
			{
				StopSource(_oldMusic);
				_oldMusic = null;
			}
		}
	}

	private static void StopSource(AudioSource source)
	{
		source.Stop();
		Object.Destroy(source);
	}
}
