// The stand-in engine's own harness for the host and the tests (not an engine API): frames, input, scenes, reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace StandIn
{
    public static class Driver
    {
        public static float FrameTime = 1f / 60f;
        public static Action<string> Output = Console.WriteLine;

        // Stand-ins with static state subscribe in their static constructor; Reset runs them.
        public static event Action ResetHooks;

        // Destroys every object and clears all engine state; the subscriptions to ResetHooks stay.
        public static void Reset()
        {
            Runtime.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            LayerMask.Reset();
            Physics2D.Reset();
            UnityEngine.Random.InitState(UnityEngine.Random.DefaultSeed);
            FrameTime = 1f / 60f;
            ResetHooks?.Invoke();
        }

        public static void RegisterScene(string name, Action build) => Runtime.scenes[name] = build;

        public static void LoadScene(string name) => Runtime.LoadScene(name);

        public static void RegisterLayer(int index, string name) => LayerMask.names[index] = name;

        public static void Frame() => Runtime.Frame();

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Seconds(float s) => Frames((int)Math.Round(s / FrameTime));

        public static void Press() => Input.mouseHeld = true;

        public static void Release() => Input.mouseHeld = false;

        // A press held for one frame, then the release frame.
        public static void Tap()
        {
            Press();
            Frame();
            Release();
            Frame();
        }

        public static void Pointer(Vector3 screenPosition) => Input.mousePosition = screenPosition;

        // The key is down for one frame, then up the next.
        public static void Key(KeyCode key)
        {
            Input.keysHeld.Add(key);
            Frame();
            Input.keysHeld.Remove(key);
            Frame();
        }

        public static bool Click(Button button) => button != null && button.StandInClick();

        public static bool Scroll(ScrollRect view, float dx)
        {
            if (view == null || !view.isActiveAndEnabled) return false;
            view.StandInDrag(dx);
            return true;
        }

        public static IEnumerable<GameObject> Objects() => Runtime.SceneOrder();

        // The texts that the latest frame's OnGUI showed; ClickGui clicks the GUI button with that text next frame.
        public static IReadOnlyList<string> GuiShown() => GUILayout.StandInShown;

        public static void ClickGui(string text) => GUILayout.StandInPendingClick = text;

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent)
            {
                names.Insert(0, t.name);
            }
            return string.Join("/", names);
        }

        public static void Wire(UnityEventBase ev, UnityEngine.Object target, string method) => ev.AddPersistentCall(target, method);

        public static void SavePrefs(string path)
        {
            var json = new JObject();
            foreach (var pair in PlayerPrefs.values)
            {
                json[pair.Key] = JToken.FromObject(pair.Value);
            }
            File.WriteAllText(path, json.ToString());
        }

        public static void LoadPrefs(string path)
        {
            if (!File.Exists(path)) return;
            foreach (var pair in JObject.Parse(File.ReadAllText(path)))
            {
                var value = pair.Value;
                PlayerPrefs.values[pair.Key] = value.Type == JTokenType.Integer ? (int)value
                    : value.Type == JTokenType.Float ? (float)value : (object)(string)value;
            }
        }

        // OnApplicationQuit to every script on an active object.
        public static void Quit()
        {
            foreach (var go in Runtime.SceneOrder().Where(g => g.activeInHierarchy).ToArray())
            {
                foreach (var script in go.GetComponents<MonoBehaviour>())
                {
                    if (script.enabled && !script.destroyed) Messages.Send(script, "OnApplicationQuit");
                }
            }
        }
    }
}
