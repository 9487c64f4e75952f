using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Shared.StatTracking;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    /// <summary>
    /// Shows one pooled row per stat, fading the list in before the rows play one after another.
    /// </summary>
    public class StatsListView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroupFader fader;
        [SerializeField] private PrefabPool statViewPool;

        private List<StatView> views = new List<StatView>();

        public event Action<StatData> onStatShown;

        public void SetData(IEnumerable<StatData> stats)
        {
            foreach (var statData in stats)
            {
                var statView = statViewPool.Spawn<StatView>();
                statView.SetData(statData);
                views.Add(statView);
            }
        }

        /// <summary>
        /// Raises onStatShown just after each row is shown, so the screen adds its renown.
        /// </summary>
        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);
            foreach (var view in views)
            {
                await view.Show(cancellationToken);
                onStatShown?.Invoke(view.statData);
            }
        }

        /// <summary>
        /// Raises nothing: the screen sets the totals from the data on a skip.
        /// </summary>
        public void Skip()
        {
            fader.Skip();
            foreach (var view in views)
                view.Skip();
        }
    }
}
