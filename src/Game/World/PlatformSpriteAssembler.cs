/*
 * Empty edit-mode component with no fields or methods of its own.
 */
using UnityEngine;

namespace Game.World {

    [ExecuteInEditMode]
    public class PlatformSpriteAssembler : MonoBehaviour {
    }
}
