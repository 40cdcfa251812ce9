using System;
using UnityEngine;

namespace TelriRen
{
    /// <summary>
    /// A clip and the name the game plays it by.
    /// </summary>
    [Serializable]
    public class SoundFile
    {
        public string Name;
        public AudioClip Clip;
    }
}
