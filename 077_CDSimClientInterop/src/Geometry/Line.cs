using System.Drawing;

namespace CDSimClient.Interop.Geometry;

internal struct Line(Point start, Point end)
{
    public Line(int startX, int startY, int endX, int endY)
        : this(new Point(startX, startY), new Point(endX, endY)) { }

    public Point End { get; } = end;
    public Point Start { get; } = start;

    /// <summary>
    /// Interpolates from Start by a fraction, so 0 gives Start and 1 gives End, e.g. (0,0)-(10,4)
    /// at 0.5 gives (5,2); coordinates are truncated toward zero.
    /// </summary>
    public Point PointOnLine(double param)
    {
        double xMove;
        double yMove;

        // Consistency with degenerate input
        if (Start.X == End.X)
        {
            // Moving along a vertical line from Start, so any xMove is zero.
            yMove = (End.Y - Start.Y) * param;
            return new Point(Start.X, Start.Y + (int)yMove);
        }
        else if (Start.Y == End.Y)
        {
            // Moving along a horizontal line from Start, so any yMove is zero.
            xMove = (End.X - Start.X) * param;
            return new Point(Start.X + (int)xMove, Start.Y);
        }

        // This is your basic clinometer.  We need this more from the point of view of geometry;
        // knowing the angle to displace on by is of no importance to us.
        var run = (End.X - Start.X);
        var slope = (double)(End.Y - Start.Y) / run;

        xMove = run * param;
        yMove = xMove * slope;

        return new Point(Start.X + (int)xMove, Start.Y + (int)yMove);
    }
}
