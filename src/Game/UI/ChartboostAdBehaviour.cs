/*
 * Shows an interstitial ad on every fifth enable for players who have not bought ad removal, and
 * offers a rewarded video that unlocks the next level. The static counter is shared by all
 * instances and is reset whenever an ad is shown or a level is finished. Rewarded-video results
 * arrive through Chartboost events that are subscribed only while this object is enabled. Music is
 * muted while the video plays and restored on success or failure.
 */
using System.Xml.Serialization;
using Game.ScriptableObjects;
using GameAnalyticsSDK;
using TelriRen;
using UnityEngine;
using Framework.Utility;

namespace Game.UI
{
    public class ChartboostAdBehaviour : MonoBehaviour
    {
        static public int count = 0;
        private static int adsShownThisSession = 0;

        private bool _wasTrackEnabled;

        private void OnEnable()
        {
            if (!App.GameSettings.IsInstanceReady)
            {
                return;
            }
            if (!SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("Remove Ads")) {
                // Because the field is static, enables are counted across scenes: the fifth one
                // shows an ad, and ShowAd sets the count back to 0.
                count++;
                if (count >= 5) {
                    ShowAd();
                }
            }
            ChartboostSDK. Chartboost.didCompleteRewardedVideo += OnVideoRewardComplete;
            ChartboostSDK. Chartboost.didFailToLoadRewardedVideo += OnChartboostVidAdFailed;

        }

        private void OnDisable()
        {
            ChartboostSDK. Chartboost.didCompleteRewardedVideo -= OnVideoRewardComplete;
            ChartboostSDK. Chartboost.didFailToLoadRewardedVideo -= OnChartboostVidAdFailed;
        }

        public void DisplayVideoReward()
        {
            MobileNativeDialog dialog = new MobileNativeDialog("Unlock this level?", "Would you like to watch a quick video ad to unlock this level?");
            // The player's answer comes back later through UnlockThisLevel.
            dialog.OnComplete += UnlockThisLevel;

        }

        void UnlockThisLevel(MNDialogResult result)
        {
            if (result == MNDialogResult.YES)
            {
                // The music setting is stored so the completion or failure handler can restore
                // exactly what the player had.
                _wasTrackEnabled = SoundManager.Instance.TrackEnabled;
                SoundManager.Instance.TrackEnabled = false;
                ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK. CBLocation.LevelComplete);
            }
        }

        private void OnChartboostVidAdFailed(ChartboostSDK.CBLocation arg1, ChartboostSDK. CBImpressionError arg2) {
            SoundManager.Instance.TrackEnabled = _wasTrackEnabled;
            new MobileNativeMessage("Whoops", "Could not load a video this time.");
        }

        void OnVideoRewardComplete(ChartboostSDK. CBLocation location, int i) {
            new MobileNativeMessage("Success", "You have unlocked the next level!");
            SoundManager.Instance.TrackEnabled = _wasTrackEnabled;
            LevelSave currentLevelSave = App.GameSettings.Save.Levels[App.BootedLevelBehaviour.LEVEL_INDEX];
            // The current level is marked completed and the next one is unlocked, except on the
            // last level, which has no next.
            currentLevelSave.HasCompleted = true;

            if (App.BootedLevelBehaviour.LEVEL_INDEX != App.GameSettings.Save.Levels.Count - 1) {
                App.GameSettings.Save.Levels[App.BootedLevelBehaviour.LEVEL_INDEX + 1].IsUnlocked = true;
            }

            GameAnalytics.NewResourceEvent(GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Reward", 1, "LevelUnlock", "VideoReward");
            var beh = GetComponent<ReplayUiController>();
            // Level select is reached through the end-of-game controller on the same object.
            beh.GoToLevelSelect();
        }

        private void ShowAd()
        {
            if (ChartboostSDK. Chartboost.hasInterstitial(ChartboostSDK.CBLocation.LevelComplete))
            {
                ChartboostSDK. Chartboost.showInterstitial(ChartboostSDK. CBLocation.LevelComplete);
            }
            else
            {
                // With no ad ready, one is requested for next time and a local scene is loaded
                // additively in its place.
                ChartboostSDK. Chartboost.cacheInterstitial(ChartboostSDK. CBLocation.LevelComplete); // download a new interstitial
                Application.LoadLevelAdditive("OfflineAd");
            }
            count = 0;
            adsShownThisSession++;
        }
    }
}
