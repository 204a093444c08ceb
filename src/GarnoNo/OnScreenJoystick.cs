/*
 * Turns presses of mouse button 0 into a floating virtual stick. The base appears where the press
 * starts, the head follows the pointer within MovementRange, and the base is dragged along when
 * the pointer goes far past it. Horizontal and Vertical each read from -1 to 1. On release the Raw
 * values drop to zero at once, while Horizontal and Vertical ease back to zero.
 */
using System;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
  public class OnScreenJoystick : MonoBehaviour
  {
    public Image JoystickHead;
    public bool IsJoystickEnabled = true;
    public float MovementRange = 50;

    [Range(1, 5)] public float JoystickFollowRate = 1.5f;

    public Vector2 LastReading = Vector2.zero;
    private RectTransform _rt;
    private RectTransform rt
    {
      get
      {
        if (_rt == null)
        {
          _rt = GetComponent<RectTransform>();
        }
        return _rt;
      }
    }

    public Vector2 StartPosition;
    public bool IsJoystickActive;
    public bool IsSmoothing;

    public float SmoothingSpeed = 1;

    public float HorizontalRaw;
    public float VerticalRaw;
    
    public float Horizontal;
    public float Vertical;

    void Start()
    {
    }

    void Update()
    {
      if (IsJoystickEnabled)
      {
        ProcessJoystick();
      }
    }

    private void ProcessJoystick()
    {
      if (Input.GetMouseButtonDown(0))
      { 
        IsJoystickActive = true;
        HandleInput();
      }
      
      // A release is detected when the button is no longer held while the stick is active.
      // LastReading keeps the final raw values as the starting point for smoothing.
      if(Input.GetMouseButton(0) == false && IsJoystickActive)
      {
        IsJoystickActive = false;
        IsSmoothing = true;
        LastReading = new Vector2(HorizontalRaw,VerticalRaw);
        HorizontalRaw =  VerticalRaw = 0;
      }

      if (IsJoystickActive)
      {
        HandleJoystickHead();
      }
      else
      {
        HandleSmoothing();
      }

      // The base and head are visible only while the stick is held.
      var background = GetComponent<Image>();

      JoystickHead.enabled = IsJoystickActive;
      background.enabled = IsJoystickActive;
    }

    private void HandleSmoothing()
    {
      if (IsSmoothing)
      { 
        // Lerping by a frame-scaled fraction decays the reading gradually; it snaps to zero once
        // both axes are under 0.01.
        LastReading = Vector2.Lerp(LastReading, Vector2.zero, TimeManager.PlayerDeltaTime * SmoothingSpeed );

        if (Mathf.Abs(LastReading.x) < .01f && Mathf.Abs(LastReading.y) < .01f)
        {
          IsSmoothing = false;
          LastReading = Vector2.zero;
        }

        Horizontal = LastReading.x;
        Vertical =LastReading.y;

      }
    }

    private void HandleJoystickHead()
    {
      var sqrMovementRange = MovementRange * MovementRange;
      
      var inputPos = Input.mousePosition.xy();
      var posDif = inputPos - StartPosition;
      Vector2 normalizedPosDiff = posDif.normalized;

      // Example with MovementRange 50 and JoystickFollowRate 1.5: a pointer 100 away is beyond 75,
      // so the base moves 25 toward it and the head is pinned at 50, reading magnitude 1. A
      // pointer 25 away reads 0.5.
      if (posDif.sqrMagnitude > sqrMovementRange)
      {
        if (posDif.sqrMagnitude > sqrMovementRange*JoystickFollowRate*JoystickFollowRate)
        {
          Vector2 extra = normalizedPosDiff * (posDif.magnitude - (MovementRange*JoystickFollowRate));
          rt.position +=  (extra.xy0());
          StartPosition = rt.position;
        }
        
        posDif = normalizedPosDiff * MovementRange;
      }
      else
      {
        normalizedPosDiff*= posDif.magnitude / MovementRange;
      }

      HorizontalRaw = Horizontal = normalizedPosDiff.x ;
      VerticalRaw = Vertical = normalizedPosDiff.y;

      JoystickHead.transform.localPosition = posDif;
    }

    private void HandleInput()
    {
      var pos = Input.mousePosition;
      // Centres both base and head on the press point and records it as the origin that later
      // offsets are measured from.
      JoystickHead.transform.position = pos;
      rt.position = pos;
      StartPosition = pos;
    }
  }
}
