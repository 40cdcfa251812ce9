using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Game.UI {
    /// <summary>
    /// A click-through overlay: a click on it is passed on to the UI object underneath it.
    /// </summary>
    public class RaycastPointerBehindSelf : MonoBehaviour, IPointerClickHandler {
        // PUBLIC APIs
        public void OnPointerClick(PointerEventData pointer) {
            // Drags end with a click event as well; skip them so only real taps pass through.
            if (pointer.dragging) {
                return;
            }

            PropergateInput<IPointerClickHandler>(pointer, ExecuteEvents.pointerClickHandler);
        }

        // PRIVATE METHODS
        /// <summary>
        /// Sends an input event to the a furthest behind UI object.
        /// </summary>
        /// <typeparam name="T">The type of the event interface.</typeparam>
        /// <param name="pointer">The data of the event that occured.</param>
        /// <param name="command">The veth to send.</param>
        private void PropergateInput<T>(PointerEventData pointer, ExecuteEvents.EventFunction<T> command) where T : IEventSystemHandler {
            // Hide this UI object from raycasting
            gameObject.SetActive(false);

            // Get all UI objects that we are clicking
            var aoPointerRaycast = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, aoPointerRaycast);

            // Send the input event to the UI object right below
            if (aoPointerRaycast.Count > 0) {
                // RaycastAll returns results sorted front to back, so the first entry is the
                // object straight below.
                ExecuteEvents.Execute(aoPointerRaycast[0].gameObject, pointer, command);
            }

            // Re-enable and cleanup
            gameObject.SetActive(true);
        }
    }
}
