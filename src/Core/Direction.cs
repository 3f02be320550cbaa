/*
 * Bit flags for a tile's exits, combined into one value.
 */
using System;

namespace Core
{
    [Flags]
    public enum Direction
    {
        Up = 1,
        Down = 2,
        Left = 4,
        Right = 8
    }
}
