/*
 * Plays a pooled ping. Animate resets the rect to the anchored position captured in Awake, tweens
 * its Y to targetY over duration, then despawns itself into parentPool when the tween completes.
 * The reset matters because a reused instance would otherwise start from where its last run ended.
 */
using DG.Tweening;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    public class PingView : MonoBehaviour
    {
        [SerializeField] float targetY = 50f;
        [SerializeField] private float duration = 0.2f;
        [SerializeField] private PrefabPool parentPool;

        private Vector2 startPos;
        private RectTransform rectTransform;

        private void Awake()
        {
            rectTransform = transform as RectTransform;
            startPos = rectTransform.anchoredPosition;
        }

        public async void Animate()
        {
            rectTransform.anchoredPosition = startPos;
            await rectTransform.DOAnchorPosY(targetY, duration).WaitForCompletion();
            parentPool.Despawn(gameObject);
        }
    }
}
