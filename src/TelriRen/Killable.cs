namespace TelriRen
{
    using UnityEngine;

    /// <summary>
    /// Directs how the game responds to enemy collision.
    /// </summary>
    public class Killable : MonoBehaviour
    {

        // EVENT HANDLERS
        private void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.CompareTag("Player"))
            {
                // The parent lookup covers player colliders on child objects.
                PlayerActor actor = coll.GetComponent<PlayerActor>() ?? coll.GetComponentInParent<PlayerActor>();

                if (actor != null)
                {
                    // signal
                    actor.OnCollidedWithKillZone();
                }
            }
        }
    }
}
