// Small working replacement for DOTween (outside code that no registry here serves): only the members that the
// scripts call. Tweens advance in the engine stand-in's frame loop by Time.deltaTime, from the value the target
// has when they start; a tween whose target is destroyed stops quietly, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        OutBack,
        OutSine,
        InOutSine
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast
    }

    public abstract class Tween
    {
        internal object _target;
        internal GameObject _link;
        internal float _duration;
        internal float _elapsed;
        internal int _loops = 1;
        internal LoopType _loopType;
        /// <summary>
        /// A tween left at Unset moves linearly here, whereas DOTween applies its default ease,
        /// OutQuad unless changed.
        /// </summary>
        internal Ease _ease;
        internal Action _onComplete;
        internal bool _started;
        internal bool _killed;

        internal bool Gone => _killed || _target is UnityEngine.Object target && !target || _link is not null && !_link;

        internal abstract void Begin();

        /// <summary>Sets the target at the eased progress, which OutBack takes past 1.</summary>
        internal abstract void Apply(float progress);

        internal void Show(float progress)
        {
            if (!_started)
            {
                _started = true;
                Begin();
            }
            Apply(Evaluate(_ease, progress));
        }

        /// <summary>Advances by one frame; false once the tween is over or gone.</summary>
        internal bool Advance()
        {
            if (Gone) return false;
            var elapsed = _elapsed += Time.deltaTime;
            var cycle = _duration > 0f ? (int)(elapsed / _duration) : int.MaxValue;
            var done = _loops >= 0 && cycle >= _loops;
            var progress = done ? 1f : elapsed / _duration - cycle;
            if (_loopType == LoopType.Yoyo && (done ? _loops - 1 : cycle) % 2 == 1) progress = 1f - progress;
            Show(progress);
            if (done) _onComplete?.Invoke();
            return !done;
        }

        private static float Evaluate(Ease ease, float t) => ease switch
        {
            Ease.OutBack => 1f + 2.70158f * MathF.Pow(t - 1f, 3f) + 1.70158f * MathF.Pow(t - 1f, 2f),
            Ease.OutSine => MathF.Sin(t * MathF.PI / 2f),
            Ease.InOutSine => -(MathF.Cos(MathF.PI * t) - 1f) / 2f,
            _ => t
        };
    }

    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;

        /// <summary>begin reads the start value and gives the setter for a progress.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            _target = target;
            _duration = duration;
            _begin = begin;
            DOTween.Add(this);
        }

        internal override void Begin() => _apply = _begin();

        internal override void Apply(float progress) => _apply(progress);
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new();
        private float _lastAt;

        /// <summary>Puts the tween after everything already in the sequence.</summary>
        public Sequence Append(Tween tween) => Insert(_duration, tween);

        /// <summary>Runs the tween together with the last appended one.</summary>
        public Sequence Join(Tween tween) => Insert(_lastAt, tween);

        private Sequence Insert(float at, Tween tween)
        {
            DOTween.Remove(tween);
            _lastAt = at;
            _items.Add((at, tween));
            _duration = Math.Max(_duration, at + tween._duration);
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Apply(float progress)
        {
            var time = progress * _duration;
            foreach (var (at, tween) in _items.Where(item => time >= item.at && !item.tween.Gone))
            {
                // Nested tweens are only shown, never advanced, so their OnComplete never runs,
                // unlike DOTween, which fires the callbacks of tweens nested in a sequence.
                tween.Show(tween._duration > 0f ? Math.Min(1f, (time - at) / tween._duration) : 1f);
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _running = new();

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        /// <summary>Kills every running tween of that target.</summary>
        public static int Kill(object targetOrId)
        {
            var killed = _running.Where(t => Equals(t._target, targetOrId)).ToList();
            foreach (var tween in killed)
            {
                tween._killed = true;
                _running.Remove(tween);
            }
            return killed.Count;
        }

        internal static void Add(Tween tween) => _running.Add(tween);

        internal static void Remove(Tween tween) => _running.Remove(tween);

        internal static void Tick()
        {
            foreach (var tween in _running.ToList())
            {
                if (!tween.Advance()) _running.Remove(tween);
            }
        }

        internal static void Clear() => _running.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween._ease = ease;
            return tween;
        }

        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween._loops = loops;
            tween._loopType = loopType;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween._onComplete = action;
            return tween;
        }

        /// <summary>The tween is killed when that object goes.</summary>
        public static T SetLink<T>(this T tween, GameObject gameObject) where T : Tween
        {
            tween._link = gameObject;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new(target, duration, () =>
            {
                var start = target.localScale;
                return t => target.localScale = start + (endValue - start) * t;
            });

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new(target, duration, () =>
            {
                var start = target.rotation.eulerAngles;
                // Euler angles are blended directly, so going from 350 to 10 degrees turns 340
                // degrees backwards, whereas DOTween's RotateMode.Fast takes the shortest route,
                // 20 degrees.
                return t => target.rotation = new Quaternion { eulerAngles = start + (endValue - start) * t };
            });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, (start, _, t) => Lerp(start, endValue, t), duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, (start, now, t) => Fade(start, now, endValue, t), duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, (start, _, t) => Lerp(start, endValue, t), duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            ColorTween(target, () => target.color, c => target.color = c, (start, now, t) => Fade(start, now, endValue, t), duration);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            new(target, duration, () =>
            {
                var start = target.volume;
                return t => target.volume = start + (endValue - start) * t;
            });

        /// <summary>at gives the colour for the start colour, the current one and the progress.</summary>
        private static Tweener ColorTween(object target, Func<Color> get, Action<Color> set, Func<Color, Color, float, Color> at, float duration) =>
            new(target, duration, () =>
            {
                var start = get();
                return t => set(at(start, get(), t));
            });

        private static Color Lerp(Color a, Color b, float t) =>
            new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        /// <summary>A fade changes the alpha alone.</summary>
        private static Color Fade(Color start, Color now, float endValue, float t) => new(now.r, now.g, now.b, start.a + (endValue - start.a) * t);
    }
}

namespace DG.Tweening.Core
{
    // Named only in the scripts' usings: a namespace exists across assemblies only with a type in it.
    internal static class Namespace
    {
    }
}
