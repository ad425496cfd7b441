// Stand-in for Camera Path Animator (Jasper Stocker): a headless timeline that plays for its duration over frames and fires its events (no path is drawn or followed); not the plug-in's code.
using UnityEngine;

/// <summary>
/// Plays from Start (playOnStart) over animationTime seconds of game time; percentage runs 0..1 (1..0 in reverse modes).
/// In Once/Reverse mode it stops at the end and fires AnimationFinishedEvent; the loop modes wrap (firing AnimationLoopedEvent).
/// Seek jumps to a point; a Seek to the end finishes the animation on the next frame.
/// </summary>
public class CameraPathAnimator : MonoBehaviour
{
    public enum AnimationModes { Once, Loop, Reverse, ReverseLoop, PingPong }
    public delegate void AnimationStartedEventHandler();
    public delegate void AnimationPausedEventHandler();
    public delegate void AnimationStoppedEventHandler();
    public delegate void AnimationFinishedEventHandler();
    public delegate void AnimationLoopedEventHandler();

    public event AnimationStartedEventHandler AnimationStartedEvent;
    public event AnimationPausedEventHandler AnimationPausedEvent;
    public event AnimationStoppedEventHandler AnimationStoppedEvent;
    public event AnimationFinishedEventHandler AnimationFinishedEvent;
    public event AnimationLoopedEventHandler AnimationLoopedEvent;

    public AnimationModes animationMode = AnimationModes.Once;
    public bool playOnStart = true;
    /// <summary>Seconds the whole path takes.</summary>
    public float animationTime = 10f;
    public Transform animationObject;

    bool m_Playing, m_Forward = true;
    float m_Percentage;
    public bool isPlaying { get { return m_Playing; } }
    public float percentage { get { return m_Percentage; } }
    bool Reversed { get { return animationMode == AnimationModes.Reverse || animationMode == AnimationModes.ReverseLoop; } }

    void Start() { if (playOnStart) Play(); }

    public void Play()
    {
        if (m_Playing) return;
        if (Finished()) { m_Percentage = Reversed ? 1f : 0f; m_Forward = true; }
        m_Playing = true;
        if (AnimationStartedEvent != null) AnimationStartedEvent();
    }
    public void Pause() { if (!m_Playing) return; m_Playing = false; if (AnimationPausedEvent != null) AnimationPausedEvent(); }
    public void Stop()
    {
        m_Playing = false; m_Forward = true; m_Percentage = Reversed ? 1f : 0f;
        if (AnimationStoppedEvent != null) AnimationStoppedEvent();
    }
    public void Seek(float value) { m_Percentage = Mathf.Clamp01(value); }

    bool Finished() { return Reversed ? m_Percentage <= 0f : m_Percentage >= 1f; }

    void Update()
    {
        if (!m_Playing) return;
        bool atEnd = (animationMode == AnimationModes.Once && m_Percentage >= 1f) || (animationMode == AnimationModes.Reverse && m_Percentage <= 0f);
        if (!atEnd)
        {
            float step = animationTime > 0f ? Time.deltaTime / animationTime : 1f;
            bool up = Reversed ? !m_Forward : m_Forward;
            m_Percentage += up ? step : -step;
            switch (animationMode)
            {
                case AnimationModes.Loop: if (m_Percentage >= 1f) { m_Percentage -= 1f; Looped(); } return;
                case AnimationModes.ReverseLoop: if (m_Percentage <= 0f) { m_Percentage += 1f; Looped(); } return;
                case AnimationModes.PingPong:
                    if (m_Percentage >= 1f || m_Percentage <= 0f) { m_Percentage = Mathf.Clamp01(m_Percentage); m_Forward = !m_Forward; Looped(); }
                    return;
            }
            m_Percentage = Mathf.Clamp01(m_Percentage);
            if (!Finished()) return;
        }
        m_Playing = false;
        if (AnimationFinishedEvent != null) AnimationFinishedEvent();
    }
    void Looped() { if (AnimationLoopedEvent != null) AnimationLoopedEvent(); }
}
