/*
 * Builds one pooled MoteView for each MoteData entry and plays them as a group. Each SetData call
 * adds to the views already held. Show fades the panel in, then shows each view in turn and awaits
 * each before starting the next. Skip finishes the fade and every view at once. Each view's
 * mote-count event is passed on through this class's own onMoteCountIncrease, so a listener
 * subscribes only here.
 */
using BeastBreaker.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    public class MoteData
    {
        public Resource startMoteCount;
        public int addedMoteCount;
        public Resource sparkCount;
    }

    public class CollectedMotesView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private PrefabPool moteViewPool;
        [SerializeField] private CanvasGroupFader fader;

        private List<MoteView> views = new List<MoteView>();

        public event Action<MoteData> onMoteCountIncrease;

        public void SetData(IEnumerable<MoteData> moteData)
        {
            foreach (var data in moteData)
            {
                var moteView = moteViewPool.Spawn<MoteView>();
                moteView.SetData(data);
                moteView.onMoteCountIncrease += OnMoteCountIncrease;
                views.Add(moteView);
            }
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);
            foreach (var view in views)
                await view.Show(cancellationToken);
        }

        public void Skip()
        {
            fader.Skip();
            foreach (var view in views)
                view.Skip();
        }

        private void OnMoteCountIncrease(MoteData moteData)
        {
            onMoteCountIncrease?.Invoke(moteData);
        }
    }
}
