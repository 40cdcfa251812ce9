/*
 * Holds one level's saved progress. Positions are stored as WB_Vector3, a [Serializable] class
 * with three float fields. They are exposed as Vector3 through properties that convert on every
 * get and set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.ScriptableObjects
{
    [Serializable]
    public class LevelSave
    {
        public int Tries;

        public bool HasCompleted;

        public bool IsUnlocked;

        public int StarsCollected;

        private WB_Vector3 _progress;
        private List<WB_Vector3> _toms;

        public Vector3 ProgressMarker
        {
            get
            {
                // A marker that was never set reads as the origin.
                if (_progress == null)
                {
                    return Vector3.zero;
                }
                else
                {
                    return (Vector3)_progress;
                }
            }
            set { _progress = (WB_Vector3)value; }
        }

        public List<Vector3> Tombstones
        {
            get
            {
                // Null until Tombstones has been assigned. After that, each get builds a new list,
                // so editing the returned list leaves the stored points unchanged.
                if (_toms == null)
                {
                    return null;
                }

                List<Vector3> v3List = new List<Vector3>();
                foreach (WB_Vector3 wb_v3 in _toms)
                {
                    v3List.Add((Vector3)wb_v3);
                }
                return v3List;
            }

            set
            {
                _toms = new List<WB_Vector3>();
                foreach (Vector3 v3 in value)
                {
                    _toms.Add((WB_Vector3)v3);
                }
            }
        }

        /// <summary>
        /// Needs the list to have been assigned through Tombstones beforehand, as
        /// SaveGame.CreateNew does.
        /// </summary>
        public void AddTombStone(Vector3 pos)
        {
            _toms.Add((WB_Vector3) pos);
            
            // Drops the oldest first. Example: with MaxTombStones 3 and three stored, adding a
            // fourth makes four, and then index 0, the first one added, is removed.
            while (_toms.Count > App.GameSettings.Instance.MaxTombStones)
            {
                _toms.RemoveAt(0);
            }
        }

        public void RemoveTombStone(int index)
        {
            _toms.RemoveAt(index);
        }
    }

    [Serializable]
    public class WB_Vector3
    {
        private float x;
        private float y;
        private float z;

        public WB_Vector3()
        {
        }

        /// <summary>
        /// Copies the three components; the implicit operator below builds every conversion from a
        /// Vector3 through this constructor.
        /// </summary>
        public WB_Vector3(Vector3 vec3)
        {
            x = vec3.x;
            y = vec3.y;
            z = vec3.z;
        }

        public static implicit operator WB_Vector3(Vector3 vec3)
        {
            return new WB_Vector3(vec3);
        }

        public static explicit operator Vector3(WB_Vector3 wb_vec3)
        {
            return new Vector3(wb_vec3.x, wb_vec3.y, wb_vec3.z);
        }
    }



}
