using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BeastBreaker.Shared
{
    /// <summary>
    /// Loads a scene and, once it has loaded, hands the data to every ISceneDataReceiver in it.
    /// </summary>
    public class SceneTransitioner
    {
        public enum SceneID { MENU, SCORING }

        public static SceneTransitioner I { get; } = new SceneTransitioner();

        public void TransitionToScene(SceneID sceneID, SceneData data)
        {
            void OnSceneLoaded(Scene scene, LoadSceneMode mode)
            {
                SceneManager.sceneLoaded -= OnSceneLoaded;
                foreach (var receiver in Object.FindObjectsOfType<MonoBehaviour>().OfType<ISceneDataReceiver>())
                    receiver.OnReceivedData(data);
            }

            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.LoadScene((int)sceneID);
        }
    }
}
