/*
 * Fades a sprite out once its x position falls below the Target's x position, and restores it when
 * the player replays. Update starts the fade only while alpha is exactly 1. The fade lowers alpha
 * in ten steps of 0.1 and can then deactivate the object. Target must be set before the first
 * Update runs.
 */
using System.Collections;
using UnityEngine;

namespace Game.World
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class TutorialItemBehaviour : MonoBehaviour, IWorldObject
    {
        public GameObject Target { get; set; }

        public bool DestroyOnFadeOut = false;

        private SpriteRenderer _sprite;
        private Transform _t;
        private Coroutine _fadeout;
        private Color _defCol;

        void Awake()
        {
            _t = transform;
            _sprite = GetComponent<SpriteRenderer>();
            _defCol = _sprite.color;
        }

        void Start()
        {
            _sprite.color = Color.white;
        }

        void Update()
        {
            // StartCoroutine runs the first fade step at once, so alpha is 0.9 by the next frame
            // and this check stops a second fade from starting.
            if (_sprite.color.a != 1)
                return;
            if (_t.position.x < Target.transform.position.x)
                _fadeout = StartCoroutine(FadeOut());
        }

        IEnumerator FadeOut()
        {
            for (int i = 0; i < 10; i++)
            {
                var c = _sprite.color;
                c.a -= 0.1f;
                if (c.a < 0)
                    c.a = 0;
                _sprite.color = c;
                yield return new WaitForSeconds(0.01f);
            }
            if (DestroyOnFadeOut)
                gameObject.SetActive(false);
        }

        public void OnPlayerReplayed()
        {
            if (_fadeout != null)
            {
                StopCoroutine(_fadeout);
                _fadeout = null;
                // _fadeout is still set after a finished fade, so a replay also restores a
                // completed fade to white; a deactivated object stays inactive.
                Start();
            }
        }
    }
}
