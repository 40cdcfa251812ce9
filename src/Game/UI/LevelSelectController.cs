/*
 * Runs the level-select screen. Awake loads the current level through the boot path if the main
 * boot has not run. Otherwise it starts the level music. On the first visit of the session it
 * restores purchases. On later visits it sets up the level buttons from the save, may ask once for
 * a rating, and may open a closing scene. Static fields keep state across scene reloads:
 * ChangeLevelTo stores the scroll position, and Start's coroutine applies it again.
 * HasUnlockedNewLevel makes ConfigureButtons reveal the newest button and makes the coroutine
 * center on it.
 */
using GameAnalyticsSDK;
using Game.App;
using Game.ScriptableObjects;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
  public class LevelSelectController : MonoBehaviour
  {
    /// <summary>
    /// Read alongside GameSettings.Save.Levels by index, so the save must hold at least one level
    /// per button.
    /// </summary>
    public GameObject[] LevelButtons;
    /// <summary>
    /// When true, ConfigureButtons chooses a button to reveal and SetScrollPosition centers the
    /// scroller on that button.
    /// </summary>
    public static bool HasUnlockedNewLevel = false;
    /// <summary>
    /// Static, so the position taken in ChangeLevelTo survives the scene load and is applied again
    /// in SetScrollPosition.
    /// </summary>
    private static Vector2 ScrollPos;
    private ScrollRect _scroller;
    private RectTransform _scrollTransform;
    /// <summary>
    /// False only until the first Awake of the session. It picks the purchase-restore path over
    /// button setup, and SetScrollPosition restores ScrollPos only once it is true.
    /// </summary>
    private static bool _hasShownBefore;
    private int _unlockedButtonIndex;
    private GameObject _unlockedLevelButton;

    private void Awake()
    {
      // Without the main boot, this object destroys itself and loads the current level through the
      // boot path.
      if (!BootBehaviour.HasBootedMain)
      {
        gameObject.SetActive(false);
        UnityEngine.Object.Destroy(gameObject);
        BootBehaviour.LoadLevel(BootBehaviour.CurrentLevel);
      }
      else
      {
        BootedLevelBehaviour.StarsCollected = 0;
        TelriRen.SoundManager.Instance.KillAll();
        TelriRen.SoundManager.Instance.PlayTrack("LevelTrack");
        this._scroller = this.GetComponentInChildren<ScrollRect>();
        this._scrollTransform = this.GetComponentInChildren<RectTransform>();
        // The first visit skips ConfigureButtons because RestorePurchases reloads this scene, and
        // the reloaded instance takes the else branch.
        if (!LevelSelectController._hasShownBefore)
        {
          LevelSelectController._hasShownBefore = true;
          this.StartCoroutine(this.WaitAndCheckForIAP());
        }
        else
        {
          this.ConfigureButtons();
          ChartboostAdBehaviour.count = 0;
          SaveGame save = GameSettings.Save;
          // Asks for a rating once the level at index 4 is completed. The flag saved below stops
          // it asking again.
          if (save.Levels[4].HasCompleted && !save.HasAskedToReview)
          {
            MobileNativeRateUs rateUs = new MobileNativeRateUs("Support this game", "Please rate Umbrella Jump game if you like it.\n(We will only ever ask you once!)");
            rateUs.SetAppleId("YOUR_APPLE_APP_ID");
            rateUs.SetAndroidAppUrl("https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID");
            rateUs.Start();
            save.HasAskedToReview = true;
          }
          SaveGame.Save(save);
          // Once the last level in the save is completed, the closing scene is loaded additively
          // on top of this one.
          if (BootedLevelBehaviour.LEVEL_INDEX == GameSettings.Save.Levels.Count - 1 && BootedLevelBehaviour.HasCompleted)
            Application.LoadLevelAdditive("Thankyou");
          FinishedLevelController.HasUnlockedNewSkin = false;
          GameAnalytics.NewProgressionEvent(GA_Progression.GAProgressionStatus.GAProgressionStatusStart, "LevelSelect");
        }
      }
    }

    public void OnScrollChanged(Vector2 change)
    {
    }

    private IEnumerator WaitAndCheckForIAP()
    {
      // Restores once right away, then polls every 0.1 seconds until the purchase manager reports
      // purchasing available, and restores again.
      this.RestorePurchases(true);
      while (!SA_Singleton<UM_InAppPurchaseManager>.instance.IsPurchasingAvailable)
        yield return (object) new WaitForSeconds(0.1f);
      this.RestorePurchases(true);
    }

    private void ConfigureButtons()
    {
      SaveGame save = GameSettings.Save;
      // The first pass hides every button and shows star children 0 to StarsCollected-1 out of
      // four. For example, 2 stars gives indexStarts 1, so children 0 and 1 show and children 2
      // and 3 hide.
      for (int index = 0; index < this.LevelButtons.Length; ++index)
      {
        LevelSave level = save.Levels[index];
        GameObject gameObject = this.LevelButtons[index].transform.FindChild("Stars").gameObject;
        int indexStarts = level.StarsCollected - 1;
        this.LevelButtons[index].SetActive(false);
        for (int index1 = 0; index1 < 4; ++index1)
          gameObject.transform.GetChild(index1).gameObject.SetActive(index1 <= indexStarts);
      }
      // The second pass shows buttons in order up to the first locked level, so every later button
      // stays hidden. An unlocked button whose next level is locked gets SetState(false, true).
      for (int index = 0; index < this.LevelButtons.Length; ++index)
      {
        LevelSave level = save.Levels[index];
        if (level.IsUnlocked)
        {
          this.LevelButtons[index].SetActive(true);
          UnlockableLevel component = this.LevelButtons[index].GetComponent<UnlockableLevel>();
          component.SetState(false, false);
          if (index != this.LevelButtons.Length - 1 && !save.Levels[index + 1].IsUnlocked)
            component.SetState(false, true);
        }
        else
          break;
      }
      if (!LevelSelectController.HasUnlockedNewLevel)
        return;
      // The new button is the one just before the first locked level. If no level is locked, the
      // last button is used.
      for (int index = 0; index < this.LevelButtons.Length; ++index)
      {
        LevelSave level = save.Levels[index];
        if (!level.IsUnlocked)
        {
          this._unlockedLevelButton = this.LevelButtons[index - 1];
          this._unlockedButtonIndex = index - 1;
          break;
        }
      }
      if ((UnityEngine.Object) this._unlockedLevelButton == (UnityEngine.Object) null)
      {
        this._unlockedButtonIndex = this.LevelButtons.Length - 1;
        this._unlockedLevelButton = this.LevelButtons[this._unlockedButtonIndex];
      }
      this._unlockedLevelButton.GetComponent<UnlockableLevel>().Reveal();
    }

    public void RemoveAds()
    {
      TelriRen.SoundManager.Instance.PlayFx("Click", Vector3.zero);
      // When purchasing is unavailable, the user is told and the manager is initialised again, so
      // a later tap can retry.
      if (!SA_Singleton<UM_InAppPurchaseManager>.instance.IsPurchasingAvailable)
      {
        new MobileNativeMessage("Sorry", "You cannot make a purchase right now. (are you offline?)");
        SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
      }
      else
      {
        // The handler is added for each purchase and removes itself when the flow finishes, so
        // each tap gets one callback.
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += new Action<UM_PurchaseResult>(this.OnPurchaseFlowFinishedAction);
        SA_Singleton<UM_InAppPurchaseManager>.instance.Purchase("Remove Ads");
      }
    }

    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
      UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= new Action<UM_PurchaseResult>(this.OnPurchaseFlowFinishedAction);
      if (!result.isSuccess)
        return;
      GameAnalytics.NewBusinessEvent("Money", 1, "Non-Consumable", "NoAds", "Normal");
      new MobileNativeMessage("Thank you!", "We are a small team and you are amazing!");
      // Reloading the scene rebuilds the screen after a successful purchase.
      BootBehaviour.LoadLevel("LevelSelect");
    }

    /// <summary>
    /// Startup calls pass silent to skip the confirmation message. Every call reloads this scene.
    /// </summary>
    public void RestorePurchases(bool silent = false)
    {
      TelriRen.SoundManager.Instance.PlayFx("Click", Vector3.zero);
      SA_Singleton<UM_InAppPurchaseManager>.instance.RestorePurchases();
      if (!silent)
      {
        new MobileNativeMessage("Hello!", "Your purchases have been restored");
      }
      BootBehaviour.LoadLevel("LevelSelect");
    }

    public void ShowHelp()
    {
      TelriRen.SoundManager.Instance.PlayFx("Click", Vector3.zero);
      Application.LoadLevelAdditiveAsync("Help");
    }

    public void OpenWebpage()
    {
      Application.LoadLevelAdditive("InfoScene");
    }

    private IEnumerator SetScrollPosition()
    {
      // Waits for the end of the frame before setting the scroll position. Centering on a new
      // level runs afterwards and overrides the restored position.
      yield return (object) new WaitForEndOfFrame();
      if ((bool) ((UnityEngine.Object) this._scroller) && LevelSelectController._hasShownBefore)
        this._scroller.normalizedPosition = LevelSelectController.ScrollPos;
      if (LevelSelectController.HasUnlockedNewLevel)
        this.CenterToItem();
    }

    public void CenterToItem()
    {
      // Needs ConfigureButtons to have set _unlockedLevelButton first, and uses that button's
      // HoriNormal.
      this._scroller.horizontalNormalizedPosition = this._unlockedLevelButton.GetComponent<UnlockableLevel>().HoriNormal;
    }

    private void Start()
    {
      this._scroller = this.GetComponentInChildren<ScrollRect>();
      this._scrollTransform = this.GetComponentInChildren<RectTransform>();
      if (!(bool) ((UnityEngine.Object) this._scroller))
        return;
      this.StartCoroutine((IEnumerator) this.SetScrollPosition());
    }

    public void OpenShop()
    {
      Application.LoadLevelAdditive("ShopScene");
    }

    public void ChangeLevelTo(string name)
    {
      TelriRen.SoundManager.Instance.PlayFx("Click", Vector3.zero);
      LevelSelectController._hasShownBefore = true;
      // Stored before leaving so that SetScrollPosition can restore it when this screen loads
      // again.
      LevelSelectController.ScrollPos = this._scroller.normalizedPosition;
      BootBehaviour.LoadLevel(name);
    }

    private void Update()
    {
      // The Escape key, which is also the Android back button, quits the application.
      if (!Input.GetKeyDown(KeyCode.Escape))
        return;
      Application.Quit();
    }
  }
}
