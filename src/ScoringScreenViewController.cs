/*
 * Runs the scoring screen after an expedition. OnReceivedData reads the scene data and fills the
 * title, stat lists and mote view. It subscribes to their events, sets the starting renown values,
 * then calls PlayAnimation, which shows each IAnimatedView in order after a short delay. Each
 * shown stat and each added mote goes through the event handlers into shared Resource objects, so
 * the renown bar and mote counter move as the views animate. A key press during playback skips
 * everything and sets the final totals directly. The return-home button saves the computed level
 * and experience and changes scene.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Shared;
using BeastBreaker.Shared.StatTracking;
using TMPro;
using UnityAsync;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BeastBreaker.Scoring
{
    public class ScoringScreenViewController : MonoBehaviour, ISceneDataReceiver
    {
        #region SERIALIZED

        [SerializeField] private TMP_Text titleText;
        [SerializeField] private CanvasGroupFader titleFader;

        [SerializeField] private TotalRenownView totalRenownView;

        [SerializeField] private StatsListView trackingStats;
        [SerializeField] private StatsListView battleStats;

        [SerializeField] private CollectedMotesView collectedMotesView;

        [SerializeField] private CanvasGroupFader companionFader;

        [SerializeField] private Button returnHomeButton;
        [SerializeField] private CanvasGroupFader returnHomeFader;

        #endregion SERIALIZED

        /// <summary>
        /// totalRenown counts renown earned on this screen, actualRenown is progress within the
        /// current level, and level is the renown level. nextLevel is the per-level threshold, used
        /// both as actualRenown's max and in CalculateActualRenown.
        /// </summary>
        private Resource totalRenown;
        private Resource nextLevel;
        private Resource actualRenown;
        private Resource level;
        /// <summary>
        /// Read on every use, so sceneData must already be set by OnReceivedData.
        /// </summary>
        private int baseRenownReward => sceneData.GetData<ExpeditionData>().renownReward;

        /// <summary>
        /// Set from the start of PlayAnimation until it finishes and null otherwise; Update uses it
        /// to decide whether a key press starts the debug run or skips.
        /// </summary>
        private CancellationTokenSource animationCanceller;
        private IAnimatedView[] animatedViews;

        private SceneData sceneData;

        private void Awake()
        {
            level = new Resource();
            totalRenown = new Resource();
            nextLevel = new Resource(20_000);
            // Not clamped, so OnActualRenownGain can wrap the overflow into level-ups.
            actualRenown = new Resource(current: 0, max: nextLevel.amount);

            actualRenown.onGain += OnActualRenownGain;

            returnHomeButton.onClick.AddListener(OnReturnHomeClicked);
        }

        /// <summary>
        /// Removes the handlers this controller added to the views and to actualRenown.
        /// </summary>
        private void OnDestroy()
        {   
            trackingStats.onStatShown -= OnStatShown;
            battleStats.onStatShown -= OnStatShown;
            collectedMotesView.onMoteCountIncrease -= OnMoteCountIncrease;
            actualRenown.onGain -= OnActualRenownGain;
        }

        private void Update()
        {
            // With no animation running, a key starts DebugPlay with sample data. During playback
            // a key skips, and disabling the component stops Update from handling further keys.
            if (Input.anyKeyDown)
            {
                if (animationCanceller == null)
                    DebugPlay();
                else
                {
                    SkipAnimation();
                    enabled = false;
                }
            }
        }

        private void DebugPlay()
        {
            // Builds sample scene data with a 10,000 base reward and zero-valued stats, then sends
            // it down the same path as received scene data.
            GlobalGameData.I.NewGame();

            var expeditionData = new ExpeditionData
            { 
                renownReward = 10_000 
            };
            var beastIdentity = ScriptableObject.CreateInstance<BeastIdentity>();
            beastIdentity.displayName = "Boar";
            var trackingData = new TrackingData
            {
                beastIdentity = beastIdentity,
                stats = new StatData[]
                {
                    new StatData(0, "Beast traits discovered", 0.05f),
                    new StatData(0, "Corruption Pools remaining", 0.05f),
                    new StatData(0, "Resources collect", 0.01f),
                    new StatData(0, "Companions used", 0.1f),
                }
            };

            var battleData = new BattleData
            {
                stats = new StatData[]
                {
                    new StatData(0, "Beast level", 0.1f),
                    new StatData(0, "Health remaining", 0.01f),
                    new StatData(0, "Scales destroyed", 0.001f),
                    new StatData(0, "Cores destroyed", 0.1f),
                    new StatData(0, "Statuses triggered", 0.15f),
                    new StatData(0, "Charge spent", 0.001f),
                    new StatData(0, "Biggest single hit", 0.01f)
                }
            };

            OnReceivedData(new SceneData(expeditionData, trackingData, battleData));
        }

        /// <summary>
        /// Views are shown strictly in array order, and each is awaited before the next. A
        /// cancellation from SkipAnimation ends the loop through the caught
        /// OperationCanceledException. Either way the source is disposed and cleared, and the
        /// component is disabled.
        /// </summary>
        private async void PlayAnimation()
        {
            animationCanceller = new CancellationTokenSource();
            await UnityAsync.Await.Seconds(0.5f).ConfigureAwait(this);

            try
            {
                foreach(var animatedView in animatedViews)
                {
                    await animatedView.Show(animationCanceller.Token);
                }
            }
            catch(OperationCanceledException)
            {

            }

            animationCanceller.Dispose();
            animationCanceller = null;

            enabled = false;
        }

        /// <summary>
        /// After cancelling and skipping the views, the totals are set from the full calculation,
        /// so the result does not depend on how far playback had got.
        /// </summary>
        private void SkipAnimation()
        {
            if (animationCanceller == null)
                return;

            animationCanceller.Cancel();
            foreach (var animatedView in animatedViews)
                animatedView.Skip();

            totalRenown.SetAmount(CalculateTotalRenown());
            // CalculateActualRenown has already wrapped the experience, so actualRenown receives
            // only the remainder within a level.
            actualRenown.SetAmount(CalculateActualRenown(totalRenown.amount).exp);
        }

        /// <summary>
        /// Base reward plus the renown of every listed stat in both lists, which are the same stats
        /// OnStatShown adds one at a time.
        /// </summary>
        private int CalculateTotalRenown()
        {
            var trackingData = sceneData.GetData<TrackingData>();
            var battleData = sceneData.GetData<BattleData>();
            return baseRenownReward +
                trackingData.stats.Where(x => x.showInList).Sum(x => x.CalculateRenown(baseRenownReward)) +
                battleData.stats.Where(x => x.showInList).Sum(x => x.CalculateRenown(baseRenownReward));
        }

        /// <summary>
        /// Adds the total to the saved experience and subtracts nextLevel.amount once per level.
        /// With 5,000 saved and a total of 42,000, the 47,000 becomes 7,000 after two level-ups.
        /// </summary>
        private (int exp, int level) CalculateActualRenown(int total)
        {
            var state = (exp: GlobalGameData.I.avatarData.renownExp + total, level: GlobalGameData.I.avatarData.renownLevel);

            while (state.exp >= nextLevel.amount)
            {
                state.exp -= nextLevel.amount;
                state.level++;
            }

            return state;
        }

        /// <summary>
        /// Each shown stat adds the same renown to the running total and to the level bar, whose
        /// onGain handler then wraps any overflow into levels.
        /// </summary>
        private void OnStatShown(StatData statData)
        {   
            var renown = statData.CalculateRenown(baseRenownReward); 
            totalRenown.Gain(renown); 
            actualRenown.Gain(renown);
        }

        /// <summary>
        /// Changes the shared MoteData that MoteView reads right after raising the event. The count
        /// rises by one; on reaching max (8 for the data built here) it resets to 0 and adds a
        /// spark.
        /// </summary>
        private void OnMoteCountIncrease(MoteData moteData)
        {
            moteData.startMoteCount.Gain(1);
            if (moteData.startMoteCount.isAtMax)
            {
                moteData.startMoteCount.SetAmount(0);
                moteData.sparkCount.Gain(1);
            }
        }

        private void OnActualRenownGain(ResourceChangeRecord record)
        {
            // Wraps as often as needed, so a single gain larger than max levels up more than once.
            while(actualRenown.amount >= actualRenown.max)
            {
                // With max 20,000, an amount of 45,000 goes through the loop twice, leaving 5,000
                // and two levels gained.
                level.Gain(1);
                actualRenown.Lose(actualRenown.max);
            }
        }

        /// <summary>
        /// Recomputes from the scene data instead of reading the animated resources, so the saved
        /// level and experience are the same whether playback finished, was skipped or is still
        /// running.
        /// </summary>
        private void OnReturnHomeClicked()
        {
            var total = CalculateTotalRenown();
            var result = CalculateActualRenown(total);
            GlobalGameData.I.avatarData.renownLevel = result.level;
            GlobalGameData.I.avatarData.renownExp = result.exp;
            SceneTransitioner.I.TransitionToScene(SceneTransitioner.SceneID.MENU, sceneData);
        }

        public void OnReceivedData(SceneData data)
        {
            sceneData = data;

            var trackingData = sceneData.GetData<TrackingData>();
            var battleData = sceneData.GetData<BattleData>();

            titleText.text = trackingData.beastIdentity.displayName + " vanquished!";
            totalRenownView.SetResources(totalRenown, nextLevel, actualRenown);

            trackingStats.SetData(trackingData.stats.Where(x => x.showInList));
            trackingStats.onStatShown += OnStatShown;

            battleStats.SetData(battleData.stats.Where(x => x.showInList));
            battleStats.onStatShown += OnStatShown;

            // Battle stat id 3 gives the number of motes to add. The search covers all battle
            // stats, not only listed ones, and if none has that id the count is 0.
            var moteCount = battleData.stats.FirstOrDefault(x => x.id == 3)?.amount ?? 0;
            collectedMotesView.SetData(new[]{ new MoteData 
            { 
                addedMoteCount = moteCount, 
                sparkCount = new Resource(),
                startMoteCount = new Resource(max: 8)
            } });
            collectedMotesView.onMoteCountIncrease += OnMoteCountIncrease;

            // PlayAnimation shows these in this order, and SkipAnimation skips all of them.
            animatedViews = new IAnimatedView[]
            {
                titleFader,
                totalRenownView,
                trackingStats,
                battleStats,
                collectedMotesView,
                companionFader,
                returnHomeFader,
            };

            // Level starts from the saved level and the total from the base reward only; stat
            // renown is added later as each stat is shown.
            level.SetAmount(GlobalGameData.I.avatarData.renownLevel);
            totalRenown.SetAmount(baseRenownReward);
            // The bar starts with the base reward added to the renown already carried, wrapped
            // into levels like any gain.
            actualRenown.SetAmount(totalRenown.amount + GlobalGameData.I.avatarData.renownExp);
            // Called directly so the starting value is wrapped into levels too; the handler does
            // not read its record, so null is enough.
            OnActualRenownGain(null);

            PlayAnimation();
        }
    }
}
