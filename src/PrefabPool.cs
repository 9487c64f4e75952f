using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
    /// <summary>
    /// Instances of one prefab under this object; despawned ones are kept for the next Spawn.
    /// </summary>
    public class PrefabPool : MonoBehaviour
    {
        [SerializeField] private GameObject prefab;

        private readonly Stack<GameObject> despawned = new Stack<GameObject>();

        public T Spawn<T>()
        {
            var instance = despawned.Count > 0 ? despawned.Pop() : Instantiate(prefab, transform);
            instance.SetActive(true);
            return instance.GetComponent<T>();
        }

        public void Despawn(GameObject instance)
        {
            instance.SetActive(false);
            despawned.Push(instance);
        }
    }
}
