namespace TelriRen
{
    /// <summary>
    /// The skins a player owns.
    /// </summary>
    public interface IInventory
    {
        void Add(SkinData item);

        /// <summary>
        /// Returns the owned skin of that name, or null.
        /// </summary>
        SkinData GetItem(string name);
    }
}
