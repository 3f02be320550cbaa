/*
 * Integer grid coordinates; ToString gives the form "(3, 0)" for log lines.
 */
namespace Core
{
    public struct Vector2
    {
        public int X;
        public int Y;

        public Vector2(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
