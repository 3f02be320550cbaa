/*
 * Kind reported on collection: Money earns 1 point, Treasure 10.
 */
namespace Core
{
    public enum TreasureType
    {
        Treasure,
        Money
    }
}
