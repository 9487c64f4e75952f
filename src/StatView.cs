/*
 * Shows one stat row. SetData stores the stat and writes its name, amount and a percentage label.
 * Show and Skip only pass through to the row's fader.
 */
using System.Threading;
using System.Threading.Tasks;
using BeastBreaker.Shared.StatTracking;
using TMPro;
using UnityEngine;

namespace BeastBreaker.Scoring
{
    public class StatView : MonoBehaviour, IAnimatedView
    {
        [SerializeField] private CanvasGroupFader fader;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text renownText;

        public StatData statData { get; private set; }

        public void SetData(StatData statData)
        {
            this.statData = statData;

            nameText.text = $"{statData.name} - {statData.amount}";
            // The fraction is scaled by 100 and then floored, so 0.057 displays as +5%.
            renownText.text = $"+{Mathf.FloorToInt(statData.CalculatePercentage() * 100f)}%";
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
