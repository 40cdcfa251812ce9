/*
 * Asset listing sound entries, in-game music tracks and a default track volume.
 */
using UnityEngine;

namespace TelriRen
{
    [CreateAssetMenu]
    public class SoundDatabase : ScriptableObject
    {
        public SoundFile[] Sounds;
        public AudioClip[] InGameTracks;
        public float DefaultTrackVolume = 1f;
    }
}
