/*
 * Fades the CanvasGroup on the same object. Show tweens its alpha to 1 over duration and awaits
 * the tween with the caller's cancellation token. Skip completes any running tween and forces full
 * opacity. Hide sets alpha to 0 at once.
 */
using UnityEngine;
using DG.Tweening;
using System.Threading.Tasks;
using UnityAsync;
using System.Threading;

namespace BeastBreaker.Scoring
{
    public class CanvasGroupFader : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private float duration = 1f;
        [SerializeField] private bool autoHide = true;

        private CanvasGroup canvasGroup;

        private void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();

            // Starting at alpha 0 gives a later Show a fade in from invisible.
            if (autoHide)
                Hide();
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await new WaitForTween(canvasGroup.DOFade(1, duration)).ConfigureAwait(cancellationToken);
        }

        public void Skip()
        {
            // Completing and killing the running fade first keeps it from writing over the alpha
            // set below.
            canvasGroup.DOKill(true);
            canvasGroup.alpha = 1f;
        }

        public void Hide()
        {
            canvasGroup.alpha = 0f;
        }
    }
}
