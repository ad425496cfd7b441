// Stand-in for Lean Touch (Carlos Wilkes): fingers read from UnityEngine.Input touches (or the mouse) once per frame, with their events; not Lean Touch's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    /// <summary>One finger on the screen (a touch, or the mouse when there are no touches).</summary>
    public class LeanFinger
    {
        public int Index;
        public float Age;
        public bool Set, LastSet, Tap, Swipe;
        public int TapCount;
        public Vector2 StartScreenPosition, LastScreenPosition, ScreenPosition;
        internal int m_Frame;

        public bool Down { get { return Set && !LastSet; } }
        public bool Up { get { return !Set && LastSet; } }
        public Vector2 ScreenDelta { get { return ScreenPosition - LastScreenPosition; } }
        public Vector2 SwipeDelta { get { return ScreenPosition - StartScreenPosition; } }
        public bool IsOverGui { get { return false; } }
        public Ray GetRay(Camera camera = null)
        {
            if (camera == null) camera = Camera.main;
            return camera != null ? camera.ScreenPointToRay(ScreenPosition) : new Ray(Vector3.zero, Vector3.forward);
        }
        public Vector3 GetWorldPosition(float distance, Camera camera = null)
        {
            if (camera == null) camera = Camera.main;
            return camera != null ? camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance)) : Vector3.zero;
        }
    }

    /// <summary>
    /// Tracks the fingers each frame (before scripts' Update) and raises the finger events. Works whether or not a LeanTouch
    /// component is in the scene: it hooks the player loop the first time the class is used.
    /// </summary>
    public class LeanTouch : MonoBehaviour
    {
        public static LeanTouch Instance;
        public static readonly List<LeanFinger> Fingers = new List<LeanFinger>();

        /// <summary>Seconds a finger may stay down and still make a tap or swipe.</summary>
        public static float TapThreshold = 0.2f;
        /// <summary>Pixels a finger must move (within TapThreshold) to make a swipe instead of a tap.</summary>
        public static float SwipeThreshold = 50f;
        public static bool SimulateMouse = true;

        public static event Action<LeanFinger> OnFingerDown, OnFingerSet, OnFingerUp, OnFingerTap, OnFingerSwipe;
        public static event Action<List<LeanFinger>> OnGesture;

        /// <summary>Ratio of the fingers' spread this frame to last frame (1 with fewer than two fingers).</summary>
        public static float PinchScale { get { Hook(); return s_PinchScale; } }
        /// <summary>Degrees the fingers turned this frame (0 with fewer than two fingers).</summary>
        public static float TwistDegrees { get { Hook(); return s_Twist; } }
        /// <summary>Average movement of the fingers this frame, in pixels.</summary>
        public static Vector2 DragDelta { get { Hook(); return s_Drag; } }

        static float s_PinchScale = 1f, s_Twist;
        static Vector2 s_Drag;
        static bool s_Hooked;
        static int s_LastFrame = -1;

        static LeanTouch() { Hook(); }
        static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            Engine.FrameStarted += UpdateFingers;
        }

        void Awake() { if (Instance == null) Instance = this; }
        void OnDestroy() { if (Instance == this) Instance = null; }

        static void UpdateFingers()
        {
            if (s_LastFrame == Time.frameCount) return;
            s_LastFrame = Time.frameCount;
            var live = new List<LeanFinger>();
            foreach (LeanFinger f in Fingers) { f.LastSet = f.Set; f.LastScreenPosition = f.ScreenPosition; f.Set = false; f.Tap = f.Swipe = false; }

            int n = Input.touchCount;
            if (n > 0)
                for (int i = 0; i < n; i++)
                {
                    Touch t = Input.GetTouch(i);
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                    live.Add(Track(t.fingerId, t.position));
                }
            else if (SimulateMouse && Input.GetMouseButton(0))
                live.Add(Track(0, Input.mousePosition));

            var lastPositions = new List<Vector2>();
            foreach (LeanFinger f in live) lastPositions.Add(f.LastSet ? f.LastScreenPosition : f.ScreenPosition);
            s_PinchScale = 1f; s_Twist = 0f; s_Drag = Vector2.zero;
            if (live.Count > 0)
            {
                Vector2 now = Vector2.zero, before = Vector2.zero;
                for (int i = 0; i < live.Count; i++) { now += live[i].ScreenPosition; before += lastPositions[i]; }
                now /= live.Count; before /= live.Count;
                s_Drag = now - before;
                if (live.Count >= 2)
                {
                    float dNow = 0f, dBefore = 0f;
                    for (int i = 0; i < live.Count; i++) { dNow += (live[i].ScreenPosition - now).magnitude; dBefore += (lastPositions[i] - before).magnitude; }
                    if (dBefore > 0f && dNow > 0f) s_PinchScale = dNow / dBefore;
                    Vector2 a = live[0].ScreenPosition - now, b = lastPositions[0] - before;
                    s_Twist = Mathf.DeltaAngle(Mathf.Atan2(b.y, b.x) * Mathf.Rad2Deg, Mathf.Atan2(a.y, a.x) * Mathf.Rad2Deg);
                }
            }

            foreach (LeanFinger f in Fingers.ToArray())
            {
                if (f.Set)
                {
                    f.Age += Time.unscaledDeltaTime;
                    if (f.Down) Raise(OnFingerDown, f);
                    Raise(OnFingerSet, f);
                }
                else if (f.Up)
                {
                    if (f.Age <= TapThreshold)
                    {
                        if (f.SwipeDelta.magnitude < SwipeThreshold) { f.Tap = true; f.TapCount++; Raise(OnFingerTap, f); }
                        else { f.Swipe = true; Raise(OnFingerSwipe, f); }
                    }
                    Raise(OnFingerUp, f);
                }
                else Fingers.Remove(f);
            }
            if (live.Count > 0 && OnGesture != null) OnGesture(live);
        }

        static LeanFinger Track(int index, Vector2 position)
        {
            LeanFinger f = Fingers.Find(x => x.Index == index && (x.Set || x.LastSet) && x.m_Frame != Time.frameCount);
            if (f == null || !f.LastSet)
            {
                if (f == null) { f = new LeanFinger { Index = index }; Fingers.Add(f); }
                f.Age = 0f; f.StartScreenPosition = f.LastScreenPosition = position; f.LastSet = false;
            }
            f.ScreenPosition = position; f.Set = true; f.m_Frame = Time.frameCount;
            return f;
        }

        static void Raise(Action<LeanFinger> e, LeanFinger f)
        {
            if (e == null) return;
            try { e(f); } catch (Exception ex) { Debug.LogException(ex); }
        }
    }
}
