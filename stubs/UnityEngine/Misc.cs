// Stand-in for the Unity engine (UnityEngine): Debug log, audio, particles, navigation and small platform services; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Log to a settable writer (default standard error) and to Application's log callbacks.</summary>
    public static class Debug
    {
        static readonly object s_Lock = new object();
        static TextWriter s_Writer;
        /// <summary>Where the log goes (default: the current standard error).</summary>
        public static TextWriter writer { get { return s_Writer ?? Console.Error; } set { s_Writer = value; } }
        public static bool logEnabled = true;
        /// <summary>Errors and exceptions logged since the last Engine.Reset.</summary>
        public static int errorCount;
        public static bool isDebugBuild { get; set; }
        public static bool developerConsoleVisible { get; set; }

        static void Write(LogType type, object message, Exception e = null)
        {
            string text = message == null ? "Null" : message.ToString();
            string stack = e != null ? e.StackTrace ?? "" : "";
            lock (s_Lock)
            {
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) errorCount++;
                if (logEnabled && writer != null)
                {
                    string tag = type == LogType.Log ? "" : "[" + type + "] ";
                    writer.WriteLine(tag + text + (e != null ? "\n" + stack : ""));
                    writer.Flush();
                }
            }
            try { Application.DispatchLog(text, stack, type); } catch (Exception) { }
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here, as in each overload that takes one; Unity uses it to
        /// link the console message to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "null" : exception.GetType().FullName + ": " + exception.Message, exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }
        /// <summary>
        /// DrawLine and DrawRay have empty bodies in this stub, unlike Unity, which draws the line
        /// in the Scene view for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Here Break only writes a plain log line reading "Debug.Break", unlike Unity, which
        /// pauses the editor.
        /// </summary>
        public static void Break() { Write(LogType.Log, "Debug.Break"); }
        public static void DebugBreak() { }
        public static void ClearDeveloperConsole() { }
    }

    // ---- audio ----
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

    public sealed class AudioClip : Object
    {
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public bool isReadyToPlay { get { return true; } }
        public bool loadInBackground { get { return false; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) { return Create(name, lengthSamples, channels, frequency, stream); }
        /// <summary>
        /// GetData zero-fills the whole array, ignoring the clip and offsetSamples, and returns
        /// true; Unity copies the clip's actual sample data into the array.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) { if (data != null) Array.Clear(data, 0, data.Length); return true; }
        /// <summary>
        /// SetData ignores its arguments and stores nothing, so a later GetData still returns
        /// zeros; Unity writes the samples into the clip.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples) { return true; }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    /// <summary>Plays nothing; a playing source stays playing for its clip's length (or forever when looping).</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused, m_PlayedOnAwake;
        float m_Delay;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int timeSamples { get { return clip != null ? (int)(time * clip.frequency) : 0; } set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; } }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float pan { get; set; }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float panLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        /// <summary>Clips played with PlayOneShot, oldest first (what the start program can report as heard).</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() { m_Playing = true; m_Paused = false; m_Delay = 0f; time = 0f; }
        public void Play(ulong delay) { Play(); m_Delay = delay / 44100f; }
        public void PlayDelayed(float delay) { Play(); m_Delay = delay; }
        /// <summary>
        /// The scheduled time is ignored and playback starts at once, unlike Unity, which starts
        /// the source at that time on the audio DSP clock.
        /// </summary>
        public void PlayScheduled(double time) { Play(); }
        public void Stop() { m_Playing = false; m_Paused = false; time = 0f; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) { oneShots.Add(clip); if (oneShots.Count > 64) oneShots.RemoveAt(0); } }
        /// <summary>
        /// Both PlayClipAtPoint overloads have empty bodies, unlike Unity, which creates a
        /// temporary object with an AudioSource at the position, plays the clip and destroys the
        /// object afterwards.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
        /// <summary>
        /// GetOutputData and GetSpectrumData only clear the array, unlike Unity, which fills it
        /// with the source's current output samples or frequency spectrum.
        /// </summary>
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }

        internal override void EngineEnable()
        {
            if (playOnAwake && !m_PlayedOnAwake && clip != null) { m_PlayedOnAwake = true; Play(); }
        }
        internal override void EngineDisable() { m_Playing = false; }
        internal override void EngineUpdate()
        {
            if (!m_Playing || m_Paused) return;
            float dt = Time.unscaledDeltaTime;
            if (m_Delay > 0f) { m_Delay -= dt; return; }
            time += dt * Mathf.Abs(pitch);
            float len = clip != null ? clip.length : 0f;
            if (time >= len)
            {
                if (loop && len > 0f) time = Mathf.Repeat(time, len);
                else { m_Playing = false; time = 0f; }
            }
        }
    }
    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
    }

    // ---- particles ----
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }
    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused, m_PlayedOnAwake;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public int maxParticles { get; set; } = 1000;
        public uint randomSeed { get; set; }
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public float time { get; set; }
        /// <summary>
        /// The count is an estimate from playback time, not from live particles. For example, with
        /// time 2, startLifetime 5 and emissionRate 10, it gives min(1000, 2 × 10) = 20. Unity
        /// reports the number of particles actually alive.
        /// </summary>
        public int particleCount { get { return isPlaying && enableEmission ? Math.Min(maxParticles, (int)(Mathf.Min(time, startLifetime) * emissionRate)) : 0; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing; } }
        public bool IsAlive() { return IsAlive(true); }
        /// <summary>
        /// The result is just whether the system is playing; withChildren and particles still alive
        /// are ignored. Unity also reports a system as alive while it still has live particles.
        /// </summary>
        public bool IsAlive(bool withChildren) { return m_Playing; }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { if (!p.m_Playing) p.time = 0f; p.m_Playing = true; p.m_Paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) if (p.m_Playing) p.m_Paused = true; }
        public void Clear() { Clear(true); }
        /// <summary>
        /// Clear has an empty body, unlike Unity, which removes all of the system's particles.
        /// </summary>
        public void Clear(bool withChildren) { }
        /// <summary>
        /// The count is ignored. Here Emit only starts a stopped system with its time reset, unlike
        /// Unity, which emits that many particles immediately without starting playback.
        /// </summary>
        public void Emit(int count) { if (!m_Playing) { m_Playing = true; time = 0f; } }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Family(withChildren)) { if (restart) p.time = 0f; p.m_Playing = true; p.m_Paused = true; p.Advance(t); }
        }

        internal override void EngineAwake()
        {
            if (playOnAwake && !m_PlayedOnAwake) { m_PlayedOnAwake = true; m_Playing = true; time = 0f; }
        }
        internal override void EngineUpdate() { if (m_Playing && !m_Paused) Advance(Time.deltaTime * playbackSpeed); }
        void Advance(float dt)
        {
            time += dt;
            if (!loop && time >= startDelay + duration + startLifetime) { m_Playing = false; m_Paused = false; }
            else if (loop && time > duration && duration > 0f) time = Mathf.Repeat(time, duration);
        }
    }

    // ---- navigation (Unity 4: in the UnityEngine namespace) ----
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum NavMeshObstacleShape { Capsule = 0, Box = 1 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }
    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners { get { return m_Corners; } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { m_Corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }
    /// <summary>The whole world is walkable: a path is the straight line.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>
        /// This always succeeds and returns the source position itself, ignoring maxDistance and
        /// areaMask. Unity returns the nearest point on the NavMesh within maxDistance, or false
        /// when there is none.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.up, distance = Vector3.Distance(sourcePosition, targetPosition) };
            return false;
        }
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask) { hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up }; return true; }
        /// <summary>
        /// Both lookups return 0 for any name, unlike Unity, which returns the index for the named
        /// area and -1 for a name that is not defined.
        /// </summary>
        public static int GetAreaFromName(string areaName) { return 0; }
        public static int GetNavMeshLayerFromName(string layerName) { return 0; }
        public static float avoidancePredictionTime { get; set; } = 2f;
        public static int pathfindingIterationsPerFrame { get; set; } = 100;
    }

    /// <summary>Moves its transform straight toward the destination at speed (turning to face it when updateRotation).</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath, m_Stopped;
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int avoidancePriority { get; set; } = 50;
        public int walkableMask { get; set; } = -1;
        public int areaMask { get { return walkableMask; } set { walkableMask = value; } }
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity { get { return m_HasPath && !m_Stopped ? (m_Destination - transform.position).normalized * speed : Vector3.zero; } }
        public Vector3 nextPosition { get { return transform.position; } set { transform.position = value; } }
        public Vector3 steeringTarget { get { return m_Destination; } }
        public bool isOnNavMesh { get { return true; } }
        public bool isOnOffMeshLink { get { return false; } }
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return m_HasPath; } }
        public bool isPathStale { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return m_HasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
        public Vector3 pathEndPosition { get { return m_HasPath ? m_Destination : transform.position; } }
        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }
        public bool isStopped { get { return m_Stopped; } set { m_Stopped = value; } }
        public Vector3 destination { get { return m_HasPath ? m_Destination : transform.position; } set { SetDestination(value); } }
        public NavMeshPath path
        {
            get { var p = new NavMeshPath(); if (m_HasPath) NavMesh.CalculatePath(transform.position, m_Destination, -1, p); return p; }
            set { if (value != null && value.corners.Length > 0) SetDestination(value.corners[value.corners.Length - 1]); }
        }

        public bool SetDestination(Vector3 target) { m_Destination = target; m_HasPath = true; return true; }
        public bool SetPath(NavMeshPath p) { path = p; return p != null; }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath p) { return NavMesh.CalculatePath(transform.position, targetPosition, -1, p); }
        public void Stop() { m_Stopped = true; velocity = Vector3.zero; }
        public void Stop(bool stopUpdates) { Stop(); }
        public void Resume() { m_Stopped = false; }
        public void ResetPath() { m_HasPath = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; m_HasPath = false; velocity = Vector3.zero; return true; }
        public void Move(Vector3 offset) { transform.position += offset; }
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit) { return NavMesh.SamplePosition(transform.position, out hit, maxDistance, areaMask); }
        public bool FindClosestEdge(out NavMeshHit hit) { return NavMesh.FindClosestEdge(transform.position, out hit, -1); }
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { return NavMesh.Raycast(transform.position, targetPosition, out hit, -1); }
        public void CompleteOffMeshLink() { }
        public void ActivateCurrentOffMeshLink(bool activated) { }
        public float GetAreaCost(int areaIndex) { return 1f; }
        public void SetAreaCost(int areaIndex, float areaCost) { }

        /// <summary>
        /// Movement ignores acceleration, autoBraking and obstacle avoidance, which Unity applies;
        /// each frame the agent moves at full speed in a straight line. For example, with speed 3.5
        /// and deltaTime 0.02 it moves 0.07, or less if it would pass stoppingDistance from the
        /// destination.
        /// </summary>
        internal override void EngineUpdate()
        {
            if (!m_HasPath || m_Stopped) { if (!m_HasPath) velocity = Vector3.zero; return; }
            float dt = Time.deltaTime;
            Vector3 pos = transform.position, to = m_Destination - pos;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 1e-3f) || dt <= 0f) { velocity = Vector3.zero; return; }
            float step = Mathf.Min(speed * dt, dist - stoppingDistance);
            if (step <= 0f) { velocity = Vector3.zero; return; }
            Vector3 dir = to / dist;
            velocity = dir * speed;
            if (updatePosition) transform.position = pos + dir * step;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public bool carveOnlyStationary { get; set; } = true;
        public float carvingMoveThreshold { get; set; } = 0.1f;
        public float carvingTimeToStationary { get; set; } = 0.5f;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public NavMeshObstacleShape shape { get; set; }
        public Vector3 velocity { get; set; }
    }

    // ---- platform services ----
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    /// <summary>
    /// The device properties return fixed values (or settable ones), unlike Unity, which reports
    /// the real hardware. The exceptions are operatingSystem and processorCount, which come from
    /// the .NET environment.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "headless-device-0001";
        public static string deviceModel { get; set; } = "Headless";
        public static string deviceName { get; set; } = "headless";
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return "headless"; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return "none"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsVibration { get { return false; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static int maxTextureSize { get { return 4096; } }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }
    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
    public enum iOSActivityIndicatorStyle { DontShow = -1, WhiteLarge = 0, White = 1, Gray = 2 }
    /// <summary>No device: the activity indicator and vibrations are only recorded (ActivityIndicatorShown, VibrateCount).</summary>
    public static class Handheld
    {
        static int s_Style = -1;
        public static bool use32BitDisplayBuffer { get; set; } = true;
        public static bool ActivityIndicatorShown { get; private set; }
        public static int VibrateCount { get; private set; }
        public static void Vibrate() { VibrateCount++; }
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { s_Style = (int)style; }
        public static void SetActivityIndicatorStyle(iOSActivityIndicatorStyle style) { s_Style = (int)style; }
        public static int GetActivityIndicatorStyle() { return s_Style; }
        public static void StartActivityIndicator() { ActivityIndicatorShown = s_Style != -1; }
        public static void StopActivityIndicator() { ActivityIndicatorShown = false; }
        public static bool PlayFullScreenMovie(string path) { return true; }
    }
    public static class iPhoneSettings
    {
        public static string systemVersion { get { return "0.0"; } }
        public static string name { get { return SystemInfo.deviceName; } }
        public static string model { get { return SystemInfo.deviceModel; } }
    }
    /// <summary>No Java VM: calls do nothing and return default values.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void SetStatic<T>(string fieldName, T val) { }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }
    public class TouchScreenKeyboard
    {
        public string text { get; set; } = "";
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }
        public static bool isSupported { get { return false; } }
        public static Rect area { get { return new Rect(); } }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        { return new TouchScreenKeyboard { text = text ?? "", active = true }; }
    }

    public static class Social
    {
        /// <summary>The social platform (e.g. Google Play Games' when it activates); default: a local one whose sign-in fails.</summary>
        public static ISocialPlatform Active { get; set; } = new LocalSocialPlatform();
        /// <summary>Test switch: lets the default platform's sign-in succeed (nothing in the game sets it).</summary>
        public static bool TestAllowSignIn;
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }

    // ---- immediate-mode GUI: nothing is drawn; the player loop calls OnGUI once a frame, a button answers a press ----
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }
    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public static GUIContent none { get { return new GUIContent(); } }
    }
    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
        static string s_Pressed;
        static int s_DrawFrame = -1;
        static List<string> s_Drawn = new List<string>();
        /// <summary>Headless driver: a click on the button reading text, answered by the next Button of that text drawn.</summary>
        public static void Press(string text) { s_Pressed = text; }
        /// <summary>The buttons drawn in the last OnGUI pass, in order.</summary>
        public static string[] Drawn { get { return s_Drawn.ToArray(); } }
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            if (s_DrawFrame != Time.frameCount) { s_DrawFrame = Time.frameCount; s_Drawn = new List<string>(); }
            s_Drawn.Add(text);
            if (text != s_Pressed) return false;
            s_Pressed = null;
            return true;
        }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return false; }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        /// <summary>
        /// TextField and TextArea return the text unchanged, and Toggle and HorizontalSlider return
        /// their value unchanged. Unity returns whatever the user has edited or clicked.
        /// </summary>
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
    public static class GUIUtility
    {
        /// <summary>The clipboard (kept in memory).</summary>
        public static string systemCopyBuffer { get; set; } = "";
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        public static Vector2 ScreenToGUIPoint(Vector2 p) { return p; }
        public static Vector2 GUIToScreenPoint(Vector2 p) { return p; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
    }
    public class LocalUser : ILocalUser
    {
        public string userName { get { return "Lerpz"; } }
        public string id { get { return "0"; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Online; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get; set; }
        public bool underage { get { return false; } }
        public void Authenticate(Action<bool> callback) { Social.Active.Authenticate(this, callback); }
    }
    /// <summary>Default platform: no service to sign in to, so sign-in is refused unless a test set Social.TestAllowSignIn;
    /// scores and achievement progress are accepted (callback true) and recorded in Reports.</summary>
    public class LocalSocialPlatform : ISocialPlatform
    {
        readonly LocalUser m_User = new LocalUser();
        public readonly System.Collections.Generic.List<string> Reports = new System.Collections.Generic.List<string>();
        public ILocalUser localUser { get { return m_User; } }
        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            bool ok = Social.TestAllowSignIn;
            LocalUser lu = user as LocalUser;
            if (lu != null) lu.authenticated = ok;
            if (callback != null) callback(ok);
        }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Reports.Add("achievement:" + achievementID + "=" + progress); if (callback != null) callback(true); }
        public void ReportScore(long score, string board, Action<bool> callback) { Reports.Add("score:" + board + "=" + score); if (callback != null) callback(true); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}
