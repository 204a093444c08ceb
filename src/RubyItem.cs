/*
 * A pooled pickup that reacts when a collider tagged "Car" enters its trigger. It fires a light
 * haptic, plays the collect animation and sound, shows "+2" in fever mode or "+1" otherwise, and
 * reports that same amount to missions and currency. Init resets the Collect trigger so that a
 * reused instance does not start out collecting.
 */
using UnityEngine;
using GarnoNo.Haptic;
using GarnoNo;
using TMPro;
using UnityEngine.SocialPlatforms;
using Vector3 = UnityEngine.Vector3;

public class RubyItem : PoolableObject
{
    [SerializeField]
    private TextMeshPro collectedAmount;


    void Awake()
    {
    }

    public override void Init()
    {
        animator.ResetTrigger("Collect");
    }

    public override void CleanUp()
    {
    }

    public void RubyCollected()
    {
        collectedAmount.text = MonoSingleton<GameManager>.Instance.IsFeverMode ? "+2" : "+1";
        
        animator.SetTrigger("Collect");

        MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.RubiesCollected, MonoSingleton<GameManager>.Instance.IsFeverMode ? 2 : 1); // mission!
        SoundManager.PlaySound(AudioTypes.RubyCollect); // sfx
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Car"))
        {
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
            RubyCollected();
            
            // This repeats the fever-mode choice made in RubyCollected. Both must change together,
            // or the shown, reported and granted amounts will differ.
            GameManager.Instance.IncreaseCurrency(GameManager.Instance.IsFeverMode ? 2 :1);
        }
    }
}
