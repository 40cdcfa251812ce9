/*
 * At Awake, collects every IWorldObject on this object and its children and sets each one's Target
 * to the object found by PlayerObjectName. ReplayWorld, reached through the static Instance, calls
 * OnPlayerReplayed on each collected object. Objects added after Awake are not included.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.World
{
    public class WorldToPlayerLinker : MonoBehaviour
    {
        public string PlayerObjectName;
        public static WorldToPlayerLinker Instance = null;
        private List<IWorldObject> _worldObjects = new List<IWorldObject>();

        public void ReplayWorld()
        {
            for (int i = 0; i < _worldObjects.Count; i++)
            {
                _worldObjects[i].OnPlayerReplayed();
            }
        }

        void Awake()
        {
            Instance = this;
            // If no active object has this name, GameObject.Find returns null and every Target is
            // null.
            var pl = GameObject.Find(PlayerObjectName);
            var objs = new List<IWorldObject>();
            RecursiveFind(gameObject, objs);
            for (int i = 0; i < objs.Count; i++)
            {
                _worldObjects.Add(objs[i]);
                objs[i].Target = pl;
            }
        }

        void RecursiveFind(GameObject o, ICollection<IWorldObject> worldObjects)
        {
            // This call includes o itself but skips inactive children by default.
            var comps = o.GetComponentsInChildren<Component>();
            for (int i = 0; i < comps.Length; i++)
            {
                var worldObject = comps[i] as IWorldObject;
                if (worldObject != null)
                    worldObjects.Add(worldObject);
            }
        }
    }
}
