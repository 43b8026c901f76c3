using UnityEngine;

/// <summary>
/// Persistent singleton that plays the sound effects and the music through AudioSources, with the
/// clips the scene assigns to each Sound and Music.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public enum Sound
    {
        heal,
        laser,
        enemyLaser,
        door,
        itemDrop,
        batonSwing,
        explosion,
        alarm,
        activateAlarm,
        buttonClick,
        dying,
        hit,
        step1,
        hold,
        blink,
        playerHit,
        revive,
        glassBreak
    }

    public enum Music
    {
        dungeon2,
        boss
    }

    [System.Serializable]
    public class SoundClip
    {
        public Sound sound;
        public AudioClip clip;
    }

    [System.Serializable]
    public class MusicClip
    {
        public Music music;
        public AudioClip clip;
    }

    public SoundClip[] soundClips;
    public MusicClip[] musicClips;

    // Music loops on its own source; sounds are one-shots on the other, so they never cut the music.
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource soundSource;

    [field: SerializeField] public float MenuVolume { get; private set; }
    [field: SerializeField] public float DefaultVolume { get; private set; }

    // step1 is asked for on every physics step while the player walks, so it is spaced out to a
    // walking pace.
    [SerializeField] private float stepInterval = 0.3f;
    private float nextStepTime;

    /// <summary>
    /// The music's pitch; slow-motion divides it and sets it back to 1 afterwards.
    /// </summary>
    public float Pitch
    {
        get { return musicSource.pitch; }
        set { musicSource.pitch = value; }
    }

    private void Awake()
    {
        // this is a singleton object
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (Instance != this) {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        musicSource.loop = true;
        musicSource.volume = DefaultVolume;
    }

    public void playSound(Sound sound)
    {
        AudioClip clip = getClip(sound);
        if (clip == null || !stepReady(sound)) {
            return;
        }
        soundSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Plays the sound from the given world position: the sound source is moved there first.
    /// </summary>
    public void playSound(Sound sound, Vector2 position)
    {
        AudioClip clip = getClip(sound);
        if (clip == null || !stepReady(sound)) {
            return;
        }
        soundSource.transform.position = new Vector3(position.x, position.y, soundSource.transform.position.z);
        soundSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Starts the music from its beginning, replacing whatever was playing.
    /// </summary>
    public void playMusic(Music music)
    {
        foreach (MusicClip musicClip in musicClips)
        {
            if (musicClip.music == music)
            {
                musicSource.clip = musicClip.clip;
                musicSource.Play();
                return;
            }
        }
    }

    public void stopMusic()
    {
        musicSource.Stop();
    }

    public void pauseMusic()
    {
        musicSource.Pause();
    }

    public void unpauseMusic()
    {
        musicSource.UnPause();
    }

    public void setMusicVolume(float volume)
    {
        musicSource.volume = volume;
    }

    private AudioClip getClip(Sound sound)
    {
        foreach (SoundClip soundClip in soundClips)
        {
            if (soundClip.sound == sound)
            {
                return soundClip.clip;
            }
        }
        return null;
    }

    /// <summary>
    /// Every sound but step1 is always ready; step1 is ready once each stepInterval seconds.
    /// </summary>
    private bool stepReady(Sound sound)
    {
        if (sound != Sound.step1) {
            return true;
        }
        if (Time.time < nextStepTime) {
            return false;
        }
        nextStepTime = Time.time + stepInterval;
        return true;
    }
}
