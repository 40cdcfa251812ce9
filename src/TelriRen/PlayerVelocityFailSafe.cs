/*
 * Kills a player whose horizontal speed stays under 0.1 for two seconds in a row of active play,
 * by reporting a kill-zone hit to PlayerActor. The timer resets whenever the player moves faster,
 * and whenever it is waiting, dead or finished.
 */
using UnityEngine;

namespace TelriRen
{
    [RequireComponent(typeof(PlayerActor))]
    [RequireComponent(typeof(Rigidbody2D))]
    public sealed class PlayerVelocityFailSafe : MonoBehaviour
    {
        private float _elapsed;
        private Rigidbody2D _b;
        private PlayerActor _a;

        private void Awake()
        {
            _b = GetComponent<Rigidbody2D>();
            _a = GetComponent<PlayerActor>();
        }

        private void Update()
        {
            if (_a.Model.CurrentState == PlayerState.Dead || _a.Model.CurrentState == PlayerState.Finished
            || _a.Model.CurrentState == PlayerState.WaitingToStart)
            {
                _elapsed = 0f;
                return;
            }
            
            if (Mathf.Abs(_b.velocity.x) < 0.1f)
            {
                _elapsed += Time.deltaTime;
            }
            else
            {
                _elapsed = 0f;
            }

            // Example: a player stuck against a wall at speed 0.05 builds the timer past 2 after
            // two seconds of frames, and then dies.
            if (_elapsed >= 2f)
            {
                _elapsed = 0f;
                _a.OnCollidedWithKillZone();
            }
        }
    }
}
