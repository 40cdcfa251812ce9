namespace TelriRen
{
    /// <summary>
    /// The messages posted through Messaging.GlobalHub.
    /// </summary>
    public enum Messages
    {
        StarCollected,
        GameRestarted,
        PlayerTappedToStart,
        /// <summary>
        /// Carries the chosen SkinData.
        /// </summary>
        CostumeSelected,
        PointerDown,
        PointerUp
    }
}
