/*
 * Marks that walking sets: walked, closed, dead end or hint.
 */
namespace Core
{
    public enum TileFlag
    {
        None,
        Walked,
        ClosedDeadend,
        Closed,
        Hint
    }
}
