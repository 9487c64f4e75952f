/*
 * Animates one mote counter: a fill bar showing the current count toward its max, a spark label,
 * and a ping for each added mote. SetData must run before Show or Skip, because both read the
 * stored MoteData and remainingMotes. Show fades in, then handles one mote at a time. For each
 * mote it raises onMoteCountIncrease so the listener updates startMoteCount and sparkCount, then
 * tweens the bar to the resulting percent.
 */
using BeastBreaker.Resources;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using UnityEngine.UI;
using Resource = BeastBreaker.Resources.Resource;
using DG.Tweening;
using System.Threading;
using UnityEngine.Serialization;
using System;

namespace BeastBreaker.Scoring
{
    public class MoteView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroupFader fader;
        [SerializeField] private ResourceLabelView sparkCount;
        [SerializeField] private Image moteCountFill;
        [SerializeField] private float delayBetweenMoteCount = 0.05f;
        [SerializeField] private PrefabPool pingsPool;

        private MoteData moteData;
        private int remainingMotes;

        public event Action<MoteData> onMoteCountIncrease;

        public void SetData(MoteData moteData)
        {
            this.moteData = moteData;
            sparkCount.SetResource(moteData.sparkCount);
            moteCountFill.fillAmount = moteData.startMoteCount.percent;
            remainingMotes = moteData.addedMoteCount;
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);
            while (remainingMotes > 0)
            {
                pingsPool.Spawn<PingView>().Animate();

                // Decrementing before the event and the await means a Skip during the tween raises
                // events only for motes not yet counted.
                remainingMotes -= 1;
                onMoteCountIncrease?.Invoke(moteData);
                // The handler has already wrapped a full count to 0, so the bar fills to the end first.
                var wrapped = moteData.startMoteCount.amount == 0;
                await new WaitForTween(moteCountFill.DOFillAmount(wrapped ? 1f : moteData.startMoteCount.percent, delayBetweenMoteCount)).ConfigureAwait(cancellationToken);

                // Empties the bar when the count reached its max.
                if (wrapped)
                    moteCountFill.fillAmount = 0;
            }

        }

        public void Skip()
        {
            fader.Skip();
            moteCountFill.DOKill(true);
            // The event is raised once for each uncounted mote, so the listener's wrapping still
            // runs for each one. The bar is then set to the final percent in one step. With max 8,
            // a count of 6 and 3 remaining, the count ends at 1 with one more spark.
            for (int i = 0; i < remainingMotes; i++)
            {
                onMoteCountIncrease?.Invoke(moteData);
            }
            moteCountFill.fillAmount = moteData.startMoteCount.percent;
        }
    }
}
