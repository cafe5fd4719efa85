// Stand-in for DOTween (namespace DG.Tweening): tweens of a Transform's position and scale that run on the
// stand-in engine's frame time; only the members that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InOutQuad }

    public enum LoopType { Restart, Yoyo }

    public class Tweener
    {
        internal readonly Transform target;
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Vector3 end;
        private readonly float duration;
        private Vector3 start;
        private float delay, elapsed;
        private int loops = 1;
        private LoopType loopType;
        private Ease ease;
        private TweenCallback onStart, onComplete;
        private bool started;

        internal Tweener(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener OnStart(TweenCallback action) { onStart = action; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        // Moves the tween on by dt seconds; returns whether it has ended.
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return false;
            if (!started)
            {
                started = true;
                start = getter();
                if (onStart != null) onStart();
            }
            float time = elapsed - delay;
            bool ended = duration <= 0 || time >= duration * loops;
            int loop = ended ? loops - 1 : (int)(time / duration);
            float p = ended ? 1 : time / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            if (ease == Ease.InOutQuad) p = p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
            setter(start + (end - start) * p);
            if (ended && onComplete != null) onComplete();
            return ended;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        public static int TotalPlayingTweens() { return tweens.Count; }

        // A tween whose target is gone is dropped.
        internal static void Step(float dt)
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tween.target || tween.Step(dt)) tweens.Remove(tween);
            }
        }

        public static Tweener DOMove(this Transform transform, Vector3 end, float duration)
        {
            return new Tweener(transform, () => transform.position, v => transform.position = v, end, duration);
        }

        public static Tweener DOLocalMove(this Transform transform, Vector3 end, float duration)
        {
            return new Tweener(transform, () => transform.localPosition, v => transform.localPosition = v, end, duration);
        }

        public static Tweener DOScale(this Transform transform, Vector3 end, float duration)
        {
            return new Tweener(transform, () => transform.localScale, v => transform.localScale = v, end, duration);
        }

        public static Tweener DOScale(this Transform transform, float end, float duration)
        {
            return transform.DOScale(new Vector3(end, end, end), duration);
        }

        // Moves by the amount, adding to whatever else moves the transform.
        public static Tweener DOBlendableMoveBy(this Transform transform, Vector3 by, float duration)
        {
            Vector3 moved = new Vector3();
            return new Tweener(transform, () => moved, v => { transform.position += v - moved; moved = v; }, by, duration);
        }

        // Jumps the transform's tweens to their end.
        public static void DOComplete(this Transform transform)
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (tween.target == transform && tween.Step(float.PositiveInfinity)) tweens.Remove(tween);
            }
        }
    }
}
