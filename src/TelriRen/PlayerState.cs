namespace TelriRen
{
    /// <summary>
    /// The player's states; WaitingToStart comes first, so a new model starts waiting.
    /// </summary>
    public enum PlayerState
    {
        WaitingToStart,
        Running,
        Jumping,
        Falling,
        Gliding,
        UmbrellaTutorial,
        Finished,
        Dead
    }
}
