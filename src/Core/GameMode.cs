/*
 * Single ends a level at its Finish; Continuous ends it only after Solve.
 */
namespace Core
{
    public enum GameMode
    {
        Single,
        Continuous
    }
}
