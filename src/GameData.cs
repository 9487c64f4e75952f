/*
 * Plain data objects for a hunt's outcome (renown reward, tracked stats, beast) and for the
 * avatar's renown level and exp. GlobalGameData is one shared instance that lives outside any
 * scene and holds the current AvatarData.
 */
using BeastBreaker.Shared.StatTracking;

namespace BeastBreaker.Data
{
    public class ExpeditionData
    {
        public int renownReward;
    }

    public class TrackingData
    {
        public BeastIdentity beastIdentity;
        public StatData[] stats;
    }

    public class BattleData
    {
        public StatData[] stats;
    }

    public class AvatarData
    {
        public int renownLevel;
        public int renownExp;
    }

    /// <summary>
    /// The game's data, kept in memory from scene to scene.
    /// </summary>
    public class GlobalGameData
    {
        public static GlobalGameData I { get; } = new GlobalGameData();

        public AvatarData avatarData = new AvatarData();

        public void NewGame()
        {
            // Swaps in a fresh object, so references taken earlier keep the old values.
            avatarData = new AvatarData();
        }
    }
}
