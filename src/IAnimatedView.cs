using System.Threading;
using System.Threading.Tasks;

namespace BeastBreaker.Scoring
{
    /// <summary>
    /// One step of the results sequence: Show plays it, Skip brings it to its end at once.
    /// </summary>
    public interface IAnimatedView
    {
        Task Show(CancellationToken cancellationToken);
        void Skip();
    }
}
