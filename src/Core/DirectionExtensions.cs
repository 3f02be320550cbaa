/*
 * Counts a tile's exits by set bits, and tells whether exactly two opposite exits form a straight.
 */
namespace Core
{
    public static class DirectionExtensions
    {
        public static int Count(this Direction directions)
        {
            return System.Numerics.BitOperations.PopCount((uint)directions);
        }

        public static bool Opposites(this Direction directions)
        {
            return directions == (Direction.Up | Direction.Down) || directions == (Direction.Left | Direction.Right);
        }
    }
}
