/*
 * Money and Treasure revert to Normal once the player arrives.
 */
namespace Core
{
    public enum TileType
    {
        Normal,
        Start,
        Finish,
        Treasure,
        Money
    }
}
