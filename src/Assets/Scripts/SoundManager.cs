/*
 * Plays music and sound effects through two AudioSources, gated by the saved music and sound
 * settings. Clips come from LoadResourceController on first request and are cached per SoundType
 * in GetAudioClip. The play methods differ in pitch and rate limits: a random pitch for one-shots,
 * a fixed pitch for buttons, a cooldown for repeated sounds, and a play-only-when-idle rule for
 * the dolly sound.
 */
using DG.Tweening;
using GameKit.Dependencies.Utilities.Types;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    public AudioSource musicSource;
    public AudioSource soundSource;

    private float lastSoundTime;

    private Dictionary<SoundType, AudioClip> _allAudios;

    public override void Awake()
    {
        base.Awake();
    }

    public AudioClip GetAudioClip(SoundType soundType)
    {
        // The cache is created lazily so it exists even if GetAudioClip runs before Start.
        if (_allAudios == null)
        {
            _allAudios = new Dictionary<SoundType, AudioClip>();
        }

        if (_allAudios.ContainsKey(soundType))
        {
            return _allAudios[soundType];
        }

        var res = Singleton<LoadResourceController>.Instance.LoadAudioClip(soundType);
        // Null results are not cached, so a missing clip is looked up again on every request.
        if (res != null)
        {
            _allAudios[soundType] = res;
        }

        return res;
    }

    void Start()
    {
    }

    public void PlayBackgroundMusic(SoundType soundType)
    {
        // With music turned off nothing changes, so music already playing is not stopped here.
        if (DataSaveManager.configSetting.isOnMusic)
        {
            musicSource.clip = GetAudioClip(soundType);
            musicSource.Play();
        }
    }


    public void StopMusic()
    {
        musicSource.Stop();
    }
    public void PlaySoundOneShot(SoundType soundType)
    {
        if (DataSaveManager.configSetting.isOnSound)
        {
            // The pitch is set on the shared source, varying each one-shot between 0.8 and 1.2.
            soundSource.pitch = Random.Range(0.8f, 1.2f);
        
            var audioClip = GetAudioClip(soundType);
            soundSource.PlayOneShot(audioClip);
        }
    }
    /// <summary>
    /// Called every frame at 60 fps (about 0.017 s apart), this 0.1 s gap lets roughly every sixth
    /// call play.
    /// </summary>
    private float soundCooldown = 0.1f; // thời gian delay giữa các lần phát âm thanh

    public void PlaySoundContinuous(SoundType soundType)
    {
        // lastSoundTime is updated only when a sound actually plays, so skipped calls do not
        // extend the wait.
        if (DataSaveManager.configSetting.isOnSound && Time.time - lastSoundTime >= soundCooldown)
        {
            soundSource.pitch = Random.Range(0.85f, 1.1f);
            var audioClip = GetAudioClip(soundType);
            soundSource.PlayOneShot(audioClip);
            lastSoundTime = Time.time;
        }
    }

    public void PlayDollySound(SoundType soundType)
    {
        // The clip is loaded and cached even when sound is turned off.
        var audioClip = GetAudioClip(soundType);
        // Play replaces the source's clip, so it is only started when the source is idle.
        if (DataSaveManager.configSetting.isOnSound && !soundSource.isPlaying)
        {
            soundSource.clip = audioClip;
            soundSource.Play();
        }
    }

    public void PlaySoundOneShotButton(SoundType soundType)
    {
        if (DataSaveManager.configSetting.isOnSound)
        {
            // Resets the pitch left by the random-pitch methods so button sounds play at normal
            // pitch.
            soundSource.pitch = 1;
            var audioClip = GetAudioClip(soundType);
            soundSource.PlayOneShot(audioClip);
        }
    }

    public void StopSound()
    {
        soundSource.Stop();
    }

    #region SplitPS

    void OnSoundChange()
    {
    }

    void OnMusicChange()
    {
    }

    #endregion
}
