using System;

namespace BeastBreaker.Shared.StatTracking
{
    /// <summary>
    /// One tracked stat of a hunt; each unit of it adds a share of the base renown.
    /// </summary>
    public class StatData
    {
        public int id;
        public int amount;
        public string name;
        public bool showInList = true;

        private readonly float renownMultiplier;

        public StatData(int amount, string name, float renownMultiplier)
        {
            this.amount = amount;
            this.name = name;
            this.renownMultiplier = renownMultiplier;
        }

        public float CalculatePercentage() => amount * renownMultiplier;

        public int CalculateRenown(int baseRenown) => (int)Math.Round(baseRenown * CalculatePercentage());
    }
}
