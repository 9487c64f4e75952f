// Replacement for DOTween (DG.Tweening), which NuGet does not serve: a tween moves its value from
// where it is to the end value over its duration, frame by frame in the stand-in's Time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal object target;
        internal Action<float> setter;
        internal float from, to, duration, elapsed;
        private readonly TaskCompletionSource done = new TaskCompletionSource();

        /// <summary>False once the tween has completed or been killed.</summary>
        public bool IsActive() => !done.Task.IsCompleted;

        public Task WaitForCompletion() => done.Task;

        internal void Kill(bool complete)
        {
            if (complete)
                setter(to);
            DOTween.tweens.Remove(this);
            done.TrySetResult();
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();

        internal static void Update()
        {
            foreach (var tween in tweens.ToList())
            {
                tween.elapsed += Time.deltaTime;
                if (tween.elapsed >= tween.duration)
                    tween.Kill(true);
                else
                    tween.setter(tween.from + (tween.to - tween.from) * tween.elapsed / tween.duration);
            }
        }

        private static Tween To(object target, float from, Action<float> setter, float to, float duration)
        {
            var tween = new Tween { target = target, from = from, setter = setter, to = to, duration = duration };
            tweens.Add(tween);
            return tween;
        }

        public static Tween DOFade(this CanvasGroup target, float to, float duration) =>
            To(target, target.alpha, value => target.alpha = value, to, duration);

        public static Tween DOFillAmount(this Image target, float to, float duration) =>
            To(target, target.fillAmount, value => target.fillAmount = value, to, duration);

        public static Tween DOAnchorPosY(this RectTransform target, float to, float duration) =>
            To(target, target.anchoredPosition.y, value => target.anchoredPosition = new Vector2(target.anchoredPosition.x, value), to, duration);

        /// <summary>Kills the target's tweens, first setting each to its end value when complete.</summary>
        public static void DOKill(this Component target, bool complete)
        {
            foreach (var tween in tweens.Where(t => t.target == target).ToList())
                tween.Kill(complete);
        }
    }
}
