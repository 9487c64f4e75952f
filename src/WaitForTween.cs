using DG.Tweening;
using UnityAsync;

namespace BeastBreaker
{
    /// <summary>
    /// Done once its tween has completed or been killed.
    /// </summary>
    public class WaitForTween : IAwaitInstruction
    {
        private readonly Tween tween;

        public WaitForTween(Tween tween)
        {
            this.tween = tween;
        }

        public bool IsCompleted() => !tween.IsActive();
    }
}
