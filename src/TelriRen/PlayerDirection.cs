namespace TelriRen
{
    /// <summary>
    /// Facing as a sign: PlayerController multiplies speeds by it and flips it by multiplying by -1.
    /// </summary>
    public enum PlayerDirection
    {
        Left = -1,
        Right = 1
    }
}
