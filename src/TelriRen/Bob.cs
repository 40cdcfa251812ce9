/*
 * Bobs its GameObject along a sine wave around its starting local position. The random starting
 * phase keeps copies out of step with each other.
 */
using System;
using UnityEngine;

namespace TelriRen
{
    public class Bob : MonoBehaviour
    {
        private float _startY;
        private float _startX;
        private Transform _t;
        private float _elapsed;
        public float Size = 1;
        public float Rate = 1;
        public float XPower = 1;
        public float YPower = 1;

        private void Awake()
        {
            _t = transform;
        }

        private void Start()
        {
            _startX = _t.localPosition.x;
            _startY = _t.localPosition.y;
            _elapsed = UnityEngine.Random.value * Mathf.PI * 2f;
        }

        private void Update()
        {
            // The phase grows by π × Rate per second, so a full cycle takes 2 / Rate seconds,
            // which is 2 s at Rate 1.
            _elapsed += Time.deltaTime * Rate * Mathf.PI;
            var sinY = Mathf.Sin(_elapsed) * Size;
            // One sine value drives both axes, scaled by XPower and YPower, so the motion runs
            // back and forth along one line; z is kept.
            _t.localPosition = new Vector3(_startX + sinY * XPower, _startY + sinY * YPower, _t.localPosition.z);
        }
    }
}
