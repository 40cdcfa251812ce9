/*
 * Handles the remove-ads purchase from an in-scene window. A click plays a sound and checks
 * whether purchasing is available. If it isn't, it shows a message and calls Init on the purchase
 * manager. If it is, it subscribes to the flow-finished event and starts the purchase. The handler
 * unsubscribes itself and destroys the window only when the purchase succeeds.
 */
namespace Game.UI {
    using TelriRen;
    using UnityEngine;

    /// <summary>
    /// Monobehaviour that is attacked to a gameobject in the scene to handle purchasing when offline.
    /// </summary>
    public class OfflineAdScript : MonoBehaviour
    {
        public void RemoveAds()
        {
            TelriRen.SoundManager.Instance.PlayFx("Click", Vector3.zero);
            
            // Are purchases available?
            if (!UM_InAppPurchaseManager.instance.IsPurchasingAvailable)
            {
                // You cannont make a purchase
                new MobileNativeMessage("Sorry", "You cannot make a purchase right now. (are you offline?)");
                // Init is called again so that a later click can find purchasing available.
                UM_InAppPurchaseManager.instance.Init();
                return;
            }

            // The handler removes this subscription once a flow finishes.
            UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;
            UM_InAppPurchaseManager.instance.Purchase("Remove Ads");
        }

        private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
        {
            UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinishedAction;

            if (result.isSuccess)
            {
                new MobileNativeMessage("Thank you!", "We are a small team and you are amazing!");
                Destroy (gameObject);
            }
        }

        public void OnCloseWindow()
        {
            TelriRen.SoundManager.Instance.PlayFx("Click", Vector3.zero);
            Destroy(gameObject);
        }
    }
}
