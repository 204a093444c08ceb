/*
 * Moves a pooled ruby sprite to MoveTarget in local space by one of two flights, then reports its
 * value and shrinks away. DistortedMovement steers it with a per-frame coroutine whose sideways
 * push fades out over time. TwoStepMovement uses iTween to spread it outward first and then move
 * it to the target. Either way, OnRubyReach gets RubyValue on arrival and FadeOut ends in
 * Deactivate; CleanUp then resets the ruby for reuse. The iTween callbacks are public methods
 * named by string in the tween hashes.
 */
using GarnoNo;
using UnityEngine;

namespace GarnoNo.RubyFlow
{
  /// <summary>
  /// Settings for DistortedMovement; Speed is in local units per second when the distance factor is
  /// 1.
  /// </summary>
  [System.Serializable]
  public class DistortedMovementSettings
  {
    public float Delay;
    public Vector2 DistortionDirection;
    public float DistortionMagnitude = 1;
    public float DistortionFadeTime = 1;
    public float Speed = 1000;
  }

  /// <summary>
  /// Settings for TwoStepMovement; the spread distance is picked at random between the minimum and
  /// maximum speed values.
  /// </summary>
  [System.Serializable]
  public class TwoStepMovementSettings
  {
    public float Delay;

    public Vector2 SpreadDirection;
    public iTween.EaseType SpreadEaseType;
    public iTween.EaseType MoveEaseType;

    public float SpreadTime = 1;
    public float SpreadMinSpeed = 25;
    public float SpreadMaxSpeed = 100;

    public float MoveTime = 1;
  }

  public class Ruby : PoolableObject
  {
    public Vector2 MoveTarget;
    public ulong RubyValue;

    [Header("Distorted Movement")] public DistortedMovementSettings DistortedMovementSettings;

    [Header("Two Step Movement")] public TwoStepMovementSettings TwoStepMovementSettings;

    public UnityEngine.Events.UnityAction<ulong> OnRubyReach;

    private float distortionMagnitude;

    public void DistortedMovement()
    {
      StartCoroutine(DistortedFlowRoutine());
    }

    public void TwoStepMovement()
    {
      TwoStepFlowRoutine();
    }

    private System.Collections.IEnumerator DistortedFlowRoutine()
    {
      yield return new WaitForSeconds(DistortedMovementSettings.Delay);
      image.enabled = true;
      
      StartCoroutine(DistortionDiminishRoutine());
      
      var distanceVector = (MoveTarget - transform.localPosition.xy());
      
      // The flight ends within 3 local units of the target, which is a squared distance of 9.
      while (distanceVector.sqrMagnitude > 9)
      {
        var distortionAmount = (DistortedMovementSettings.DistortionDirection.normalized * distortionMagnitude);
        // Slows on approach: full speed at 100 units or more away, half speed at 50.
        var distanceMagnitude = Mathf.Clamp01(distanceVector.magnitude / 100f);
        
        // Adding the fading distortion to the unit direction bends the path; once the distortion
        // reaches zero the ruby heads straight in.
        var displacement = (distanceVector.normalized + distortionAmount) * DistortedMovementSettings.Speed * TimeManager.DeltaTime * distanceMagnitude;

        transform.localPosition += displacement.xy0();
        
        yield return null;
        distanceVector = (MoveTarget - transform.localPosition.xy());
      }
      
      if (OnRubyReach != null) OnRubyReach(RubyValue);
      
      FadeOut();
    }

    /// <summary>
    /// Example with DistortionMagnitude 2 and a fade time of 1: after 0.5 seconds the push is 1,
    /// and it is 0 once the fade time has passed.
    /// </summary>
    private System.Collections.IEnumerator DistortionDiminishRoutine()
    {
      var timer = 0f; 
      var baseDistortion = DistortedMovementSettings.DistortionMagnitude; 
      // The fade works on a copy, so the settings keep their magnitude for the next flight; fade
      // times of 0.1 or less leave the distortion as set.
      distortionMagnitude = baseDistortion;
      while( timer < DistortedMovementSettings.DistortionFadeTime && DistortedMovementSettings.DistortionFadeTime > .1f)
      {
        var t = timer / DistortedMovementSettings.DistortionFadeTime;
        distortionMagnitude = Mathf.Lerp(baseDistortion, 0, t);
        timer += TimeManager.DeltaTime;
        yield return null;
      }
      if(DistortedMovementSettings.DistortionFadeTime > .1f)
        distortionMagnitude = 0;
    }

    private void TwoStepFlowRoutine()
    {
      var setting = TwoStepMovementSettings;
      // Example: minimum 25, maximum 100 and direction (0,1), starting from (10,0), lands
      // somewhere between (10,25) and (10,100).
      var spreadSpeed = UnityEngine.Random.Range(setting.SpreadMinSpeed, setting.SpreadMaxSpeed);

      var position = setting.SpreadDirection.normalized * spreadSpeed;
      position += transform.localPosition.xy();

      System.Collections.Hashtable param = iTween.Hash("name", "Spread", "x", position.x,"y", position.y, "islocal", true, "time", setting.SpreadTime,
          "delay", setting.Delay, "easetype", setting.SpreadEaseType, "oncomplete", "OnSpreadComplete", "onstart",
          "OnSpreadStart");
      // The move and the scale both wait setting.Delay; OnSpreadStart shows the image when the
      // move begins.
      iTween.MoveTo(gameObject, param);

      param = iTween.Hash("name", "SpreadScale", "scale", Vector3.zero, "time", setting.SpreadTime, "delay",
        setting.Delay, "easetype", setting.SpreadEaseType);

      // ScaleFrom grows the ruby from zero to its current scale during the spread.
      iTween.ScaleFrom(gameObject, param);
    }

    public void OnSpreadStart()
    {
      image.enabled = true;
    }

    public void OnSpreadComplete()
    {
      var setting = TwoStepMovementSettings;

      // The second step starts only when the spread completes, heading to MoveTarget over
      // MoveTime.
      System.Collections.Hashtable param = iTween.Hash("name", "TwoStepMove", "x", MoveTarget.x, "y", MoveTarget.y, "islocal",
        true, "time", setting.MoveTime,
        "easetype", setting.MoveEaseType, "oncomplete", "OnMoveComplete");

      iTween.MoveTo(gameObject, param);
    }

    public void OnMoveComplete()
    {
      if (OnRubyReach != null) OnRubyReach(RubyValue);
      
      FadeOut();
    }

    private void FadeOut()
    {
      // Shrinks to zero in 0.2 seconds; OnComplete then returns the ruby to its pool.
      System.Collections.Hashtable param = iTween.Hash("name", "FadeOut", "time", .2f, "scale",
          UnityEngine.Vector3.zero, "easetype", iTween.EaseType.easeInBack, "oncomplete", "OnComplete");

      iTween.ScaleTo(this.gameObject, param);
    }

    public void OnComplete()
    {
      Deactivate();
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Undoes what a flight leaves behind: the zero scale from FadeOut, the shown image and the
    /// subscribed callback, so a reused ruby does not report to an old listener.
    /// </summary>
    public override void CleanUp()
    {
      StopParticle();
      if (image != null)
      {
        image.enabled = false;
      }
      transform.localScale = UnityEngine.Vector3.one;
      OnRubyReach = null;
    }

    private void StartParticle()
    {
      particleSystem.Clear();
      particleSystem.Play();
    }

    private void StopParticle()
    {
      if (particleSystem != null)
      {
        particleSystem.Stop();
      }
    }

    /// <summary>
    /// Sets the sorting layer and order on the particle renderer.
    /// </summary>
    public void SetLayerSettings(int layerID, int orderlayer)
    {
      ParticleSystemRenderer psr = particleSystem.GetComponent<ParticleSystemRenderer>();
      psr.sortingLayerID = layerID;
      psr.sortingOrder = orderlayer;
    }
  }
}
