/*
 * Read-only view of a tile that is given to callers and callbacks.
 */
namespace Core
{
    public interface ITile
    {
        Direction GetDirections();
        TileFlag GetFlags();
        TileType GetTileType();
        Vector2 GetLocation();
    }
}
