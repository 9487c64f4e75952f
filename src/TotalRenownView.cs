/*
 * Shows the renown total through a ResourceLabelView and sets the level image's fill to
 * actualRenown over nextLevel, redrawn whenever actualRenown changes. As a step of the results
 * sequence it only fades its group in, and Skip jumps that fade to its end.
 */
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Scoring
{
    /// <summary>
    /// The total renown, and the level bar filled to actualRenown over nextLevel; both follow every
    /// change.
    /// </summary>
    public class TotalRenownView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroupFader fader;
        [SerializeField] private ResourceLabelView totalRenownLabel;
        [SerializeField] private Image levelFill;

        private Resource nextLevel;
        private Resource actualRenown;

        public void SetResources(Resource totalRenown, Resource nextLevel, Resource actualRenown)
        {
            totalRenownLabel.SetResource(totalRenown);
            this.nextLevel = nextLevel;
            this.actualRenown = actualRenown;
            actualRenown.onChange += RefreshLevelFill;
            // Draws the fill now, since onChange fires only on later changes.
            RefreshLevelFill();
        }

        private void RefreshLevelFill()
        {
            // The float cast keeps 16,500 over 20,000 at 0.825 instead of integer division's 0.
            levelFill.fillAmount = (float)actualRenown.amount / nextLevel.amount;
        }

        public async Task Show(CancellationToken cancellationToken)
        {
            await fader.Show(cancellationToken);
        }

        public void Skip()
        {
            fader.Skip();
        }
    }
}
