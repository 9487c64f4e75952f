using System.Linq;

namespace BeastBreaker.Shared
{
    /// <summary>
    /// The data objects that one scene hands on to the next.
    /// </summary>
    public class SceneData
    {
        private readonly object[] data;

        public SceneData(params object[] data)
        {
            this.data = data;
        }

        public T GetData<T>() => data.OfType<T>().FirstOrDefault();
    }

    public interface ISceneDataReceiver
    {
        void OnReceivedData(SceneData data);
    }
}
