/*
 * On wake, if purchasing is available, disables the button when the remove-ads product is already
 * bought, and shows Restore only while the button stays clickable.
 */
namespace Game.UI {
    using TelriRen;
    using UnityEngine;

    public class RemoveAdsView : MonoBehaviour
    {
        public GameObject Restore;
        void Awake()
        {
            if (!UM_InAppPurchaseManager.instance.IsPurchasingAvailable)
            {
                return;
            }

            UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button> ();

            button.interactable = !UM_InAppPurchaseManager.instance.IsProductPurchased("Remove Ads");

            Restore.SetActive(button.interactable);
        }
    }
}
