// Stand-in for iTween, an outside tweening script: a small working replacement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One component per tween on the tweened object; it ticks in Update and removes itself when done.
/// </summary>
public class iTween : MonoBehaviour
{
    // Grouped as In, Out, InOut per curve family; the order matters to Ease below.
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic,
        linear, spring, punch
    }

    public enum LoopType { none, loop, pingPong }

    private enum Kind { Value, Move, MoveBy, Scale, ScaleFrom, Rotate, RotateBy, Shake }

    private Kind kind;
    private Dictionary<string, object> args;
    private string tweenName;
    private float duration, delay, elapsed;
    private EaseType ease;
    private LoopType loop;
    private bool local, unscaled, started, dead, forward = true;
    private float[] from, to, current, moved;
    private int valueShape; // ValueTo: 1 float, 2 Vector2, 3 Vector3, 4 Color

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An unpaired last argument is dropped silently; real iTween logs an error for an odd
        // count and returns no table.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }
    public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }

    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.Kill();
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        if (target == null) return;
        foreach (var tween in target.GetComponents<iTween>())
        {
            if (tween.tweenName == name) tween.Kill();
        }
    }

    private static void Launch(GameObject target, Hashtable table, Kind kind)
    {
        if (target == null) return;
        var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in table)
        {
            args[entry.Key.ToString()] = entry.Value;
        }

        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.tweenName = args.TryGetValue("name", out var n) ? n as string : null;
        // Only "time" sets the length; real iTween also accepts "speed" and derives the time from
        // it, which this stub never reads.
        tween.duration = Number(args, "time", 1f);
        tween.delay = Number(args, "delay", 0f);
        tween.ease = ReadEnum(args, "easetype", EaseType.easeOutExpo);
        tween.loop = ReadEnum(args, "looptype", LoopType.none);
        tween.local = Flag(args, "islocal");
        tween.unscaled = Flag(args, "ignoretimescale");

        if (kind == Kind.Value)
        {
            tween.valueShape = Shape(args["from"]);
            tween.from = Components(args["from"], tween.valueShape);
            tween.to = Components(args["to"], tween.valueShape);
        }
        else if (kind == Kind.ScaleFrom)
        {
            // Jumps to the given scale now and returns to the current one.
            var scale = target.transform.localScale;
            tween.to = Components(scale, 3);
            tween.from = Targets(args, "scale", scale);
            target.transform.localScale = ToVector3(tween.from);
        }
    }

    private void Update()
    {
        if (dead) return;
        // A copy made by Instantiate has no settings of its own.
        if (args == null)
        {
            Kill();
            return;
        }
        float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            Begin();
            if (dead) return;
        }

        elapsed += dt;
        if (elapsed < duration)
        {
            Step(elapsed / duration);
            return;
        }

        if (loop == LoopType.none || duration <= 0f)
        {
            Finish();
            return;
        }

        elapsed %= duration;
        if (loop == LoopType.pingPong) forward = !forward;
        Step(elapsed / duration);
    }

    private void Begin()
    {
        started = true;
        var t = transform;
        switch (kind)
        {
            case Kind.Move:
                var position = local ? t.localPosition : t.position;
                from = Components(position, 3);
                to = Targets(args, "position", position);
                break;
            case Kind.MoveBy:
                // Tweens the offset and adds each step's change, so other movement is kept.
                from = new float[3];
                to = Amounts(1f);
                moved = new float[3];
                break;
            case Kind.Scale:
                from = Components(t.localScale, 3);
                to = Targets(args, "scale", t.localScale);
                break;
            case Kind.Rotate:
                var euler = (local ? t.localRotation : t.rotation).eulerAngles;
                from = Components(euler, 3);
                to = Targets(args, "rotation", euler);
                for (int i = 0; i < 3; i++)
                {
                    to[i] = from[i] + Mathf.DeltaAngle(from[i], to[i]);
                }
                break;
            case Kind.RotateBy:
                // Amounts are full turns: 0.25 is 90 degrees.
                from = Components(t.localRotation.eulerAngles, 3);
                to = Amounts(360f);
                for (int i = 0; i < 3; i++) to[i] += from[i];
                break;
            case Kind.Shake:
                from = Components(t.localRotation.eulerAngles, 3);
                to = (float[])from.Clone();
                break;
        }
        current = (float[])from.Clone();
        Callback("onstart", args.TryGetValue("onstartparams", out var p) ? p : null);
    }

    private void Step(float t)
    {
        if (kind == Kind.Shake)
        {
            // Random offsets within the amplitude, shrinking to nothing at the end.
            var amplitude = Amounts(1f);
            for (int i = 0; i < 3; i++)
            {
                current[i] = from[i] + amplitude[i] * (1f - t) * UnityEngine.Random.Range(-1f, 1f);
            }
        }
        else
        {
            float e = Ease(ease, forward ? t : 1f - t);
            for (int i = 0; i < current.Length; i++)
            {
                current[i] = from[i] + (to[i] - from[i]) * e;
            }
        }
        Apply();
    }

    private void Finish()
    {
        Array.Copy(ease == EaseType.punch ? from : to, current, current.Length);
        Apply();
        if (dead || this == null) return;
        Callback("oncomplete", args.TryGetValue("oncompleteparams", out var p) ? p : null);
        Kill();
    }

    private void Apply()
    {
        var t = transform;
        switch (kind)
        {
            case Kind.Move:
                if (local) t.localPosition = ToVector3(current);
                else t.position = ToVector3(current);
                break;
            case Kind.MoveBy:
                var step = ToVector3(current) - ToVector3(moved);
                if (local) t.localPosition += step;
                else t.position += step;
                Array.Copy(current, moved, 3);
                break;
            case Kind.Scale:
            case Kind.ScaleFrom:
                t.localScale = ToVector3(current);
                break;
            case Kind.Rotate:
                if (local) t.localRotation = Quaternion.Euler(ToVector3(current));
                else t.rotation = Quaternion.Euler(ToVector3(current));
                break;
            case Kind.RotateBy:
            case Kind.Shake:
                t.localRotation = Quaternion.Euler(ToVector3(current));
                break;
        }
        object value = kind == Kind.Value ? Value(current, valueShape)
            : args.TryGetValue("onupdateparams", out var p) ? p : null;
        Callback("onupdate", value);
    }

    private void Callback(string key, object value)
    {
        if (dead || !args.TryGetValue(key, out var method) || !(method is string name)) return;
        var receiver = gameObject;
        if (args.TryGetValue(key + "target", out var target))
        {
            receiver = target as GameObject;
        }
        if (receiver == null) return;
        receiver.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
    }

    private void Kill()
    {
        if (dead) return;
        dead = true;
        Destroy(this);
    }

    /// <summary>
    /// "x", "y", "z" as plain amounts (missing ones 0), scaled by factor.
    /// </summary>
    private float[] Amounts(float factor)
    {
        return new[] { Number(args, "x", 0f) * factor, Number(args, "y", 0f) * factor, Number(args, "z", 0f) * factor };
    }

    /// <summary>
    /// The whole Vector3 under key, or the current value with "x", "y", "z" replaced where given.
    /// </summary>
    private static float[] Targets(Dictionary<string, object> args, string key, Vector3 current)
    {
        if (args.TryGetValue(key, out var whole) && whole is Vector3 v) return Components(v, 3);
        return new[] { Number(args, "x", current.x), Number(args, "y", current.y), Number(args, "z", current.z) };
    }

    private static int Shape(object value)
    {
        if (value is Vector2) return 2;
        if (value is Vector3) return 3;
        if (value is Color) return 4;
        // A Rect falls through to the single-number case, where the conversion throws; real
        // iTween's ValueTo tweens Rect values too.
        return 1;
    }

    private static float[] Components(object value, int shape)
    {
        switch (value)
        {
            case Vector2 v2: return shape == 3 ? new[] { v2.x, v2.y, 0f } : new[] { v2.x, v2.y };
            case Vector3 v3: return shape == 2 ? new[] { v3.x, v3.y } : new[] { v3.x, v3.y, v3.z };
            case Color c: return new[] { c.r, c.g, c.b, c.a };
            default: return new[] { ToFloat(value) };
        }
    }

    private static object Value(float[] v, int shape)
    {
        switch (shape)
        {
            case 2: return new Vector2(v[0], v[1]);
            case 3: return new Vector3(v[0], v[1], v[2]);
            case 4: return new Color(v[0], v[1], v[2], v[3]);
            default: return v[0];
        }
    }

    private static Vector3 ToVector3(float[] v)
    {
        return new Vector3(v[0], v[1], v[2]);
    }

    private static float ToFloat(object value)
    {
        return Convert.ToSingle(value, CultureInfo.InvariantCulture);
    }

    private static float Number(Dictionary<string, object> args, string key, float fallback)
    {
        return args.TryGetValue(key, out var value) && value != null ? ToFloat(value) : fallback;
    }

    private static bool Flag(Dictionary<string, object> args, string key)
    {
        return args.TryGetValue(key, out var value) && value is bool b && b;
    }

    private static T ReadEnum<T>(Dictionary<string, object> args, string key, T fallback) where T : struct
    {
        if (!args.TryGetValue(key, out var value)) return fallback;
        if (value is T typed) return typed;
        return value is string s && Enum.TryParse(s, true, out T parsed) ? parsed : fallback;
    }

    private static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.linear:
                return t;
            case EaseType.spring:
                // Overshoots and settles on the target.
                return 1f - Mathf.Cos(t * Mathf.PI * 2.5f) * (1f - t) * (1f - t) * (1f - t);
            case EaseType.punch:
                // Kicks toward the target and swings back to the start.
                return Mathf.Sin(t * Mathf.PI * 4f) * Mathf.Pow(2f, -6f * t);
        }

        int family = (int)type / 3;
        switch ((int)type % 3)
        {
            case 0: return EaseIn(family, t);
            case 1: return 1f - EaseIn(family, 1f - t);
            default: return t < 0.5f ? EaseIn(family, 2f * t) / 2f : 1f - EaseIn(family, 2f - 2f * t) / 2f;
        }
    }

    /// <summary>
    /// The ease-in curve of a family, from 0 at t = 0 to 1 at t = 1.
    /// </summary>
    private static float EaseIn(int family, float t)
    {
        switch (family)
        {
            case 0: return t * t;
            case 1: return t * t * t;
            case 2: return t * t * t * t;
            case 3: return t * t * t * t * t;
            case 4: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case 6: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
            case 7: return 1f - BounceOut(1f - t);
            case 8: return t * t * (2.70158f * t - 1.70158f);
            default:
                if (t <= 0f || t >= 1f) return t;
                return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
        }
    }

    private static float BounceOut(float t)
    {
        // Four parabolic hops of shrinking height.
        const float k = 7.5625f;
        if (t < 1f / 2.75f) return k * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }
}
