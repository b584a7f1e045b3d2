// Replacement for DOTween: the transform scale tween that localAPI plays (called members only).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal bool playing;
        internal abstract bool Step(float delta);
    }

    public abstract class Tweener : Tween { }

    sealed class ScaleTweener : Tweener
    {
        readonly Transform target;
        readonly float endValue;
        readonly float duration;
        Vector3 start;
        float elapsed;

        internal ScaleTweener(Transform target, float endValue, float duration)
        {
            this.target = target;
            this.endValue = endValue;
            this.duration = duration;
            start = target.localScale;
        }

        /// <summary>Moves the scale on; false once the tween is over.</summary>
        internal override bool Step(float delta)
        {
            if (target == null) return false;
            elapsed += delta;
            // Linear blend; DOTween's default ease is OutQuad, which slows toward the end.
            float t = duration > 0 ? Mathf.Clamp(elapsed / duration, 0, 1) : 1;
            target.localScale = start * (1 - t) + Vector3.one * endValue * t;
            return t < 1;
        }
    }

    /// <summary>The hidden object that runs the tweens each frame, kept across scene loads.</summary>
    sealed class TweenRunner : MonoBehaviour
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner instance;

        internal static void Run(Tween tween)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            if (!tweens.Contains(tween)) tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
                if (tween.playing && !tween.Step(Time.deltaTime)) tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            ScaleTweener tween = new ScaleTweener(target, endValue, duration);
            // The tween is registered but stays still until PlayForward; DOTween by default plays
            // a new tween at once.
            TweenRunner.Run(tween);
            return tween;
        }
    }

    public static class TweenExtensions
    {
        public static void PlayForward(this Tween t)
        {
            t.playing = true;
        }
    }
}
