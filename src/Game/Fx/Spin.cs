/*
 * Turns its GameObject about the z axis at Speed degrees per second, independent of frame rate.
 */
using UnityEngine;

namespace Game.Fx
{
    public class Spin : MonoBehaviour
    {
        public float Speed;

        private Transform _t;

        private void Awake()
        {
            _t = transform;
        }

        private void Update()
        {
            _t.Rotate(new Vector3(0f, 0f, Speed * Time.deltaTime));
        }
    }
}
