/*
 * Plays sounds through pooled SoundObjects from static entry points. PlaySound uses the AudioTypes
 * value as an index into the parallel clips and groups lists. The tire-screech pair fades one
 * stored SoundObject in and out with named iTween value tweens, which call that object's
 * VolumeControl, and stops it when the fade-out ends.
 */
using System;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// These concrete, non-generic subclasses let Unity serialize the lists as inspector fields.
/// </summary>
[Serializable]
public class ReorderableList_AudioClip : ReorderableList<AudioClip>
{

}

[Serializable]
public class ReorderableList_AudioMixerGroup : ReorderableList<AudioMixerGroup>
{

}

public class SoundManager : MonoSingleton<SoundManager>
{
    [SerializeField] private ReorderableList_AudioClip clips;
    [SerializeField] private ReorderableList_AudioMixerGroup groups;
    
    [Header("Tire Screeching Settings")]
    [SerializeField] private List<AudioClip> tireScreechingClips;
    private SoundObject tireScreeching;
    [SerializeField] AudioMixerGroup tireScreechingGroup;
    [SerializeField] float ThrottleMinT;
    [SerializeField] float ThrottleRate = 0.2f;
    [SerializeField] float ThrottleSwitchTime = 0.05f;
    [SerializeField] private float ThrottleMaxT = 1f; 
    [Range(0f, 1f)] public float ScreechVolume;


    private void Awake() 
    {

    }

    private void Start() 
    {

    }

    public static void PlayTireScreech(float transitionTime = 0.2f) 
    {
        // Each call takes a fresh pooled object and overwrites the stored reference, so
        // StopTireScreech acts only on the most recent screech.
        MonoSingleton<SoundManager>.Instance.tireScreeching = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<SoundObject>();
        MonoSingleton<SoundManager>.Instance.tireScreeching.Play(MonoSingleton<SoundManager>.Instance.tireScreechingClips.GetRandom(), MonoSingleton<SoundManager>.Instance.tireScreechingGroup);
        // The fade-in runs from the object's current volume up to 1. It is named so that
        // StopTireScreech can cancel it.
        iTween.ValueTo(MonoSingleton<SoundManager>.Instance.tireScreeching.gameObject, iTween.Hash("name", "TireScreechingOn", "from", MonoSingleton<SoundManager>.Instance.tireScreeching.volume, "to", 1f, "time", transitionTime, "onupdate", "VolumeControl", "easetype", iTween.EaseType.easeOutSine));
    }
    
    
    public static void StopTireScreech(float transitionTime = 0.2f)
    {
        // This requires an earlier PlayTireScreech call to have set tireScreeching. Cancelling the
        // fade-in keeps two tweens from fighting over the volume. The "Stop" completion message
        // then halts the source, which lets its cleanup deactivate it.
        iTween.StopByName(MonoSingleton<SoundManager>.Instance.tireScreeching.gameObject, "TireScreechingOn");
        iTween.ValueTo(MonoSingleton<SoundManager>.Instance.tireScreeching.gameObject, iTween.Hash("name", "TireScreechingOff", "from", MonoSingleton<SoundManager>.Instance.tireScreeching.volume, "to", 0f, "time", transitionTime, 
                           "onupdate", "VolumeControl",  "oncomplete", "Stop", "easetype", iTween.EaseType.easeOutSine));
    }

    private void OnTireScreechPlayVolumeUpdate(float val) 
    {
        MonoSingleton<SoundManager>.Instance.tireScreeching.volume = val;
    }

    private void OnTireScreechPlayVolumeComplete() 
    {
        MonoSingleton<SoundManager>.Instance.tireScreeching.Stop();
    }

    public static void PlaySound(AudioTypes sound)
    {
        // The enum's integer value must match a position in both lists. For example, a value of 3
        // plays clips[3] through groups[3].
        int i = (int) sound;
        SoundObject so = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<SoundObject>();
        so.transform.position = MonoSingleton<SoundManager>.Instance.transform.position;
        // The volume is reset because a pooled object may still hold a faded value from an earlier
        // use, such as 0 after a screech fade-out.
        so.volume = 1f;
        so.Play(MonoSingleton<SoundManager>.Instance.clips[i], MonoSingleton<SoundManager>.Instance.groups[i]);
    }
}
