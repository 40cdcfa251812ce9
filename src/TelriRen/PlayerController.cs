/*
 * Runs the player's state machine on top of a PlayerModel and an IPlayerView. Input handlers,
 * collision callbacks and the per-step Update choose the next PlayerState and pass it to
 * ChangeState. ChangeState writes the model first, which runs the view's animation handler, and
 * then sets gravity, velocity and side effects for that state. Horizontal speed is the direction's
 * integer value times RunSpeed. Once Finished is reached, ChangeState makes no more changes.
 */
using System.Collections;
using System.Collections.Generic;
using Game.App;
using Game.ScriptableObjects;
using TelriRen.Messaging;
using UnityEngine;

namespace TelriRen
{
    public class PlayerController
    {
        /// <summary>
        /// _hasTapped is set on release and cleared on press, so each press must follow a release.
        /// _hasJumped holds off the automatic fall until a platform is touched. _hasGlided lets a
        /// release end a glide.
        /// </summary>
        private bool _hasTapped = false;
        private bool _hasJumped = false;
        private bool _hasGlided = false;
        private IPlayerView _view;
        private PlayerModel _model;
        private Vector3 _startPos;
        /// <summary>
        /// A one-slot buffer for RaycastNonAlloc, so the ground check allocates nothing.
        /// </summary>
        private readonly RaycastHit2D[] _cachedCasts = new RaycastHit2D[1];

        public PlayerController(IPlayerView view, PlayerModel model)
        {
            _model = model;
            _view = view;
        }

        /// <summary>
        /// Static, so it is shared by every controller; FireTvShopInput clears it while the shop is
        /// open.
        /// </summary>
        public static bool ALLOW_INPUT = true;
        
        public void OnCollidedWithFlip()
        {
            // Treats the direction's integer value as a sign: negating it turns the player around,
            // and the new speed is applied at once.
            _model.CurrentDirection = (PlayerDirection) ((int) _model.CurrentDirection * -1);

            _view.Velocity = new Vector2((int) _model.CurrentDirection * _view.Settings.RunSpeed, _view.Velocity.y);

            var gc = GameSettings.Save;
            gc.TotalFlips += 1;
        }

        /// <summary>
        /// Called from PlayerActor.Start after the model events are hooked up. The player starts
        /// with zero velocity and run gravity until the first tap.
        /// </summary>
        public void Init()
        {
            _startPos = BootedLevelBehaviour.PlayerStartPos;
            _model.CurrentDirection = _view.Settings.StartDirection;
            _view.GravityScale = _view.Settings.RunGravityScale;
            _view.Velocity = new Vector2(0f, 0f);
        }

        public void OnInputDown()
        {
            if (!ALLOW_INPUT)
                return;
            
            if (_model.CurrentState == PlayerState.Finished || !_hasTapped)
                return;

            _hasTapped = false;
            // From Running, a press jumps. Otherwise, unless the player is already gliding, a
            // 0.1-unit ray cast down and ahead in the facing direction, against layer 9 only,
            // decides. No hit starts a glide; a hit jumps as if from a run.
            if (_model.CurrentState == PlayerState.Running)
            {
                ChangeState(PlayerState.Jumping);
            }
            else if (_model.CurrentState != PlayerState.Gliding)
            {
                if (Physics2D.RaycastNonAlloc(_view.Position,
                        new Vector3(0.5f * (int) _model.CurrentDirection, -1f, _view.Position.z),
                        _cachedCasts, 0.1f, 1 << 9) == 0)
                {
                    ChangeState(PlayerState.Gliding);
                }
                else
                {
                    _hasJumped = true;
                    // Running first puts gravity back to the run scale, and then Jumping sets the
                    // jump velocity. _hasJumped stops Update from forcing a fall before the player
                    // lands.
                    ChangeState(PlayerState.Running);
                    ChangeState(PlayerState.Jumping);
                }
            }
        }

        public void OnInputUp()
        {
            if (!ALLOW_INPUT)
                return;
            
            if (_model.CurrentState == PlayerState.Finished && _hasTapped)
                return;

            _hasTapped = true;

            // The first release on a waiting player starts the run and posts PlayerTappedToStart.
            if (_model.CurrentState == PlayerState.WaitingToStart)
            {
                BootedLevelBehaviour.HasCompleted = false;
                ChangeState(PlayerState.Running);
                GlobalHub.Post(Messages.PlayerTappedToStart);
            }
            else if (_model.CurrentState == PlayerState.Gliding && _hasGlided)
            {
                _hasGlided = false;
                ChangeState(PlayerState.Falling);
            }
        }

        public void OnCollidedWithPlatform()
        {
            // Platform contact is ignored before the start and after finishing or death; in any
            // other state it lands the player into Running.
            if (_model.CurrentState == PlayerState.WaitingToStart || _model.CurrentState == PlayerState.Finished ||
                _model.CurrentState == PlayerState.Dead)
                return;


            _hasJumped = false;
            ChangeState(PlayerState.Running);
        }

        public void OnCollidedWithKillZone()
        {
            // Keeps a second hit from saving again and disabling a player that is already dead.
            if (_model.CurrentState != PlayerState.Dead)
            {
                ChangeState(PlayerState.Dead);
            }
        }

        public void OnCollidedWithTutorialUmbrella()
        {
            BootedLevelBehaviour.HasCompleted = true;
            ChangeState(PlayerState.UmbrellaTutorial);
        }

        public void OnCollidedWithFinish()
        {
            BootedLevelBehaviour.HasCompleted = true;
            ChangeState(PlayerState.Finished);
        }

        public void Restart()
        {
            _startPos = BootedLevelBehaviour.PlayerStartPos;
            // Re-enabling the view first reconnects the actor's GlobalHub handlers; position and
            // state are reset after that.
            _view.Enabled = true;
            _view.Position = _startPos;
            _model.CurrentDirection = _view.Settings.StartDirection;
            _model.CurrentTime = 0;
            _hasTapped = false;
            _hasJumped = false;
            _hasGlided = false;
            _view.Velocity = new Vector2(0f, 0f);
            // Set on the model first: ChangeState leaves a finished player finished.
            _model.CurrentState = PlayerState.WaitingToStart;
            ChangeState(PlayerState.WaitingToStart);
        }

        public void Update()
        {
            if (_model.CurrentState == PlayerState.WaitingToStart || _model.CurrentState == PlayerState.Dead)
                return;
            _model.CurrentTime += Time.deltaTime;

            // Catches running off an edge. A downward speed past 0.8 switches to Falling when the
            // player is not already falling or gliding and not in a jump.
            if (_view.Velocity.y < -0.8f && _model.CurrentState != PlayerState.Falling && !_hasJumped &&
                _model.CurrentState != PlayerState.Jumping && _model.CurrentState != PlayerState.Gliding)
            {
                ChangeState(PlayerState.Falling);
            }

            // Falling and gliding re-apply the full run speed every step, so horizontal speed in
            // the air does not decay. Gliding also adds one to TotalPops for each step spent in
            // it.
            if (_model.CurrentState == PlayerState.Falling)
            {
                _view.Velocity = new Vector2((int) _model.CurrentDirection * _view.Settings.RunSpeed, _view.Velocity.y);
            }
            else if (_model.CurrentState == PlayerState.Gliding)
            {
                _view.Velocity = new Vector2((int) _model.CurrentDirection * _view.Settings.RunSpeed, _view.Velocity.y);
                var gc = GameSettings.Save;
                gc.TotalPops += 1;
            }
        }

        public void ChangeState(PlayerState newState)
        {
            if (_model.CurrentState == PlayerState.Finished)
                return;

            // The model's event fires here, before the physics settings below are applied.
            _model.CurrentState = newState;


            if (newState == PlayerState.Running)
            {
                _view.GravityScale = _view.Settings.RunGravityScale;
                _view.Velocity = new Vector2((int) _model.CurrentDirection * _view.Settings.RunSpeed, _view.Velocity.y);
            }
            else if (newState == PlayerState.WaitingToStart)
            {
                // Waiting resets the level's star count and holds the body still with zero
                // velocity and zero gravity.
                BootedLevelBehaviour.StarsCollected = 0;
                _view.Velocity = new Vector2();
                _view.GravityScale = 0f;
            }
            else if (newState == PlayerState.Jumping)
            {
                _view.Velocity = new Vector2((int) _model.CurrentDirection * _view.Settings.RunSpeed,
                    _view.Settings.JumpPower);
                
                var gc = GameSettings.Save;
                gc.TotalJumps += 1;
            }
            else if (newState == PlayerState.Falling)
            {
                _view.GravityScale = _view.Settings.FallGravityScale;
            }
            else if (newState == PlayerState.Gliding)
            {
                _view.GravityScale = _view.Settings.GlideGravityScale;
                _view.Velocity = new Vector2(_view.Velocity.y, _view.Settings.JumpPower * 0.1f);
                _hasGlided = true;
            }
            else if (newState == PlayerState.Dead)
            {
                // Death writes the save to disk and disables the view's GameObject, which stops
                // its physics updates and its pointer handling.
                SaveGame data = GameSettings.Save;
                SaveGame.Save(data);

                _view.Velocity = new Vector2();
                _view.Enabled = false;
            }
            else if (newState == PlayerState.UmbrellaTutorial)
            {
                _view.Velocity = new Vector2();
            }
            else if (newState == PlayerState.Finished)
            {
                // Stops horizontal motion but keeps the vertical speed.
                _view.Velocity = new Vector2(0f, _view.Velocity.y);
            }
        }

        /// <summary>
        /// Needs a MonoBehaviour to start it. It plays the finish sound, waits three seconds of
        /// scaled time and then raises OnPlayerFinishedLevel on the model.
        /// </summary>
        public IEnumerator FinishDelay()
        {
            SoundManager.Instance.PlayFx("Finish", _view.Position);
            yield return new WaitForSeconds(3f);
            _model.OnPlayerFinishedLevel();
        }
    }
}
