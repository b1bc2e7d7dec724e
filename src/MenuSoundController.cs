/*
 * Plays the menu's sound: one music AudioSource, and pools of effect clips keyed by AudioType,
 * with each clip given its own AudioSource under a new "AudioPool" object in Start. Effect and
 * music volumes follow DataController's change events, subscribed in OnEnable and removed in
 * OnDisable. Pause and resume fade AudioListener.volume, which scales all audio, to 0 and 1 in an
 * unscaled-time coroutine, and a restart sets it back to 1. playFromPool and the sfx handler need
 * Start to have built audioList first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuSoundController : MonoBehaviour
{
    private float sfxVolume;
    private float musicVolume;

    public AudioSource audioMusic;
    public AudioClip[] musicSounds;

    public AudioPool[] pool;

    Dictionary<AudioType, AudioPool> audioList;

    private static MenuSoundController _instance;

    /// <summary>
    /// Falls back to a scene search when Start has not yet set _instance.
    /// </summary>
    public static MenuSoundController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MenuSoundController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unity runs OnEnable before Start, so the handlers are subscribed before audioList exists.
    /// Start then applies the current volumes itself.
    /// </summary>
    void OnEnable()
    {
        DataController.sfxVolumeChanged += sfxVolumeChanged;
        DataController.musicVolumeChanged += musicVolumeChanged;

        GameController.gamePaused += gamePaused;
        GameController.gameResumed += gameResumed;
        GameController.gameRestarted += gameRestarted;
    }

    void OnDisable()
    {
        DataController.sfxVolumeChanged -= sfxVolumeChanged;
        DataController.musicVolumeChanged -= musicVolumeChanged;

        GameController.gamePaused -= gamePaused;
        GameController.gameResumed -= gameResumed;
        GameController.gameRestarted -= gameRestarted;
    }

    void Start()
    {

        _instance = this;
        GameObject poolObj = new GameObject();
        poolObj.name = "AudioPool";

        audioList = new Dictionary<AudioType, AudioPool>();
        foreach (AudioPool audioPool in pool)
        {
            // length and sources are not serialized, so they are rebuilt from clips on every run.
            audioPool.length = audioPool.clips.Length;
            audioPool.sources = new AudioSource[audioPool.length];

            for (int i = 0; i < audioPool.length; i++)
            {
                AudioClip clip = audioPool.clips[i];

                GameObject newAudioBox = new GameObject();
                newAudioBox.name = clip.name;
                newAudioBox.transform.SetParent(poolObj.transform);
                newAudioBox.AddComponent<AudioSource>();
                newAudioBox.GetComponent<AudioSource>().clip = clip;

                audioPool.sources[i] = newAudioBox.GetComponent<AudioSource>();
            }

            // A later pool with the same type replaces the earlier one.
            audioList[audioPool.type] = audioPool;
        }

        // Applies the stored volumes now rather than waiting for a change event.
        sfxVolumeChanged(DataController.instance.sfxVolume);
        musicVolumeChanged(DataController.instance.musicVolume);
    }

    public void playFromPool(AudioType audioType)
    {
        // A type with no pool throws KeyNotFoundException.
        audioList[audioType].play();
    }

    void gamePaused()
    {
        fadeOutAllSounds();
    }

    void gameResumed()
    {
        fadeInAllSounds();
    }

    void gameRestarted()
    {
        AudioListener.volume = 1;
    }

    public void sfxVolumeChanged(float newVolume)
    {
        this.sfxVolume = newVolume;

        foreach (KeyValuePair<AudioType, AudioPool> audioPool in audioList)
        {
            audioPool.Value.setVolume(newVolume);
        }
    }

    public void musicVolumeChanged(float newVolume)
    {
        this.musicVolume = newVolume;

        audioMusic.volume = newVolume;

        // At zero the music is stopped, not only muted. Any positive volume starts it again if it
        // is not playing.
        if (musicVolume > 0)
        {
            if (!audioMusic.isPlaying)
            {
                audioMusic.Play();
            }
        }
        else
        {
            audioMusic.Stop();
        }
    }

    public void fadeInAllSounds()
    {
        // Cancels a fade still running, so a quick pause then resume does not leave two loops
        // writing the listener volume.
        StopAllCoroutines();
        StartCoroutine(fadeAllSounds(1f));
    }

    public void fadeOutAllSounds()
    {
        StopAllCoroutines();
        StartCoroutine(fadeAllSounds(0f));
    }

    IEnumerator fadeAllSounds(float volume)
    {
        // Moves 2 per unscaled second, so fading from 1 to 0 takes about 0.5 s. At 60 fps that is
        // about 30 steps of 0.033. Unscaled time keeps the fade going while the game is paused.
        float vol = AudioListener.volume;

        if (vol < volume)
        {
            while (vol < volume)
            {
                yield return new WaitForEndOfFrame();
                AudioListener.volume = vol;
                vol += Time.unscaledDeltaTime * 2;
            }
        }
        else
        {
            while (vol > volume)
            {
                yield return new WaitForEndOfFrame();
                AudioListener.volume = vol;
                vol -= Time.unscaledDeltaTime * 2;
            }
        }
        // The loop stops a step short of or past the target, so the exact value is set here.
        AudioListener.volume = volume;
    }

    public void startMusic()
    {
        if (musicSounds.Length > 0 && musicVolume > 0)
        {
            // The int Random.Range excludes its maximum, so any clip index from 0 to Length - 1
            // can be picked.
            audioMusic.clip = musicSounds[Random.Range(0, musicSounds.Length)];
            audioMusic.Play();
        }
    }

    public void stopMusic()
    {
        // Pause keeps the play position, so resumeMusic continues the same track.
        audioMusic.Pause();
    }

    public static void stopMenuMusic()
    {
        instance.stopMusic();
    }

    public static void stopMainMenuMusic()
    {
        stopMenuMusic();
    }

    public void resumeMusic()
    {
        audioMusic.Play();
    }

    public void fadeInMusicVolume()
    {
        if (!audioMusic.isPlaying)
            startMusic();

        // Tweens the volume over 0.4 s up to the stored musicVolume, ignoring time scale so it
        // also runs while paused.
        Go.to(audioMusic, 0.4f, new GoTweenConfig().floatProp("volume", musicVolume).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }
    public void fadeOutMusicVolume()
    {
        Go.to(audioMusic, 0.4f, new GoTweenConfig().floatProp("volume", 0).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    public void slowDownAudio()
    {
        // Pitch tracks the time scale: at 0.5 the music plays at half speed and lower.
        audioMusic.pitch = Time.timeScale;
    }

    public void endSlowDownAudio()
    {
        audioMusic.pitch = 1;
    }
}

[System.Serializable]
public class AudioPool{
    public string name;
    public AudioType type;
    [System.NonSerialized]
    public AudioSource[] sources;
    public AudioClip[] clips;
    [System.NonSerialized]
    public int index;
    [System.NonSerialized]
    public int length;
    public float minInterval;
    float lastPlay;

    public void play()
    {
        // Throttles repeats: with minInterval 0.1, a second call 0.05 s after the first is
        // dropped.
        if (Time.time - lastPlay > minInterval)
        {
            lastPlay = Time.time;
            sources[index].Play();
            // Round robin over the sources: with length 3 the order is 0, 1, 2, 0.
            index = (index + 1) % length;
        }
    }

    public void setVolume(float newVolume)
    {
        // Relies on length, which is set only in Start.
        for (int i = 0; i < length; i++)
        {
            sources[i].volume = newVolume;
        }
    }
}
