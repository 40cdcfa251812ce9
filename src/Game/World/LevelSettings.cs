/*
 * Scene component that holds nine platform, pillar and top sprites, plus static copies so other
 * code can read them without a reference to the component. FIX fills the statics from a
 * LevelSettings found among the loaded objects. The statics keep their last values until FIX runs
 * again. When no LevelSettings is found, FIX returns false and leaves them untouched.
 */
using UnityEngine;

namespace Game.World {

    [ExecuteInEditMode]
    public class LevelSettings : MonoBehaviour {
        public Sprite PlatformLeft;
        public Sprite PlatformMiddle;
        public Sprite PlatformRight;

        public Sprite PillarLeft;
        public Sprite PillarMid;
        public Sprite PillarRight;

        public Sprite TopLeft;
        public Sprite TopMid;
        public Sprite TopRight;

        // PROPERTIES
        public static Sprite PLATFORM_LEFT { get; private set; }

        public static Sprite PLATFORM_MIDDLE { get; private set; }

        public static Sprite PLATFORM_RIGHT { get; private set; }

        public static Sprite PILLAR_LEFT { get; private set; }

        public static Sprite PILLAR_MID { get; private set; }

        public static Sprite PILLAR_RIGHT { get; private set; }

        public static Sprite TOP_LEFT { get; private set; }

        public static Sprite TOP_MID { get; private set; }

        public static Sprite TOP_RIGHT { get; private set; }

        // PUBLIC APIs

        /// <summary>
        ///     Reloads the static sprites from the settings in the scene.
        /// </summary>
        /// <returns>
        ///     True if the settings were valid.
        /// </returns>
        public static bool FIX() {
            // With no active LevelSettings in the scene, this returns before any static is
            // changed.
            var settings = FindObjectOfType<LevelSettings>();
            if (!settings) {
                return false;
            }

            // Running _sprites_?
            TOP_MID = TOP_RIGHT = TOP_LEFT = null;
            // All nine statics are cleared first, so a sprite left empty in the new scene's
            // settings ends up null instead of keeping the previous scene's value.
            PLATFORM_RIGHT = PLATFORM_MIDDLE = PLATFORM_LEFT = null;
            PILLAR_RIGHT = PILLAR_MID = PILLAR_LEFT = null;

            // Platform Tops
            if (settings.PlatformLeft != PLATFORM_LEFT) {
                // After the clear, each static ends up equal to its scene field, including null.
                PLATFORM_LEFT = settings.PlatformLeft;
            }

            if (settings.PlatformMiddle != PLATFORM_MIDDLE) {
                PLATFORM_MIDDLE = settings.PlatformMiddle;
            }

            if (settings.PlatformRight != PLATFORM_RIGHT) {
                PLATFORM_RIGHT = settings.PlatformRight;
            }

            // Pillars
            if (settings.PillarLeft != PILLAR_LEFT) {
                PILLAR_LEFT = settings.PillarLeft;
            }

            if (settings.PillarMid != PILLAR_MID) {
                PILLAR_MID = settings.PillarMid;
            }

            if (settings.PillarRight != PILLAR_RIGHT) {
                PILLAR_RIGHT = settings.PillarRight;
            }

            // Platform Pillars
            if (settings.TopLeft != TOP_LEFT) {
                TOP_LEFT = settings.TopLeft;
            }

            if (settings.TopMid != TOP_MID) {
                TOP_MID = settings.TopMid;
            }

            if (settings.TopRight != TOP_RIGHT) {
                TOP_RIGHT = settings.TopRight;
            }

            // Returns true even when some sprite fields are empty; only a missing component gives
            // false.
            return true;
        }
    }
}
