/*
 * A pooled wrapper around the attached AudioSource: it sets the clip and mixer group, plays, and
 * deactivates itself once playback has ended. The AudioSource is looked up on first access and
 * cached after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using GarnoNo;

public class SoundObject : PoolableObject
{
    private AudioSource _source;
    
    public AudioClip Clip {
        get { return source.clip; }
        set { source.clip = value; }
    }

    public AudioMixerGroup Group {
        get { return source.outputAudioMixerGroup; }
        set { source.outputAudioMixerGroup = value; }
    }

    public float volume {
        get { return source.volume; }
        set { source.volume = value; }
    }

    private AudioSource source {
        get { return _source ?? (_source = GetComponent<AudioSource>()); }
    }


    public void Play(AudioClip clip, AudioMixerGroup group)
    {
        Clip = clip;
        Group = group;

        source.Play();
        StartCoroutine(CleanupRoutine());
    }

    public void Stop()
    {
        source.Stop();
    }

    private IEnumerator CleanupRoutine()
    {
        // After waiting one frame, this polls isPlaying each frame. It deactivates the object once
        // the source stops, whether playback ended on its own or Stop was called.
        yield return null;

        while (source.isPlaying)
            yield return null;

        Deactivate();
    }

    public override void CleanUp() { }
    public override void Init() { }

    /// <summary>
    /// Called by name from the iTween volume fades in SoundManager.
    /// </summary>
    public void VolumeControl(float val) 
    {
        volume = val;
    }
}
