/*
 * Asset pairing a shop icon with the skin name applied to the player's skeleton.
 */
using UnityEngine;

namespace TelriRen
{
    [CreateAssetMenu]
    [System.Serializable]
    public class SkinData : ScriptableObject
    {
        public Sprite Icon;
        public string SkinName;
    }
}
