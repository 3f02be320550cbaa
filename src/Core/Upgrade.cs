namespace Core
{
    // A line of upgradeOverview: name length cooldown, and the tiles walked since it was last used.
    internal class Upgrade
    {
        internal string Name;
        internal int Length;
        internal int Cooldown;
        internal int Walked;
    }
}
