/*
 * The Unity side of the player. It owns the Rigidbody2D and skeleton animation, creates a
 * PlayerModel and PlayerController in Awake, and implements IPlayerView so the controller can move
 * it. Pointer messages from GlobalHub go straight to the controller. Collisions and triggers are
 * sorted by tag or object name into controller calls. The controller writes state into the model,
 * and the model's change events come back here to flip the skeleton, pick animations, play sounds
 * and spawn effects.
 */
using Game.App;
using TelriRen.Messaging;
using UnityEngine;

namespace TelriRen
{
    public class PlayerActor : MonoBehaviour, IPlayerView
    {
        /// <summary>
        /// Tuning values that PlayerController reads through Settings; each gravity scale is
        /// applied by the state of the same name.
        /// </summary>
        [System.Serializable]
        public struct PlayerDesignSettings
        {
            public PlayerDirection StartDirection;
            public float RunSpeed;
            public float JumpPower;
            public float GlideGravityScale;
            public float RunGravityScale;
            public float FallGravityScale;

            public GameObject JumpEffectPrefab;

            public GameObject PopEffectprefab;
        }

        [SerializeField]
        private PlayerDesignSettings _settings;

        private float _baseTimeScale;
        /// <summary>
        /// Alternates between 0 and 1 with each jump, choosing between the two jump clips and the
        /// two run clips.
        /// </summary>
        private int _jumpIndex;
        private string _lastTrigger;
        private Rigidbody2D _body;
        private Transform _transform;
        private SkeletonAnimation _anim;
        private PlayerModel _model;
        private PlayerController _controller;

        public Vector3 Position
        {
            get { return _transform.position; }
            set { _transform.position = value; }
        }

        public PlayerDesignSettings Settings
        {
            get { return _settings; }
        }

        public Vector2 Velocity
        {
            get { return _body.velocity; }
            set { _body.velocity = value; }
        }

        public bool Enabled
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        public float GravityScale
        {
            get { return _body.gravityScale; }
            set { _body.gravityScale = value; }
        }

        #region IPlayerView

        public PlayerModel Model
        {
            get { return _model; }
        }

        public PlayerController Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// Counts the teleport and plays its sound at the old position. It then moves the player,
        /// applies force as the new velocity and forces Falling, which also sets the falling
        /// gravity scale. Resetting the jump index makes the next jump play Jump1.
        /// </summary>
        public void TeleportTo(Vector3 position, Vector3 force)
        {
            var gc = GameSettings.Save;
            gc.TotalTeleports += 1;
            SoundManager.Instance.PlayFx("Teleport", transform.position);
            _transform.position = position;
            _body.velocity = (Vector2) force;
            _controller.ChangeState(PlayerState.Falling);
            _jumpIndex = 0;
        }

        #endregion

        /// <summary>
        /// Model and controller are created here so OnEnable, which Unity runs after Awake, can
        /// connect the controller's handlers.
        /// </summary>
        private void Awake()
        {
            _body = GetComponent<Rigidbody2D>();
            _anim = GetComponent<SkeletonAnimation>();
            _baseTimeScale = _anim.timeScale;
            _transform = transform;
            _model = new PlayerModel();
            _controller = new PlayerController(this, _model);
        }

        private void OnEnable()
        {
            GlobalHub.Connect<SkinData>(Messages.CostumeSelected, OnCostumeSelected);
            GlobalHub.Connect(Messages.PointerDown, _controller.OnInputDown);
            GlobalHub.Connect(Messages.PointerUp, _controller.OnInputUp);
        }

        /// <summary>
        /// Disabling the GameObject, which the Dead state does, disconnects these, so a dead player
        /// ignores pointer messages until it is re-enabled.
        /// </summary>
        private void OnDisable()
        {
            
            GlobalHub.Disconnect<SkinData>(Messages.CostumeSelected, OnCostumeSelected);
            GlobalHub.Disconnect(Messages.PointerDown, _controller.OnInputDown);
            GlobalHub.Disconnect(Messages.PointerUp, _controller.OnInputUp);
            
        }

        private void OnCostumeSelected(SkinData data)
        {
            _anim.skeleton.SetSkin(data.SkinName);
        }
        
        private void Start()
        {
            // When GameSettings isn't ready, skin, model events and controller setup are all
            // skipped.
            if (!GameSettings.IsInstanceReady)
                return;
            _anim.skeleton.SetSkin(GameSettings.Instance.CurrentSkin.SkinName);
            _model.OnPlayerDirectionChanged += OnDirectionChanged;
            _model.OnPlayerStateChanged += OnStateChanged;
            _controller.Init();
            _model.CurrentState = PlayerState.WaitingToStart;
            // The handlers are attached before the state is set. Invalidate then raises both
            // events even if the values equal the model's defaults, so the skeleton's facing and
            // first clip are applied at least once.
            _model.Invalidate();
        }

        private void FixedUpdate()
        {
            // Called from FixedUpdate, so Time.deltaTime inside the controller is the fixed
            // physics step.
            _controller.Update();
        }

        public void OnCollidedWithKillZone()
        {
            _controller.OnCollidedWithKillZone();
        }

        public void OnCollidedWithFlip()
        {
            _controller.OnCollidedWithFlip();
        }

        public void OnCollisionEnter2D(Collision2D collision)
        {
            if (_model == null || _controller == null)
                return;

            if (_model.CurrentState == PlayerState.Dead || _model.CurrentState == PlayerState.Finished)
                return;


            if (collision.gameObject.CompareTag("Platform"))
            {
                _controller.OnCollidedWithPlatform();
            }
            else if (collision.gameObject.name == "Umbrella")
            {
                Destroy(collision.gameObject);
                _controller.OnCollidedWithTutorialUmbrella();
                // PlayerController is not a MonoBehaviour, so this component starts its coroutine.
                StartCoroutine(_controller.FinishDelay());
            }
            
        }

        public void OnTriggerEnter2D(Collider2D com)
        {
            if (_model == null || _controller == null)
                return;

            if (_model.CurrentState == PlayerState.Dead || _model.CurrentState == PlayerState.Finished)
                return;

            // The finish is found by object name and kill zones by tag.
            if (com.gameObject.name == "Flag")
            {
                _controller.OnCollidedWithFinish();
                StartCoroutine(_controller.FinishDelay());
            }
            else if (com.gameObject.CompareTag("KillZone"))
            {
                _controller.OnCollidedWithKillZone();
            }
        }

        private void OnDirectionChanged(PlayerDirection dir)
        {
            if (dir == PlayerDirection.Left)
            {
                _anim.skeleton.flipX = true;
            }
            else
            {
                _anim.skeleton.flipX = false;
            }
        }

        private void OnStateChanged(PlayerState state)
        {
            float timeScaleMulti = 1f;
            string anim = null;
            var loop = false;

            // The body is made non-kinematic for every state; only WaitingToStart sets it back to
            // kinematic.
            _body.isKinematic = false;
            _anim.timeScale = _baseTimeScale * timeScaleMulti;

            if (state == PlayerState.WaitingToStart)
            {
                _jumpIndex = 0;
                // At 1000 times base speed the non-looping Run1 clip reaches its end almost at
                // once. The player rests on that last frame while waiting.
                timeScaleMulti = 1000f;
                _body.isKinematic = true;
                _anim.state.ClearTracks();
                _anim.state.SetAnimation(0, "Run1", false);
            }
            else if (state == PlayerState.Running)
            {
                // Trace from a fresh start: the index is 0, so running plays Run2. The first jump
                // plays Jump1 and sets the index to 1, so landing plays Run1. The next jump plays
                // Jump2 and sets it back to 0.
                anim = _jumpIndex == 0 ? "Run2" : "Run1";
                loop = true;
            }
            else if (state == PlayerState.Jumping)
            {
                anim = _jumpIndex == 0 ? "Jump1" : "Jump2";
                _jumpIndex = (_jumpIndex + 1) % 2;
                SoundManager.Instance.PlayFx("Jump", _transform.position);
            }
            else if (state == PlayerState.Falling)
            {
                anim = "Fall";
            }
            else if (state == PlayerState.Gliding)
            {
                anim = "Pop";
                Instantiate(_settings.PopEffectprefab, _transform.position + new Vector3(0f, 0.25f),
                    _transform.localRotation);
                SoundManager.Instance.PlayFx("Glide", _transform.position);
            }
            else if (state == PlayerState.UmbrellaTutorial)
            {
                _anim.skeleton.SetSkin(GameSettings.Instance.Skins[0].SkinName);
                anim = "UmbrellaCollect";
            }
            else if (state == PlayerState.Finished)
            {
                anim = "Flag";
            }
            else if (state == PlayerState.Dead)
            {
                SoundManager.Instance.PlayFx("Die", _transform.position);
            }

            // States without a clip, such as Dead, leave the current track playing.
            if (anim != null)
            {
                _lastTrigger = anim;
                _anim.state.SetAnimation(0, anim, loop);
            }

            // Applied again because timeScaleMulti may have changed above. The earlier assignment
            // already removed any speed-up left from WaitingToStart.
            _anim.timeScale = _baseTimeScale * timeScaleMulti;
        }
    }
}
