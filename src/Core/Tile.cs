/*
 * A maze cell with a fixed grid location; its exits, flag and type are internal fields that Game
 * changes, and outside code reads them only through ITile.
 */
namespace Core
{
    public class Tile : ITile
    {
        internal Direction Directions;
        internal TileFlag Flags;
        internal TileType Type;
        private readonly Vector2 location;

        public Tile(int x, int y)
        {
            location = new Vector2(x, y);
        }

        public Direction GetDirections()
        {
            return Directions;
        }

        public TileFlag GetFlags()
        {
            return Flags;
        }

        public TileType GetTileType()
        {
            return Type;
        }

        public Vector2 GetLocation()
        {
            return location;
        }
    }
}
