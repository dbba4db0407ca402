// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays named clips by frame time and reports when a once-clip ends.
using System;
using UnityEngine;

/// <summary>
/// Plays the clips in <see cref="Clips"/>. The first clip is the default one. Time runs with
/// Time.deltaTime, so a zero time scale freezes the animation.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    /// <summary>The clip library, set by whoever builds the object (the host's prefabs).</summary>
    public tk2dSpriteAnimationClip[] Clips = new tk2dSpriteAnimationClip[0];

    /// <summary>Called when a once-clip reaches its end; assigned with <c>=</c>.</summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    private tk2dSpriteAnimationClip currentClip;
    private float clipTime;
    private bool playing;

    /// <summary>The first clip of the library, or null when it is empty.</summary>
    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return Clips.Length > 0 ? Clips[0] : null; }
    }

    /// <summary>The clip playing or last played; null until one is played.</summary>
    public tk2dSpriteAnimationClip CurrentClip
    {
        get { return currentClip; }
    }

    /// <summary>Seconds since the current clip started (wrapped for a looping clip).</summary>
    public float ClipTimeSeconds
    {
        get { return clipTime; }
    }

    /// <summary>The frame of the current clip shown at <see cref="ClipTimeSeconds"/>.</summary>
    public int CurrentFrame
    {
        get
        {
            if (currentClip == null || currentClip.frames.Length == 0)
            {
                return 0;
            }
            int frame = (int)(clipTime * currentClip.fps);
            return Math.Clamp(frame, 0, currentClip.frames.Length - 1);
        }
    }

    /// <summary>The clip with that name, or null.</summary>
    public tk2dSpriteAnimationClip GetClipByName(string _name)
    {
        foreach (tk2dSpriteAnimationClip clip in Clips)
        {
            if (clip.name == _name)
            {
                return clip;
            }
        }
        return null;
    }

    /// <summary>Plays the current clip (the default clip when none has played) from its start.</summary>
    public void Play()
    {
        playFrom(currentClip ?? DefaultClip, 0f);
    }

    /// <summary>Plays the named clip from its start; an unknown name changes nothing.</summary>
    public void Play(string _name)
    {
        playFrom(GetClipByName(_name), 0f);
    }

    /// <summary>Plays the current clip (or the default) from that many seconds in.</summary>
    public void PlayFrom(float _clipStartTime)
    {
        playFrom(currentClip ?? DefaultClip, _clipStartTime);
    }

    /// <summary>Jumps to that frame of the current clip (or the default) without starting or stopping it.</summary>
    public void SetFrame(int _currFrame)
    {
        currentClip = currentClip ?? DefaultClip;
        if (currentClip != null && currentClip.fps > 0f)
        {
            clipTime = _currFrame / currentClip.fps;
        }
    }

    private void playFrom(tk2dSpriteAnimationClip _clip, float _time)
    {
        if (_clip == null)
        {
            return;
        }
        currentClip = _clip;
        clipTime = _time;
        playing = true;
        wrapClipTime();
    }

    private void Update()
    {
        if (!playing || currentClip == null)
        {
            return;
        }
        clipTime += Time.deltaTime;
        if (wrapClipTime())
        {
            playing = false;
            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, currentClip);
            }
        }
    }

    /// <summary>
    /// Wraps a looping clip's time into its length. For a once-clip, holds the time at the end
    /// and returns true when the end is reached (at once for a clip with no frames or no fps).
    /// </summary>
    private bool wrapClipTime()
    {
        float length = currentClip.fps > 0f ? currentClip.frames.Length / currentClip.fps : 0f;
        if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
        {
            clipTime = length > 0f ? clipTime % length : 0f;
            return false;
        }
        // The slack absorbs float sums of frame times, so a clip ends in the frame in which a
        // WaitForSeconds of its length, started beside Play, resumes (coroutines run after Update).
        if (clipTime < length - 1e-4f)
        {
            return false;
        }
        clipTime = length;
        return true;
    }
}
