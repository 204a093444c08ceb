using System.Collections;
using GarnoNo;
using UnityEngine;

/// <summary>
/// A pooled tire mark drawn behind one wheel while the car drifts.
/// </summary>
public class WheelTrail : PoolableObject
{
    [SerializeField] private TrailRenderer trail;

    public override void Init()
    {
        trail.Clear();
        trail.emitting = true;
    }

    public override void CleanUp()
    {
    }

    public void ChangeTrailColor(Color color)
    {
        trail.startColor = color;
        trail.endColor = color;
    }

    public void ChangeSortingLayer(string sortingLayer)
    {
        trail.sortingLayerName = sortingLayer;
    }

    /// <summary>
    /// Stops drawing; the mark already drawn fades over the trail's time, then the object goes
    /// back to the pool.
    /// </summary>
    public void Fadeout()
    {
        trail.emitting = false;
        StartCoroutine(DeactivateAfterFade());
    }

    private IEnumerator DeactivateAfterFade()
    {
        yield return new WaitForSeconds(trail.time);
        Deactivate();
    }
}
