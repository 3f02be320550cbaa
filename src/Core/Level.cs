namespace Core
{
    // A line of levelOverview: id width height mode money treasures.
    internal class Level
    {
        internal int Id;
        internal int Width;
        internal int Height;
        internal GameMode Mode;
        internal int Money;
        internal int Treasures;
    }
}
