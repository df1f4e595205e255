/*
 * Holds a mutable pair of float coordinates; the parameterless constructor leaves both at zero.
 */
namespace Engine
{
    public class Point2
    {
        public Point2()
        {
        }

        public Point2(float newX, float newY)
        {
            x = newX;
            y = newY;
        }

        public float x { get; set; }
        public float y { get; set; }
    }
}
