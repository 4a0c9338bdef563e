/*
 * Owns four AudioSources, found as the children BGM, MidAndVoice, SoundEffect and Metronome of the
 * scene object GameStart/AudioManager. Background music and game voice exclude each other: PlayBGM
 * stops the voice and drops its clip, and PlayGameVoice stops the music. The voice clip is loaded
 * from an external OGG file by a coroutine. Voice and metronome both take their playback position
 * from UnityMidi.MidiPlayer's time so they line up with the MIDI. The BGM mute flag works as a
 * setting: PlayBGM respects it and ReSetBGMVolume clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;

/// <summary>
/// 音频控制器
/// 
///         音效分类存放
///         管理
/// 
/// 
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    /// <summary>
    /// Remembers the last requested BGM even while muted, so ReSetBGMVolume can start it again.
    /// </summary>
    private string lastAudioPath = string.Empty;
    #region 播放器 背景音乐 音效 音符
    public AudioSource audio_BGM;
    private AudioSource audio_gameVoice;
    private AudioSource soundEffect;
    private AudioSource metronomeVoice;
    #endregion
    /// <summary>
    /// Relies on GameStart/AudioManager existing in the scene; the component is added to that
    /// object rather than to a new one.
    /// </summary>
    public static AudioManager GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject go = GameObject.Find("GameStart/AudioManager");
            instance = go.AddComponent<AudioManager>();
            if (par != null)
            {
                go.transform.parent = par;
            }
        }
        return instance;
    }

    private void Awake()
    {
        audio_BGM = transform.Find("BGM").GetComponent<AudioSource>();
        audio_gameVoice = transform.Find("MidAndVoice").GetComponent<AudioSource>();
        soundEffect = transform.Find("SoundEffect").GetComponent<AudioSource>();
        metronomeVoice = transform.Find("Metronome").GetComponent<AudioSource>();
    }

    /// <summary>
    /// A missing file returns without any change; otherwise the voice is unmuted and the clip
    /// arrives asynchronously, so it is not ready when this returns.
    /// </summary>
    public void LoadExternalAudio(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }
        audio_gameVoice.mute = false;
        StartCoroutine(LoadExternalAuido(path));
    }

    IEnumerator LoadExternalAuido(string path)
    {
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip("file://" + path, AudioType.OGGVORBIS))
        {

            yield return uwr.SendWebRequest();
            // On success the clip is stored and GameManager.bool_audio is set; a failed request
            // changes nothing.
            if (!uwr.isNetworkError && !uwr.isHttpError)
            {
                AudioClip ac = DownloadHandlerAudioClip.GetContent(uwr);
                audio_gameVoice.clip = ac;
                Singleton<GameManager>.Instance.bool_audio = true;
            }
        }
    }

    

    #region 播放背景
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    public void PlayBGM(string path)
    {
        this.lastAudioPath = path;
        // While muted the path is only recorded and nothing plays.
        if (!this.audio_BGM.mute)
        {
            this.audio_BGM.clip = Resources.Load<AudioClip>(path);
            this.audio_BGM.mute = false;
            this.audio_BGM.loop = true;
            // Stopping the voice also clears its clip, so the voice must be loaded again before
            // PlayGameVoice does anything.
            this.StopGameVoice();
            this.audio_BGM.Play();
        }
    }
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    public void PlayBGM()
    {
        lastAudioPath = ResoursePath.Audio_BGM;
        if (!this.audio_BGM.mute)
        {
            this.audio_BGM.clip = Resources.Load<AudioClip>(ResoursePath.Audio_BGM);
            this.audio_BGM.mute = false;
            this.audio_BGM.loop = true;
            this.StopGameVoice();
            this.audio_BGM.Play();
        }
    }
    /// <summary>
    /// 停止背景音乐
    /// </summary>
    public void StopBGM()
    {
        this.audio_BGM.clip = null;
        this.audio_BGM.Stop();
    }
    public void MuteBGMPlayer()
    {
        this.audio_BGM.mute = true;
        this.StopBGM();
    }

    public void ReSetBGMVolume()
    {
        this.audio_BGM.mute = false;
        if (this.lastAudioPath != string.Empty)
        {
            this.PlayBGM(this.lastAudioPath);
        }
    }
    #endregion

    #region 游戏播放内容    人声和midi
    /// <summary>
    /// Does nothing until a clip is loaded; pitch follows runSpeed, and time is the MIDI player's
    /// CurrentTime divided by 1000, so 12500 gives 12.5 s.
    /// </summary>
    public void PlayGameVoice()
    {
        if (this.audio_gameVoice.clip != null)
        {
            audio_BGM.Stop();//播放人声 bgm停止
            this.audio_gameVoice.pitch = Singleton<GameManager>.Instance.runSpeed;
            this.audio_gameVoice.time = UnityMidi.MidiPlayer.GetInstance().CurrentTime / 1000f;
            this.audio_gameVoice.Play();
        }
    }
    /// <summary>
    /// 暂停游戏的音效  人声
    /// </summary>
    public void PauseGameVoice()
    {
        this.audio_gameVoice.Pause();
    }
    /// <summary>
    /// 停止游戏的音效  人声
    /// </summary>
    public void StopGameVoice()
    {
        this.audio_gameVoice.clip = null;
        this.audio_gameVoice.time = 0;
        this.audio_gameVoice.Stop();
    }

    /// <summary>
    /// Moves the voice to int_lastCurrentTime/1000 so it matches the MIDI player's last recorded
    /// time.
    /// </summary>
    public void ABDanAudio()
    {
        if (this.audio_gameVoice.clip != null)//更改人声时间
        {
            this.audio_gameVoice.time = UnityMidi.MidiPlayer.GetInstance().int_lastCurrentTime / 1000f;
        }
    }
    #endregion

    #region 播放音效
    /// <summary>
    /// Defaults to buttonClick when no name is given; each call loads a clip into the one source,
    /// so a new effect cuts off any effect still playing.
    /// </summary>
    public void PlaySoundEffect(string effectName = null)
    {
        string tempStr = string.Empty;
        if (effectName != null)
        {
            tempStr = "Audio/SoundEffect/" + effectName;
        }
        else
        {
            tempStr = "Audio/SoundEffect/buttonClick";
        }
        this.soundEffect.clip = Resources.Load<AudioClip>(tempStr);
        this.soundEffect.Play();
    }
    #endregion

    #region 播放节拍器

    public void PlayMetronome(float speed = 1f)
    {
        // Any exception is swallowed, so on failure the metronome simply does not start.
        try
        {
            float tempTempo = (float)(UnityMidi.MidiPlayer.GetInstance().Tempo) / 96.0f * Singleton<GameManager>.Instance.runSpeed;
            // The start offset is CurrentTime*Tempo/96, wrapped at 5000 and divided by 1000;
            // CurrentTime 3000 with Tempo 192 gives 6000 % 5000 = 1000, so 1 s.
            float temp = ((UnityMidi.MidiPlayer.GetInstance().CurrentTime * (UnityMidi.MidiPlayer.GetInstance().Tempo) / 96.0f) % 5000f) / 1000f;
            metronomeVoice.time = temp;
            metronomeVoice.pitch = speed;
            metronomeVoice.Play();
        }
        catch
        {

        }
    }
    public void PauseMetronome()
    {
        metronomeVoice.Pause();
    }
    /// <summary>
    /// Muting works through volume, so the metronome keeps running and keeps its position.
    /// </summary>
    public void MetronomeMute()
    {
        metronomeVoice.volume = 0f;
    }
    public void MetronomeUnMute()
    {
        metronomeVoice.volume = 1f;
    }
    public void StopMetronome()
    {
        metronomeVoice.time = 0;
        metronomeVoice.Stop();
    }

    /// <summary>
    /// Restarts from the beginning at the given pitch, ignoring the MIDI position.
    /// </summary>
    public void ResetMetronome(float speed = 1f)
    {
        metronomeVoice.time = 0;
        metronomeVoice.pitch = speed;
        metronomeVoice.Play();
    }
    #endregion
}
