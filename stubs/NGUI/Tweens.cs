// Replacement for the NGUI UI kit: tweens that run in game time, and the play-tween trigger.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
}

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once = 0, Loop = 1, PingPong = 2 }

    public Style style;
    public AnimationCurve animationCurve;
    public float duration = 1f;

    readonly List<EventDelegate.Callback> finished = new List<EventDelegate.Callback>();
    float factor;
    float direction = 1;

    /// <summary>The way the tween last ran: forward (1) or in reverse (-1).</summary>
    internal AnimationOrTween.Direction playDirection
    {
        get { return direction < 0 ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        if (!finished.Contains(del)) finished.Add(del);
    }

    public virtual void Play(bool forward)
    {
        direction = forward ? 1 : -1;
        enabled = true;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void ResetToBeginning()
    {
        factor = direction < 0 ? 1 : 0;
        Sample(factor);
    }

    void Update()
    {
        // Steps by Time.deltaTime, so Time.timeScale slows or stops it; NGUI tweens have
        // ignoreTimeScale on by default and run in real time.
        factor += direction * (duration > 0 ? Time.deltaTime / duration : 1);
        if (style == Style.Loop && factor > 1) factor -= 1;
        else if (style == Style.PingPong && (factor > 1 || factor < 0))
        {
            factor = factor > 1 ? 2 - factor : -factor;
            direction = -direction;
        }
        if (style == Style.Once && (factor >= 1 || factor <= 0))
        {
            factor = Mathf.Clamp(factor, 0, 1);
            Sample(factor);
            enabled = false;
            foreach (EventDelegate.Callback callback in finished.ToArray()) callback();
            return;
        }
        Sample(factor);
    }

    void Sample(float at)
    {
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(at) : at);
    }

    protected abstract void OnUpdate(float value);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float value)
    {
        transform.localPosition = from * (1 - value) + to * value;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float value)
    {
        transform.localScale = from * (1 - value) + to * value;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1;
    internal float to = 1;

    protected override void OnUpdate(float value)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.alpha = from * (1 - value) + to * value;
    }
}

/// <summary>Plays the tweens on a target; when they end in the given direction the target is switched off.</summary>
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public AnimationOrTween.DisableCondition disableWhenFinished = AnimationOrTween.DisableCondition.DoNotDisable;
    UITweener[] playing;

    public void Play(bool forward)
    {
        GameObject go = tweenTarget == null ? gameObject : tweenTarget;
        if (!go.activeInHierarchy) NGUITools.SetActive(go, true);
        playing = go.GetComponents<UITweener>();
        if (playing.Length == 0 && disableWhenFinished != AnimationOrTween.DisableCondition.DoNotDisable)
            NGUITools.SetActive(go, false);
        foreach (UITweener tween in playing) tween.Play(forward);
    }

    void Update()
    {
        if (disableWhenFinished == AnimationOrTween.DisableCondition.DoNotDisable || playing == null) return;
        bool properDirection = true;
        foreach (UITweener tween in playing)
        {
            if (tween == null) continue;
            if (tween.enabled) return;
            if ((int)tween.playDirection != (int)disableWhenFinished) properDirection = false;
        }
        if (properDirection) NGUITools.SetActive(tweenTarget == null ? gameObject : tweenTarget, false);
        playing = null;
    }
}
