/*
 * Evaluates a cubic Bezier curve from four control points. The constructor turns them once into
 * polynomial coefficients, so each Calculate call is only a few multiply-adds.
 */
using Microsoft.Xna.Framework;

namespace Cubicle
{
    public class BezierCurve
    {
        float px, py;
        float qx, qy;
        float rx, ry;
        float sx, sy;

        public BezierCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            px = p0.X;
            py = p0.Y;

            qx = 3 * (p1.X - p0.X);
            qy = 3 * (p1.Y - p0.Y);

            rx = 3 * (p0.X + p2.X - (2 * p1.X));
            ry = 3 * (p0.Y + p2.Y - (2 * p1.Y));

            sx = (p3.X - p0.X) + (3 * p1.X) - (3 * p2.X);
            sy = (p3.Y - p0.Y) + (3 * p1.Y) - (3 * p2.Y);
        }

        public Vector2 Calculate(float t)
        {
            // Past t = 1 the result is pinned to p+q+r+s, which simplifies to the end point p3.
            if (t > 1.0f)
                return new Vector2(px+qx+rx+sx, py+qy+ry+sy);
            else
                return new Vector2(px + (qx * t) + (rx * t * t) + (sx * t * t * t), py + (qy * t) + (ry * t * t) + (sy * t * t * t));
        }
    }
}
