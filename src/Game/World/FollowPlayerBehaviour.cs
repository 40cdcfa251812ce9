/*
 * Moves this object toward a target in LateUpdate, easing x and y separately with their own speeds
 * while keeping its own z.
 */
using UnityEngine;

namespace Game.World {

    using TelriRen;

    public class FollowPlayerBehaviour : MonoBehaviour, IWorldObject {
        public bool InstantlyFocus;
        public GameObject Override;
        public float Speed = 1;

        public float VertSpeed = 4;

        private Transform _targetT;
        private Transform _myT;

        // INTERFACE IMPLIMENTATION
        public GameObject Target { get; set; }

        private void Awake() {
            // A set Override replaces Target; without one, Target must be assigned before Awake.
            if (Override) {
                Target = Override;
            }

            _targetT = Target.transform;
            _myT = transform;

            if (InstantlyFocus) {
                _myT.position = new Vector3(_targetT.position.x, _targetT.position.y, _myT.position.z);
            }
        }

        private void LateUpdate() {
            // A destroyed target fails Unity's null check, which stops the following.
            if (!_targetT) {
                _targetT = null;
                return;
            }

            Vector3 dir = _targetT.position - _myT.position;
            dir.z = 0;
            dir.y = 0;

            // Closes a fraction of the gap each frame: with Speed 1 and a 0.016 s step, a 10-unit
            // gap shrinks by 0.16.
            _myT.position += dir*Speed*Time.smoothDeltaTime;

            dir = _targetT.position - _myT.position;
            dir.z = 0;
            dir.x = 0;
            _myT.position += dir*VertSpeed*Time.smoothDeltaTime;
        }

        public void OnPlayerReplayed() {
        }
    }
}
