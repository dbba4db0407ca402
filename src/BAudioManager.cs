using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays every sound: one child object with an AudioSource per sound, grouped under a Sfx and a
/// Music holder so each channel can be muted. Lives on the persistent object, so it is kept across
/// scenes.
/// </summary>
public class BAudioManager : MonoBehaviour
{
    public static BAudioManager Instance { get; private set; }

    /// <summary>
    /// Where in each environment's intro (as a fraction of its length) the looping song starts; zero
    /// means the song has no intro.
    /// </summary>
    public static Dictionary<GameEnvironment, float> GameplaySongIntroPercents = new Dictionary<GameEnvironment, float>()
    {
        { GameEnvironment.Grass, 1f },
        { GameEnvironment.Ice, 1f },
        { GameEnvironment.Lava, 1f },
        { GameEnvironment.Space, 1f },
    };

    /// <summary>
    /// Saved by SaveLoadManager; setting it mutes or unmutes the sounds already playing.
    /// </summary>
    public static bool SfxMuted
    {
        get { return sfxMuted; }
        set
        {
            sfxMuted = value;
            if (Instance != null)
            {
                Instance.applyMutes();
            }
        }
    }

    public static bool MusicMuted
    {
        get { return musicMuted; }
        set
        {
            musicMuted = value;
            if (Instance != null)
            {
                Instance.applyMutes();
            }
        }
    }

    public AudioClip ResultsSong;

    public AudioClip[] DefaultMoveSFX;
    public AudioClip[] WooshMoveSFX;
    public AudioClip[] CrystalBreakSFX;
    public AudioClip[] BlockBreakSFX;
    public AudioClip CrateBreakSFX;
    public AudioClip ElevatorBurstSFX;

    private const float ambienceVolume = 0.6f;

    private static bool sfxMuted;
    private static bool musicMuted;

    private Transform sfxHolder;
    private Transform musicHolder;
    private AudioSource musicSource;
    private AudioSource introSource;
    private AudioSource ambienceSource;
    /// <summary>
    /// The volume the current song was started with, before AdjustMusicVolume's factor.
    /// </summary>
    private float musicVolume = 1f;
    private float musicVolumeFactor = 1f;
    private bool musicPaused;
    private bool adMuted;
    /// <summary>
    /// Raised by each PlayMusic and StopMusic, so a song still waiting for its intro is dropped.
    /// </summary>
    private int musicRequest;

    void Awake()
    {
        // A second copy is destroyed by BPersistentGameObject in its Start; it must not take over.
        if (Instance != null && Instance != this)
        {
            return;
        }
        Instance = this;

        sfxHolder = new GameObject("Sfx").transform;
        sfxHolder.parent = transform;
        musicHolder = new GameObject("Music").transform;
        musicHolder.parent = transform;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Plays the clip on a new source and returns it; a clip that does not loop has its source
    /// destroyed when it ends. The parameter names are part of the API (callers pass volume: by
    /// name). The fifth argument is 0 at every call and has no effect.
    /// </summary>
    public AudioSource CreateAndPlayAudio(AudioClip clip, bool loop = false, float volume = 1f, AudioType type = AudioType.Sfx, float _ = 0f)
    {
        AudioSource source = createSource(clip, loop, volume, type);
        source.Play();

        if (!loop)
        {
            Destroy(source.gameObject, clip != null ? clip.length : 0f);
        }
        return source;
    }

    /// <summary>
    /// Replaces the current song. With an intro, the intro plays first and the looping song starts
    /// once _introPercent of the intro has played (the rest of the intro overlaps it). The intro's
    /// clock, which also removes the intro when it ends, stops while the music is paused. A new
    /// song starts at full volume, also after a pause menu that was left without resuming.
    /// </summary>
    public IEnumerator PlayMusic(AudioClip _song, AudioClip _intro = null, float _introPercent = 0f, float _volume = 1f)
    {
        int request = ++musicRequest;
        removeSource(musicSource, 0f);
        removeSource(introSource, 0f);
        musicSource = null;
        introSource = null;
        musicPaused = false;
        musicVolume = _volume;
        musicVolumeFactor = 1f;

        if (_intro == null || _introPercent <= 0f)
        {
            startSong(_song);
            yield break;
        }

        AudioSource intro = createSource(_intro, false, musicVolume, AudioType.Music);
        intro.Play();
        introSource = intro;

        float played = 0f;
        float last = Time.realtimeSinceStartup;
        while (played < _intro.length)
        {
            // After StopMusic the song no longer starts, but the intro still plays out.
            if (request == musicRequest && musicSource == null && played >= _intro.length * _introPercent)
            {
                startSong(_song);
            }

            yield return null;
            // A newer song or StopIntroMusic has removed the intro.
            if (introSource != intro)
            {
                yield break;
            }

            float now = Time.realtimeSinceStartup;
            if (!musicPaused)
            {
                played += now - last;
            }
            last = now;
        }

        if (request == musicRequest && musicSource == null)
        {
            startSong(_song);
        }
        removeSource(intro, 0f);
        introSource = null;
    }

    /// <summary>
    /// Fades the song out over _fadeTime seconds (0: at once) and drops a song still waiting for its
    /// intro; the intro plays on until its end or StopIntroMusic.
    /// </summary>
    public void StopMusic(float _fadeTime)
    {
        musicRequest++;
        musicPaused = false;
        removeSource(musicSource, _fadeTime);
        musicSource = null;
    }

    public void StopIntroMusic(float _fadeTime)
    {
        removeSource(introSource, _fadeTime);
        introSource = null;
    }

    /// <summary>
    /// Pauses the song and intro on death and resumes them on revive.
    /// </summary>
    public void TogglePauseMusic()
    {
        musicPaused = !musicPaused;
        foreach (AudioSource source in new AudioSource[] { musicSource, introSource })
        {
            if (source != null)
            {
                if (musicPaused)
                {
                    source.Pause();
                }
                else
                {
                    source.UnPause();
                }
            }
        }
    }

    /// <summary>
    /// Flips the channel's mute and saves it.
    /// </summary>
    public void ToggleMuteSound(AudioType _type)
    {
        if (_type == AudioType.Sfx)
        {
            SfxMuted = !SfxMuted;
        }
        else
        {
            MusicMuted = !MusicMuted;
        }
        SaveLoadManager.Save();
    }

    /// <summary>
    /// Scales the song and intro by _factor of the volume they were started with (lowered under the
    /// pause menu, 1 on resume).
    /// </summary>
    public void AdjustMusicVolume(float _factor)
    {
        musicVolumeFactor = _factor;
        foreach (AudioSource source in new AudioSource[] { musicSource, introSource })
        {
            if (source != null)
            {
                source.volume = musicVolume * musicVolumeFactor;
            }
        }
    }

    /// <summary>
    /// Silences every channel while an ad plays, whatever the player's mutes.
    /// </summary>
    public void ForceMuteForAds(bool _mute)
    {
        adMuted = _mute;
        applyMutes();
    }

    /// <summary>
    /// The environment's looping background sound, on the sfx channel.
    /// </summary>
    public void PlayAmbience(AudioClip _clip)
    {
        StopAmbience();
        if (_clip != null)
        {
            ambienceSource = CreateAndPlayAudio(_clip, true, ambienceVolume, AudioType.Sfx);
        }
    }

    public void StopAmbience()
    {
        removeSource(ambienceSource, 0f);
        ambienceSource = null;
    }

    public void PlayRandomDefaultMoveSFX()
    {
        playRandom(DefaultMoveSFX);
    }

    public void PlayRandomWooshMoveSFX()
    {
        playRandom(WooshMoveSFX);
    }

    public void PlayRandomCrystalBreakSFX()
    {
        playRandom(CrystalBreakSFX);
    }

    public void PlayRandomBlockBreakSFX()
    {
        playRandom(BlockBreakSFX);
    }

    public void PlayCrateBreakSFX()
    {
        CreateAndPlayAudio(CrateBreakSFX);
    }

    public void PlayElevatorBurstSFX()
    {
        CreateAndPlayAudio(ElevatorBurstSFX);
    }

    private void startSong(AudioClip _song)
    {
        musicSource = createSource(_song, true, musicVolume * musicVolumeFactor, AudioType.Music);
        musicSource.Play();
    }

    /// <summary>
    /// A child of the channel's holder, so the channel's mute reaches it.
    /// </summary>
    private AudioSource createSource(AudioClip _clip, bool _loop, float _volume, AudioType _type)
    {
        GameObject holder = new GameObject(_clip != null ? _clip.name : "Audio");
        holder.transform.parent = _type == AudioType.Music ? musicHolder : sfxHolder;

        AudioSource source = holder.AddComponent<AudioSource>();
        source.clip = _clip;
        source.loop = _loop;
        source.volume = _volume;
        source.mute = isMuted(_type);
        return source;
    }

    private bool isMuted(AudioType _type)
    {
        return adMuted || (_type == AudioType.Music ? musicMuted : sfxMuted);
    }

    private void applyMutes()
    {
        foreach (AudioSource source in sfxHolder.GetComponentsInChildren<AudioSource>())
        {
            source.mute = isMuted(AudioType.Sfx);
        }
        foreach (AudioSource source in musicHolder.GetComponentsInChildren<AudioSource>())
        {
            source.mute = isMuted(AudioType.Music);
        }
    }

    /// <summary>
    /// An empty or unset list plays nothing.
    /// </summary>
    private void playRandom(AudioClip[] _clips)
    {
        if (_clips != null && _clips.Length > 0)
        {
            CreateAndPlayAudio(_clips[Random.Range(0, _clips.Length)]);
        }
    }

    private void removeSource(AudioSource _source, float _fadeTime)
    {
        if (_source == null)
        {
            return;
        }

        if (_fadeTime > 0f)
        {
            StartCoroutine(fadeOutAndRemove(_source, _fadeTime));
        }
        else
        {
            Destroy(_source.gameObject);
        }
    }

    /// <summary>
    /// Real time, so music also fades out under the pause menu.
    /// </summary>
    private IEnumerator fadeOutAndRemove(AudioSource _source, float _fadeTime)
    {
        float startVolume = _source.volume;
        float startTime = Time.realtimeSinceStartup;
        float t = 0f;
        while (t < 1f && _source != null)
        {
            t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / _fadeTime);
            _source.volume = Mathf.Lerp(startVolume, 0f, t);
            yield return null;
        }

        if (_source != null)
        {
            Destroy(_source.gameObject);
        }
    }
}
