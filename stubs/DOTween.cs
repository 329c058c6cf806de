// Stand-in for DOTween (DG.Tweening): tweens that move their value from where it is to its end over
// their duration, one engine frame at a time, and sequences that play tweens one after another.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public class Tween
    {
        internal Object target;
        internal float duration, elapsed;
        internal Func<Action<float>> begin;
        Action<float> apply;

        // True when the tween has finished, or its target is gone.
        internal virtual bool Advance(float seconds)
        {
            if (target is Object o && !o) return true;
            apply ??= begin();
            elapsed += seconds;
            // Progress here is linear in elapsed time, unlike DOTween, whose default ease is
            // OutQuad.
            apply(duration <= 0 ? 1 : Math.Min(1, elapsed / duration));
            return elapsed >= duration;
        }

        internal virtual void Restart()
        {
            elapsed = 0;
            // Clearing apply makes the next Advance re-read the start from the target's current
            // value, so a looped move begins at its end; DOTween rewinds to the original start.
            apply = null;
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> steps = new List<Tween>();
        int index;
        int loops = 1;

        public Sequence Append(Tween step)
        {
            DOTween.playing.Remove(step);
            steps.Add(step);
            return this;
        }

        public Sequence SetLoops(int count)
        {
            loops = count;
            return this;
        }

        public Sequence Play() => this;

        internal override bool Advance(float seconds)
        {
            for (; index < steps.Count; index++, seconds = 0)
                if (!steps[index].Advance(seconds)) return false;
            if (--loops == 0) return true;
            index = 0;
            steps.ForEach(s => s.Restart());
            return false;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> playing = new List<Tween>();

        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T tween) where T : Tween
        {
            playing.Add(tween);
            return tween;
        }

        internal static void Update(float seconds)
        {
            foreach (Tween t in playing.ToList())
                if (t.Advance(seconds)) playing.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static Tween To(Object target, float duration, Func<Action<float>> begin) =>
            DOTween.Play(new Tween { target = target, duration = duration, begin = begin });

        public static Tween DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { Vector3 from = t.position; return k => t.position = from + (end - from) * k; });

        public static Tween DOScale(this Transform t, float end, float duration) =>
            To(t, duration, () => { Vector3 from = t.localScale; return k => t.localScale = from + (Vector3.one * end - from) * k; });

        public static Tween DOFade(this AudioSource a, float end, float duration) =>
            To(a, duration, () => { float from = a.volume; return k => a.volume = from + (end - from) * k; });
    }
}
