using System;

namespace BeastBreaker.Resources
{
    /// <summary>
    /// The change that onGain reports.
    /// </summary>
    public class ResourceChangeRecord
    {
        public int amount;
    }

    /// <summary>
    /// An amount with a max. Every change raises onChange, so views can follow it.
    /// </summary>
    public class Resource
    {
        public int amount { get; private set; }
        public int max { get; }
        public float percent => (float)amount / max;
        public bool isAtMax => amount >= max;

        public event Action<ResourceChangeRecord> onGain;
        public event Action onChange;

        public Resource(int current = 0, int max = int.MaxValue)
        {
            amount = current;
            this.max = max;
        }

        public void Gain(int amount)
        {
            SetAmount(this.amount + amount);
            onGain?.Invoke(new ResourceChangeRecord { amount = amount });
        }

        public void Lose(int amount)
        {
            SetAmount(this.amount - amount);
        }

        public void SetAmount(int amount)
        {
            this.amount = amount;
            onChange?.Invoke();
        }
    }
}
