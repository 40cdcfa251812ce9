using TelriRen;
using TelriRen.Messaging;
using UnityEngine;

namespace Game.App
{
    /// <summary>
    /// Each level scene's root: publishes the level and its player to the other scripts, plays the
    /// level music, counts tries and opens the death and finish screens.
    /// </summary>
    public class BootedLevelBehaviour : MonoBehaviour
    {
        // The death and finish screens, loaded additively; their roots hold ReplayUiController
        // and FinishedLevelController.
        public const string REPLAY_SCENE = "ReplayUi";
        public const string FINISHED_SCENE = "FinishedUi";

        /// <summary>
        /// Zero-based: Level_1 is 0.
        /// </summary>
        public int LevelIndex;

        public GameObject PlayerObject;

        public static int LEVEL_INDEX;
        public static GameObject Player;
        public static Vector3 PlayerStartPos;
        public static int StarsCollected;
        public static bool HasCompleted;

        /// <summary>
        /// The run's time in seconds; 0 without a player.
        /// </summary>
        public static float CurrentScore
        {
            get
            {
                if (!Player)
                {
                    return 0f;
                }
                var actor = Player.GetComponent<PlayerActor>();
                return actor != null && actor.Model != null ? actor.Model.CurrentTime : 0f;
            }
        }

        private void Awake()
        {
            LEVEL_INDEX = LevelIndex;
            Player = PlayerObject;
            PlayerStartPos = Player.transform.position;
            StarsCollected = 0;
            HasCompleted = false;
            SoundManager.Instance.KillAll();
            SoundManager.Instance.PlayRandomInGameTrack();
        }

        private void OnEnable()
        {
            GlobalHub.Connect(Messages.PlayerTappedToStart, OnPlayerTappedToStart);
        }

        private void OnDisable()
        {
            GlobalHub.Disconnect(Messages.PlayerTappedToStart, OnPlayerTappedToStart);
        }

        /// <summary>
        /// The model is made in PlayerActor.Awake, so it is there by Start.
        /// </summary>
        private void Start()
        {
            PlayerModel model = Player.GetComponent<PlayerActor>().Model;
            model.OnPlayerStateChanged += OnPlayerStateChanged;
            model.OnPlayerFinishedLevel += OnPlayerFinishedLevel;
        }

        private void OnPlayerTappedToStart()
        {
            if (!GameSettings.IsInstanceReady)
            {
                return;
            }
            GameSettings.Save.Levels[LEVEL_INDEX].Tries++;
            GameSettings.Save.TotalAttempts++;
        }

        private void OnPlayerStateChanged(PlayerState state)
        {
            if (state == PlayerState.Dead)
            {
                Application.LoadLevelAdditive(REPLAY_SCENE);
            }
        }

        private void OnPlayerFinishedLevel()
        {
            Application.LoadLevelAdditive(FINISHED_SCENE);
        }
    }
}
