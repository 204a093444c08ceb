/*
 * Tweens the particle emission rate up to 30 over 0.5 s, rotated to match the given road piece's z
 * angle, or down to 0 over 1.5 s. Each tween starts from the current rate and stops any running
 * tween first. Switching halfway through a fade therefore carries on from the value already
 * reached.
 */
using UnityEngine;
using GarnoNo;

public class SpeedParticle : RGMonoBehaviour
{
    public void StartEmitting(Transform lastRoadTransform)
    {
        // With a null road transform, both rotation and emission stay as they are.
        if (lastRoadTransform == null) return;

        // The road's local z rotation is applied here as this object's world rotation.
        float angle = lastRoadTransform.localRotation.eulerAngles.z;
        transform.rotation = Quaternion.Euler(0f, 0f, angle);

        var emission = particleSystem.emission;

        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", emission.rateOverTime.constant,
                "to", 30f,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeInSine,
                "onUpdate", "OnEmittionUpdate"
            )
        );
    }

    public void StopEmitting()
    {
        iTween.Stop(gameObject);
        var emission = particleSystem.emission;
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", emission.rateOverTime.constant,
                "to", 0f,
                "time", 1.5f,
                "easetype", iTween.EaseType.easeInSine,
                "onUpdate", "OnEmittionUpdate"
            )
        );
    }

    void OnEmittionUpdate(float value)
    {
        var emission = particleSystem.emission;
        // The emission module is a struct that passes through to its particle system, so assigning
        // on the local copy still changes the system's rate.
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(value);
    }
}
