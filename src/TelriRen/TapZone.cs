/*
 * Turns presses and releases on this UI area into PointerDown and PointerUp messages on the global
 * hub, for listeners elsewhere.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelriRen
{
    public class TapZone : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public void OnPointerUp(PointerEventData eventData)
        {
            Messaging.GlobalHub.Post(Messages.PointerUp);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Messaging.GlobalHub.Post(Messages.PointerDown);
        }
    }
}
