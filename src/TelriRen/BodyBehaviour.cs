/*
 * Forwards 2D collision and trigger entries from this GameObject's colliders to the PlayerActor
 * found on it or on a parent. This lets colliders on a child reach the player logic.
 */
using UnityEngine;

namespace TelriRen
{
    public class BodyBehaviour : MonoBehaviour
    {

        private PlayerActor _actor;

        private void Awake()
        {
            _actor = GetComponentInParent<PlayerActor>();
        }

        public void OnCollisionEnter2D(Collision2D collision)
        {
            _actor.OnCollisionEnter2D(collision);
        }

        public void OnTriggerEnter2D(Collider2D com)
        {
            _actor.OnTriggerEnter2D(com);
        }
    }
}
