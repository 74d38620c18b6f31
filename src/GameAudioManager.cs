/*
 * Plays and fades named audio for one Unity scene object whose child AudioSources, keyed by child
 * name in Awake, form the sound pool. Music is the single loopBgm source, swapped by FadeBgm
 * through coroutine cross-fades, with pendingBgm marking a fade in progress; other sources are
 * effects, played through the single- and multiple-instance methods. Two bound switches, persisted
 * in PlayerPrefs and restored in OnEnable, mute music and effects separately, and the effect
 * switch also blocks most play calls through isSoundMute. Awake must run before OnEnable because
 * the restore walks the pool, and Start registers the binding source and commands. A static helper
 * also writes a constants class from the audio asset folders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.Assertions;

public class GameAudioManager : BindableMonoBehaviour
{
    /// <summary>
    /// Pairs one AudioSource with the pool key it was filed under; owner tags instances started by
    /// PlayMultipleAudio so StopMultipleAudio can stop just those.
    /// </summary>
    [System.Serializable]
    public class MultipleAudioUnit
    {
        public string audioName;
        public AudioSource audio;

        internal System.Object owner;
    }

    /// <summary>
    /// Seconds; FadeOutBgm uses it as its fade-out length.
    /// </summary>
    public static float bgmFadeInTime = 2.0f;

    public const string SoundSwitchString = "SoundSwitch";
    public const string EffectSwitchString = "EffectSwitch";

    /// <summary>
    /// Static, so StoreBgmState's snapshot of the music clip name and position outlives this
    /// component.
    /// </summary>
    public static float bgmPlayTime = 0.0f;
    public static string previousBgm = null;

    public GameObject baseAudioPrefab;
    /// <summary>
    /// Cap on AudioSources per pool key, counting the one from Awake; PlayMultipleAudio drops plays
    /// beyond it.
    /// </summary>
    public int maxAudioCount = 10;
    /// <summary>
    /// Target volume for every fade-in, and the volume XOut leaves a source at after stopping it.
    /// </summary>
    public float maxSfxVolume;
    public AudioSource loopBgm;
    public bool enableMultipleAudio;
    public AudioUsage currentUsage;
    /// <summary>
    /// True while effects are switched off; most play methods return early on it.
    /// </summary>
    private bool isSoundMute;

    /// <summary>
    /// Key is the child object's name; index 0 is always the child's own source, and later entries
    /// are clones appended by PlayMultipleAudio.
    /// </summary>
    private Dictionary<string, List<MultipleAudioUnit>> mutipleAudioDictionary;

    /// <summary>
    /// Non-null only while a FadeBgm fade runs; it blocks further FadeBgm calls and, like loopBgm,
    /// is spared by SetEffectSwitch.
    /// </summary>
    private AudioSource pendingBgm;

    /// <summary>
    /// Relative to the process working directory; read only by the OutputAudioEnum generator.
    /// </summary>
    private const string commonPath = "Assets/Audio/Common";
    private const string inGamePath = "Assets/Audio/InGameAudio";
    private const string mainMenuPath = "Assets/Audio/MainMenuAudio";

    private bool soundSwitch;
    public bool SoundSwitch
    {
        get
        {
            return soundSwitch;
        }
        // Order: store the value through SetProperty, apply mute to the music sources, then write
        // and save the preference, so each toggle is persisted at once.
        set
        {
            SetProperty(ref soundSwitch, value, SoundSwitchString);
            SetSoundSwitch(value);
            PlayerPrefsSetBool(SoundSwitchString, value);
        }
    }

    private bool effectSwitch;
    public bool EffectSwitch
    {
        get
        {
            return effectSwitch;
        }
        // Same order as SoundSwitch, but the mute goes to every pooled source except the music
        // ones.
        set
        {
            SetProperty(ref effectSwitch, value, EffectSwitchString);
            SetEffectSwitch(value);
            PlayerPrefsSetBool(EffectSwitchString, value);
        }
    }

    public ICommand SoundSwitchCommand { get; private set; }
    public ICommand EffectSwitchCommand { get; private set; }

    private static GameAudioManager instance;
    /// <summary>
    /// Falls back to a scene search when nothing is cached; Unity's overloaded bool test also
    /// treats a destroyed instance as missing, and OnDisable clears the cache so the next access
    /// searches again.
    /// </summary>
    public static GameAudioManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(GameAudioManager)) as GameAudioManager;
            }
            return instance;
        }
    }

    /// <summary>
    /// Builds the pool from direct children only; each child needs an AudioSource or the
    /// playOnAwake line throws, and a child whose name is already a key is left out of the pool.
    /// </summary>
    void Awake()
    {
        mutipleAudioDictionary = new Dictionary<string, List<MultipleAudioUnit>>();

        foreach (Transform child in transform)
        {
            MultipleAudioUnit audioUnit = new MultipleAudioUnit
            {
                audioName = child.name,
                audio = child.GetComponent<AudioSource>()
            };
            audioUnit.audio.playOnAwake = false;

            if (!mutipleAudioDictionary.ContainsKey(audioUnit.audioName))
                mutipleAudioDictionary.Add(audioUnit.audioName, new List<MultipleAudioUnit> { audioUnit });
        }

        // Clears any global listener pause so pooled sources can be heard once this manager loads.
        AudioListener.pause = false;
        instance = this;
    }

    /// <summary>
    /// Restarts the music source if one is assigned but stopped, then reapplies the stored
    /// switches, which mute it again when music is off.
    /// </summary>
    void OnEnable()
    {
        if (loopBgm != null && !loopBgm.isPlaying)
        {
            loopBgm.Play();
        }

        InitSetting();
    }

    void Start()
    {
        // Commands exist only from Start on, after OnEnable has already restored the switches.
        SoundSwitchCommand = new RelayCommand(SwitchSoundAction);
        EffectSwitchCommand = new RelayCommand(SwitchEffectAction);
        BindingManager.Instance.AddSource(this, "GameAudioManager");
    }

    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    void SwitchSoundAction()
    {
        SoundSwitch = !SoundSwitch;
    }

    void SwitchEffectAction()
    {
        EffectSwitch = !EffectSwitch;
    }

    /// <summary>
    /// Unpauses music only when the stored preference leaves it unmuted.
    /// </summary>
    private void ResumeAudioPlay()
    {
        if (loopBgm != null && !UpdateSoundSetting())
        {
            loopBgm.UnPause();
        }
    }

    private void InitSetting()
    {
        SoundSwitch = PlayerPrefsGetBool(SoundSwitchString);
        EffectSwitch = PlayerPrefsGetBool(EffectSwitchString);
    }

    /// <summary>
    /// Applies the stored music preference to loopBgm directly, bypassing the SoundSwitch property,
    /// and reports whether music is now muted; false when there is no music source.
    /// </summary>
    private bool UpdateSoundSetting()
    {
        if (loopBgm != null)
        {
            loopBgm.mute = !PlayerPrefsGetBool(SoundSwitchString);
        }
        return loopBgm ? loopBgm.mute : false;
    }

    private void PlayerPrefsSetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A key never written reads as on, so both switches default to enabled; any non-zero stored
    /// int also reads as on.
    /// </summary>
    private bool PlayerPrefsGetBool(string name)
    {
        if (!PlayerPrefs.HasKey(name))
        {
            return true;
        }

        return PlayerPrefs.GetInt(name) == 0 ? false : true;
    }

    #region Command
    /// <summary>
    /// Cross-fades on real time, so it keeps running when Time.timeScale is 0: a1 falls linearly
    /// from its start volume to 0 while a2 rises from its own start to maxSfxVolume, both clamped
    /// to a1's starting volume. Example: duration 2, a1 at 0.8, a2 at 0, maxSfxVolume 0.6; after 1
    /// s deltaPercent is 0.5, so a1 is 0.4 and a2 is 0.3. At the end a1 is stopped and rewound,
    /// then the callback runs.
    /// </summary>
    IEnumerator XFade(float duration, AudioSource a1, AudioSource a2, Action runOnEndFunction)
    {
        float originalVolume = a1.volume;
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + duration;
        if (!a2.isPlaying)
            a2.Play();

        float a1StartVolume = a1.volume;
        float a2StartVolume = a2.volume;

        float deltaPercent = 0;
        float a1DeltaVolume = 0;
        float a2DeltaVolume = 0;

        // Read once, so a change to maxSfxVolume mid-fade doesn't move the target.
        float startMaxMusicVolume = maxSfxVolume;

        float volumePercent = 1;
        while (Time.realtimeSinceStartup < endTime)
        {
            volumePercent = 1.0f;

            // True only if the clock reads earlier than startTime; the window then restarts from
            // the current time.
            if (endTime - Time.realtimeSinceStartup > duration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + duration;
            }

            deltaPercent = (Time.realtimeSinceStartup - startTime) / duration;
            a1DeltaVolume = deltaPercent * a1StartVolume;
            a2DeltaVolume = deltaPercent * (startMaxMusicVolume - a2StartVolume);
            a1.volume = Mathf.Clamp((a1StartVolume - a1DeltaVolume) * volumePercent, 0, originalVolume);
            a2.volume = Mathf.Clamp((a2DeltaVolume + a2StartVolume) * volumePercent, 0f, originalVolume);
            yield return null;
        }

        // a2 keeps the volume from the last frame; only a1 is reset here.
        a1.volume = 0;
        a1.Stop();
        a1.timeSamples = 0;

        if (runOnEndFunction != null)
            runOnEndFunction();
    }

    /// <summary>
    /// Fades a1 linearly from its current volume to 0 on real time, then stops and rewinds it and
    /// resets its volume to maxSfxVolume, so the next Play starts at full level rather than
    /// silence.
    /// </summary>
    IEnumerator XOut(float duration, AudioSource a1, Action runOnEndFunction)
    {
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + duration;

        float maxVolume = a1.volume;
        float deltaVolume = 0;

        float volumePercent = 1;
        while (Time.realtimeSinceStartup < endTime)
        {
            volumePercent = 1.0f;

            if (endTime - Time.realtimeSinceStartup > duration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + duration;
            }
            deltaVolume = (Time.realtimeSinceStartup - startTime) / duration * maxVolume;
            a1.volume = Mathf.Clamp01((maxVolume - deltaVolume) * volumePercent);
            yield return null;
        }

        a1.volume = maxSfxVolume;
        a1.Stop();
        a1.timeSamples = 0;

        if (runOnEndFunction != null)
            runOnEndFunction();
    }

    //淡入

    IEnumerator XIn(float duration, AudioSource a1, Action runOnEndFunction)
    {
        // Starts from silence, plays a1 if needed, then rises linearly to maxSfxVolume; with
        // duration 2 and maxSfxVolume 0.6 the volume is 0.15 after 0.5 s. The final assignment
        // sets the exact target even if the last frame fell short.
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + duration;
        float a1StartVolume = 0;
        float startMaxMusicVolume = maxSfxVolume;
        float volumePercent = 1;

        a1.volume = a1StartVolume;

        if (!a1.isPlaying)
            a1.Play();

        float deltaVolume = 0;

        while (Time.realtimeSinceStartup < endTime)
        {
            volumePercent = 1.0f;

            if (endTime - Time.realtimeSinceStartup > duration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + duration;
            }
            deltaVolume = (Time.realtimeSinceStartup - startTime) / duration * (startMaxMusicVolume - a1StartVolume);
            a1.volume = Mathf.Clamp01((deltaVolume + a1StartVolume) * volumePercent);
            yield return null;
        }
        a1.volume = startMaxMusicVolume;

        if (runOnEndFunction != null)
            runOnEndFunction();
    }

    //淡入，然后淡出

    IEnumerator XInOut(float inDuration, float outDuration, float waitTime, AudioSource a1)
    {
        // Fades in to maxSfxVolume, holds for waitTime scaled seconds (so the hold stalls while
        // Time.timeScale is 0, unlike the ramps), then fades out to 0, stops and rewinds; there is
        // no callback.
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + inDuration;
        float a1StartVolume = 0;
        float startMaxMusicVolume = maxSfxVolume;
        float volumePercent = 1;

        //先淡入
        a1.volume = a1StartVolume;
        if (!a1.isPlaying)
            a1.Play();

        float deltaVolume = 0;

        while (Time.realtimeSinceStartup < endTime)
        {
            volumePercent = 1.0f;

            if (endTime - Time.realtimeSinceStartup > inDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + inDuration;
            }
            deltaVolume = (Time.realtimeSinceStartup - startTime) / inDuration * (startMaxMusicVolume - a1StartVolume);
            a1.volume = Mathf.Clamp01((deltaVolume + a1StartVolume) * volumePercent);
            yield return null;
        }
        a1.volume = startMaxMusicVolume;

        //再停一会儿
        yield return new WaitForSeconds(waitTime);

        //再淡出
        startTime = Time.realtimeSinceStartup;
        endTime = startTime + outDuration;

        // The fade-out starts from the level the fade-in set, maxSfxVolume.
        float maxVolume = a1.volume;
        deltaVolume = 0;

        volumePercent = 1;
        while (Time.realtimeSinceStartup < endTime)
        {
            volumePercent = 1.0f;

            if (endTime - Time.realtimeSinceStartup > outDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + outDuration;
            }
            deltaVolume = (Time.realtimeSinceStartup - startTime) / outDuration * maxVolume;
            a1.volume = Mathf.Clamp01((maxVolume - deltaVolume) * volumePercent);
            yield return null;
        }

        a1.volume = 0;
        a1.Stop();
        a1.timeSamples = 0;
    }

    //淡出，淡入

    IEnumerator XFadeOutIn(float inDuration, float outDuration, float waitTime, float minVolume, AudioSource a1)
    {
        //先淡出到最小音量
        float startTime = Time.realtimeSinceStartup;
        // Dips a1 from its current volume toward minVolume, holds for waitTime scaled seconds,
        // then rises from minVolume to maxSfxVolume without stopping the clip. Example: a1 at 1.0,
        // minVolume 0.3, outDuration 1; at 0.5 s the volume is 0.5, at 0.8 s the raw 0.2 is
        // clamped up to 0.3.
        float endTime = startTime + outDuration;

        float maxVolume = a1.volume;
        float deltaVolume = 0;

        float volumePercent = 1;
        while (Time.realtimeSinceStartup < endTime)
        {
            volumePercent = 1.0f;

            if (endTime - Time.realtimeSinceStartup > outDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + outDuration;
            }
            deltaVolume = (Time.realtimeSinceStartup - startTime) / outDuration * maxVolume;
            a1.volume = Mathf.Clamp((maxVolume - deltaVolume) * volumePercent, minVolume, 1);
            yield return null;
        }

        a1.volume = minVolume;

        //再停一会儿
        yield return new WaitForSeconds(waitTime);

        //最后淡入到最大

        startTime = Time.realtimeSinceStartup;
        endTime = startTime + inDuration;
        float a1StartVolume = minVolume;
        float startMaxMusicVolume = maxSfxVolume;
        volumePercent = 1;

        // With Unity's overloaded null test these checks also skip a source destroyed during the
        // hold.
        if (a1 != null)
        {
            a1.volume = a1StartVolume;

            if (!a1.isPlaying)
                a1.Play();
        }

        deltaVolume = 0;

        while (Time.realtimeSinceStartup < endTime)
        {
            volumePercent = 1.0f;

            if (endTime - Time.realtimeSinceStartup > inDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + inDuration;
            }
            deltaVolume = (Time.realtimeSinceStartup - startTime) / inDuration * (startMaxMusicVolume - a1StartVolume);

            if (a1 != null)
            {
                a1.volume = Mathf.Clamp01((deltaVolume + a1StartVolume) * volumePercent);
            }

            yield return null;
        }

        if (a1 != null)
        {
            a1.volume = startMaxMusicVolume;
        }
    }
    #endregion Command

    /// <summary>
    /// Lists .mp3 and .wav files in each of the three folders, sorts each list by path, and writes
    /// one public const per file inside a class named AudioName, tagged with its folder's
    /// AudioUsage. Example: click.wav in the Common folder yields [AudioName(AudioUsage.Common)]
    /// and public const string Click = "click". Directory.GetFiles throws if a folder is missing.
    /// </summary>
    private static void OutputAudioEnum(StringBuilder sb)
    {
        Dictionary<AudioUsage, List<string>> audioUsageAndPathDict = new Dictionary<AudioUsage, List<string>>();
        string[] exs = { "*.mp3", "*.wav" };

        List<string> commonAudioPaths = new List<string>();
        foreach (var ex in exs)
        {
            string[] pathList = Directory.GetFiles(commonPath, ex);
            commonAudioPaths.AddRange(pathList);
        }
        commonAudioPaths.Sort();
        audioUsageAndPathDict.Add(AudioUsage.Common, commonAudioPaths);

        List<string> inGameAudioPaths = new List<string>();
        foreach (var ex in exs)
        {
            string[] pathList = Directory.GetFiles(inGamePath, ex);
            inGameAudioPaths.AddRange(pathList);
        }
        inGameAudioPaths.Sort();
        audioUsageAndPathDict.Add(AudioUsage.InGameAudio, inGameAudioPaths);

        List<string> mainMenuAudioPaths = new List<string>();
        foreach (var ex in exs)
        {
            string[] pathList = Directory.GetFiles(mainMenuPath, ex);
            mainMenuAudioPaths.AddRange(pathList);
        }
        mainMenuAudioPaths.Sort();
        audioUsageAndPathDict.Add(AudioUsage.MainMenuAudio, mainMenuAudioPaths);

        sb.AppendLine("//Auto-generated code ");
        sb.AppendLine();
        sb.AppendLine("public class AudioName");
        sb.AppendLine("{");
        foreach (var audioUsageAndPath in audioUsageAndPathDict)
        {
            var paths = audioUsageAndPath.Value;
            for (int i = 0, n = paths.Count; i < n; ++i)
            {
                string fileName = Path.GetFileNameWithoutExtension(paths[i]);
                string constName = fileName.Substring(0, 1).ToUpper() + fileName.Substring(1);
                sb.AppendLine(string.Format("\t[AudioName(AudioUsage.{0})]", audioUsageAndPath.Key.ToString()));
                sb.AppendLine(string.Format("\tpublic const string {0} = \"{1}\";", constName, fileName));
            }
        }
        sb.AppendLine("}");
    }

    /// <summary>
    /// Returns the generated source text; the caller decides where to write it.
    /// </summary>
    public static string OutputAudioEnum()
    {
        StringBuilder sb = new StringBuilder();
        OutputAudioEnum(sb);
        return sb.ToString();
    }

    /// <summary>
    /// Needs loopBgm and its clip set; records the clip name and playback position in the static
    /// fields.
    /// </summary>
    public void StoreBgmState()
    {
        GameAudioManager.previousBgm = loopBgm.clip.name;
        GameAudioManager.bgmPlayTime = loopBgm.time;
    }
    /// <summary>
    /// Switches music to the pooled source named dest; the call is ignored while a BGM fade is
    /// pending, when dest is null or not a pool key, or when dest is already the playing music.
    /// </summary>
    public void FadeBgm(float duration, string dest)
    {
        if (dest == null || pendingBgm)
            return;

        // With no current BGM, or one that has stopped (as FadeOutBgm leaves it), it fades in
        // without a cross-fade. Mute is applied after Play so the music setting is kept.
        if (!loopBgm || !loopBgm.isPlaying)
        {
            List<MultipleAudioUnit> destAudioUnit;
            mutipleAudioDictionary.TryGetValue(dest, out destAudioUnit);
            if (destAudioUnit == null)
                return;

            loopBgm = destAudioUnit[0].audio;
            loopBgm.Play();
            loopBgm.mute = !soundSwitch;
            // pendingBgm is set for the fade-in too, so another FadeBgm during it is ignored until
            // XIn's callback clears it.
            pendingBgm = loopBgm;
            StartCoroutine(XIn(duration, loopBgm, () =>
            {
                pendingBgm = null;
            }));
            return;
        }

        // Pool keys are child names, so comparing with the source's GameObject name detects the
        // same track.
        if (this.loopBgm.name == dest)
            return;

        List<MultipleAudioUnit> destAudio;
        mutipleAudioDictionary.TryGetValue(dest, out destAudio);

        if (destAudio == null)
            return;

        // The incoming source is muted per the music switch before XFade plays it; loopBgm is
        // replaced only in the callback, so until the fade ends SetSoundSwitch and SetEffectSwitch
        // treat both sources as music.
        this.pendingBgm = destAudio[0].audio;
        this.pendingBgm.mute = !soundSwitch;
        StartCoroutine(XFade(duration, loopBgm, destAudio[0].audio, () =>
        {
            loopBgm = destAudio[0].audio;
            pendingBgm = null;
        }));
    }

    /// <summary>
    /// Fades the current music to silence over bgmFadeInTime seconds and stops it; loopBgm keeps
    /// pointing at that source.
    /// </summary>
    public void FadeOutBgm()
    {
        StartCoroutine(XOut(GameAudioManager.bgmFadeInTime, this.loopBgm, null));
    }

    /// <summary>
    /// Cross-fades two pooled sources by name, using the first source of each list; skipped while
    /// effects are off.
    /// </summary>
    public void FadeAudio(float duration, string source, string dest)
    {
        if (isSoundMute)
        {
            return;
        }
        List<MultipleAudioUnit> sourceAudio;
        List<MultipleAudioUnit> destAudio;
        mutipleAudioDictionary.TryGetValue(source, out sourceAudio);
        mutipleAudioDictionary.TryGetValue(dest, out destAudio);

        if (sourceAudio == null || destAudio == null)
            return;

        StartCoroutine(XFade(duration, sourceAudio[0].audio, destAudio[0].audio, null));
    }

    /// <summary>
    /// Not gated by the effect switch; a muted source still goes through the volume dip silently.
    /// </summary>
    public void FadeOutInAudio(float inDuration, float outDuration, float waitTime, float minVolume, string audioName)
    {
        List<MultipleAudioUnit> audio;
        mutipleAudioDictionary.TryGetValue(audioName, out audio);

        if (audio == null)
            return;

        StartCoroutine(XFadeOutIn(inDuration, outDuration, waitTime, minVolume, audio[0].audio));
    }

    /// <summary>
    /// Mutes or unmutes every pooled source, clones included, except those whose name matches the
    /// current or pending music source, then records the state for the play-method guards.
    /// </summary>
    private void SetEffectSwitch(bool effectSwitch)
    {
        foreach (var kvp in mutipleAudioDictionary)
        {
            foreach (MultipleAudioUnit unit in kvp.Value)
            {
                // Matching by name also spares clones that share the music source's name.
                if (loopBgm != null && unit.audioName == loopBgm.name)
                    continue;

                if (pendingBgm != null && unit.audioName == pendingBgm.name)
                    continue;

                unit.audio.mute = !effectSwitch;
            }
        }

        isSoundMute = !effectSwitch;
    }

    /// <summary>
    /// Touches only the music sources; effects follow their own switch.
    /// </summary>
    private void SetSoundSwitch(bool soundSwitch)
    {
        if (loopBgm != null)
            loopBgm.mute = !soundSwitch;

        if (pendingBgm != null)
            pendingBgm.mute = !soundSwitch;
    }

    /// <summary>
    /// Calls the private setters rather than the properties, so the stored preferences and bound
    /// switch values stay as they were.
    /// </summary>
    public void MuteAllAudio()
    {
        SetSoundSwitch(false);
        SetEffectSwitch(false);
    }

    public void ResumeAllAudio()
    {
    }

    #region PublicFunc

    /// <summary>
    /// Plays the first pooled source for audioName unless it is already playing; a name that isn't
    /// a key is ignored.
    /// </summary>
    public void PlayAudioIgnorePause(string audioName)
    {
        if (isSoundMute)
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            MultipleAudioUnit audio = mutipleAudioDictionary[audioName][0];
            if (audio.audio.isPlaying)
            {
                return;
            }
            audio.audio.Play();
        }
    }

    /// <summary>
    /// Forwards to the two-argument overload only when play is true; with false nothing is played
    /// or stopped here.
    /// </summary>
    public void PlayMultipleAudio(string audioName, object owner, bool play)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            List<MultipleAudioUnit> audio = mutipleAudioDictionary[audioName];
        }

        if (play)
            PlayMultipleAudio(audioName, owner);
    }

    /// <summary>
    /// Plays the first pooled source for audioName, restarting it from the beginning if it was
    /// already playing, since AudioSource.Play restarts a playing source.
    /// </summary>
    public void PlaySingleAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (isSoundMute)
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            MultipleAudioUnit audio = mutipleAudioDictionary[audioName][0];
            audio.audio.mute = isSoundMute;
            audio.audio.Play();
        }
    }

    /// <summary>
    /// Sets loop on the first pooled source and starts it unless it is already playing; the loop
    /// flag stays set until StopSingleLoopAudio clears it.
    /// </summary>
    public void PlaySingleLoopAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (isSoundMute)
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            MultipleAudioUnit audio = mutipleAudioDictionary[audioName][0];
            if (audio.audio.isPlaying)
            {
                return;
            }
            audio.audio.mute = isSoundMute;
            audio.audio.loop = true;
            audio.audio.Play();
        }
    }

    /// <summary>
    /// Clears loop and stops the source only if it is playing; a stopped source keeps whatever loop
    /// flag it has.
    /// </summary>
    public void StopSingleLoopAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            MultipleAudioUnit audio = mutipleAudioDictionary[audioName][0];
            if (!audio.audio.isPlaying)
            {
                return;
            }
            audio.audio.mute = isSoundMute;
            audio.audio.loop = false;
            audio.audio.Stop();
        }
    }

    /// <summary>
    /// Restarts the sound from the beginning; it does not check the effect switch, so the source's
    /// own mute flag decides whether it is heard.
    /// </summary>
    public void InterruptPlaySingleAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            MultipleAudioUnit audio = mutipleAudioDictionary[audioName][0];
            if (audio.audio.isPlaying)
            {
                audio.audio.Stop();
            }
            audio.audio.Play();
        }
    }

    /// <summary>
    /// Plays at a random pitch between 0.5 and 1 unless already playing, without checking the
    /// effect switch; the pitch stays on the source until PlayMultipleAudio resets it to 1.
    /// </summary>
    public void PlayRandomPitchAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            MultipleAudioUnit audio = mutipleAudioDictionary[audioName][0];
            if (audio.audio.isPlaying)
            {
                return;
            }
            audio.audio.pitch = UnityEngine.Random.Range(0.5f, 1f);
            audio.audio.Play();
        }
    }

    public void StopSingleAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            MultipleAudioUnit audio = mutipleAudioDictionary[audioName][0];
            audio.audio.Stop();
        }
    }

    /// <summary>
    /// Plays audioName on an idle pooled source tagged with owner, so overlapping copies of one
    /// sound can run. When every source is busy, a clone of baseAudioPrefab is parented under the
    /// first source, given its clip and appended, up to maxAudioCount sources; with maxAudioCount
    /// 10 and ten copies playing, an eleventh call is dropped.
    /// </summary>
    public void PlayMultipleAudio(string audioName, System.Object owner)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        if (isSoundMute)
        {
            return;
        }
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            List<MultipleAudioUnit> audio = mutipleAudioDictionary[audioName];
            MultipleAudioUnit audioUnit = null;
            // The loop keeps overwriting, so the last idle source in the list is chosen.
            foreach (var unit in audio)
            {
                if (!unit.audio.isPlaying)
                {
                    audioUnit = unit;
                }
            }

            //new audio 
            if (audioUnit == null)
            {
                if (audio.Count >= maxAudioCount)
                {
                    return;
                }
                MultipleAudioUnit audioDefault = audio[0];


                GameObject newAudioCopy = GameObject.Instantiate(baseAudioPrefab);
                newAudioCopy.transform.SetParent(audioDefault.audio.transform, false);
                newAudioCopy.name = audioName;

                MultipleAudioUnit newAudio = new MultipleAudioUnit
                {
                    audioName = audioName,
                    audio = newAudioCopy.GetComponent<AudioSource>()
                };
                newAudio.audio.clip = audioDefault.audio.clip;
                audioUnit = newAudio;

                mutipleAudioDictionary[audioName].Add(newAudio);
            }
            audioUnit.owner = owner;
            audioUnit.audio.pitch = 1;
            audioUnit.audio.Play();
        }
    }

    /// <summary>
    /// Stops every source for audioName whose owner is the same reference; sources never started by
    /// PlayMultipleAudio have a null owner, so a null owner stops them. A null audioName throws
    /// from ContainsKey.
    /// </summary>
    public void StopMultipleAudio(string audioName, System.Object owner)
    {
        if (mutipleAudioDictionary.ContainsKey(audioName))
        {
            List<MultipleAudioUnit> audio = mutipleAudioDictionary[audioName];
            foreach (var unit in audio)
            {
                if (unit.owner == owner)
                    unit.audio.Stop();
            }
        }
    }
    #endregion PublicFunc
}
