/*
 * Moves its own GameObject opposite to a target's local movement to make a parallax offset. The
 * target is the parent unless OverrideTarget is set. Start records both start positions, and each
 * LateUpdate places this object at its start minus the target's displacement times one tenth of
 * Multi, per axis.
 */
using UnityEngine;

namespace Game.Fx
{

    public class ParallaxLayerbehaviour : MonoBehaviour
    {
        public GameObject OverrideTarget;
        public float MultiX;

        public float MultiY;
        
        private Transform _target;
        private Transform _mine;
        private float _targetStartX;
        private float _targetStartY;
        private float _myStartX;
        private float _myStartY;

        void Awake()
        {
            _target = gameObject.transform.parent.transform;

            if (OverrideTarget)
            {
                _target = OverrideTarget.transform;
            }
            _mine = transform;
        }

        void Start()
        {
            _targetStartX = _target.localPosition.x;
            _targetStartY = _target.localPosition.y;
            _myStartX = _mine.transform.localPosition.x;
            _myStartY = _mine.transform.localPosition.y;
        }

        void LateUpdate()
        {

            float diffX = (_target.localPosition.x - _targetStartX);
            float diffY = (_target.localPosition.y - _targetStartY);

            // Example: with MultiX 2 and the target moved 5 to the right, the offset is 5 × 0.2 =
            // 1, so x ends one unit left of its start.
            float x = _myStartX - (diffX * (MultiX * 0.1f));
            float y = _myStartY - (diffY * (MultiY * 0.1f));

            _mine.localPosition = new Vector3(x, y, _mine.localPosition.z);
        }
    }

}
