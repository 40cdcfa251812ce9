/*
 * A persistent singleton that plays sound effects and music tracks from a SoundDatabase. Each
 * sound is a new GameObject tagged "Sound" with its own AudioSource. Effects destroy themselves
 * after their clip length, while looping tracks stay until KillAll removes every tagged object.
 * The effects and music switches give new sources a volume of zero when off, and changing the
 * music switch also rewrites the volume of every tagged source already present.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TelriRen
{
    public class SoundManager : MonoBehaviour, ISoundManager
    {
        /// <summary>
        /// Static, and the object is kept by DontDestroyOnLoad, so one manager serves every scene.
        /// </summary>
        private static ISoundManager _instance;
        [SerializeField] private SoundDatabase _database;
        private bool _fxEnabled = true;
        private bool _trackEnabled = true;
        /// <summary>
        /// -1 means no in-game track has played yet, so any first pick is allowed.
        /// </summary>
        private int _lastIndex = -1;

        public static ISoundManager Instance
        {
            get
            {
                // Throws rather than returning null when no manager has woken yet, so a caller
                // fails at the point of access.
                if (_instance != null)
                {
                    return _instance;
                }
                throw new UnityException("No sound manager instance.");
            }
        }

        private void Awake()
        {
            // A second manager, such as one from reloading a scene that contains one, removes
            // itself at once so the first stays.
            if (_instance != null)
            {
                Object.DestroyImmediate(gameObject);
                return;
            }
            _instance = this;
            Object.DontDestroyOnLoad(gameObject);
        }

        public bool FxEnabled
        {
            get { return _fxEnabled; }
            set
            {
                // Only effects created afterwards read this value; effects already playing keep
                // their volume.
                if (_fxEnabled == value) {
                    return;
                }
                _fxEnabled = value;
            }
        }

        public bool TrackEnabled
        {
            get { return _trackEnabled; }
            set
            {
                if (_trackEnabled == value)
                {
                    return;
                }
                _trackEnabled = value;

                // Sets every object tagged "Sound" to the database's default track volume when
                // music is on, or to 0 when it is off.
                GameObject[] t = GameObject.FindGameObjectsWithTag("Sound");
                for (int i = 0; i < t.Length; i++)
                {
                    var source = t[i].GetComponent<AudioSource>();
                    source.volume = _trackEnabled ? _database.DefaultTrackVolume : 0;
                }
            }
        }

        public void PlayFx(string name, Vector3 position)
        {
            SoundFile f = FindSoundFile(name);
            var gameObject = new GameObject("AudioFx");
            gameObject.transform.position = position;
            gameObject.tag = "Sound";
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = f.Clip;
            source.volume = _fxEnabled ? 1 : 0;
            source.Play();
            // Destroyed after the clip's length, so each one-shot effect cleans up after itself.
            Destroy(gameObject, f.Clip.length);
        }

        public void PlayRandomInGameTrack()
        {
            int r = UnityEngine.Random.Range(0, _database.InGameTracks.Length);
            if (r == _lastIndex)
            {
                // Avoids the same track twice in a row by stepping to the next index with
                // wraparound: with 3 tracks and a last index of 2, a roll of 2 becomes 0. With a
                // single track, index 0 always plays.
                r = (r + 1) % _database.InGameTracks.Length;
            }
            _lastIndex = r;

            AudioClip track = _database.InGameTracks[r];

            var gameObject = new GameObject("TrackFx");
            gameObject.transform.position = Vector3.zero;
            gameObject.tag = "Sound";
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = track;
            source.volume = _trackEnabled ? _database.DefaultTrackVolume : 0;
            source.loop = true;
            source.Play();
        }

        public void PlayTrack(string name)
        {
            SoundFile f = FindSoundFile(name);
            var gameObject = new GameObject("TrackFx");
            gameObject.transform.position = Vector3.zero;
            gameObject.tag = "Sound";
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = f.Clip;
            source.volume = _trackEnabled ? _database.DefaultTrackVolume : 0;
            source.loop = true;
            source.Play();
        }

        public void KillAll()
        {
            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Sound");
            for (int i = 0; i < gameObjects.Length; i++) {
                Destroy(gameObjects[i]);
            }
        }

        private SoundFile FindSoundFile(string name)
        {
            for (int i = 0; i < _database.Sounds.Length; i++)
            {
                SoundFile soundFile = _database.Sounds[i];
                if (soundFile.Name == name)
                {
                    return soundFile;
                }
            }
            // An unknown name throws here, so PlayFx and PlayTrack stop before creating any
            // object.
            throw new UnityException("No sound file " + name + " found");
        }
    }
}
