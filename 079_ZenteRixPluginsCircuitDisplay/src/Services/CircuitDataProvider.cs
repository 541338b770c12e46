/*
 * Maps between distances along a circuit and points on its drawn outline. The constructor measures
 * the outline's drawn length to get a ratio to the circuit's real distance, and it also records
 * the size, a bordered clip area and the winding direction. A distance becomes the outline points
 * from the start up to that distance, and a screen point becomes the points up to the nearest
 * edge. Both results are turned into a CircuitPositionData holding the sector, its end point, a
 * heading angle and the distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZenteRix.Plugins.Circuit.Common.Extensions;
using Math = System.Math;
using ZenteRix.Plugins.Circuit.Common;

namespace ZenteRix.Plugins.CircuitDisplay.Services
{
  internal sealed class CircuitDataProvider
  {
    private const double Border = 15.0;
    private readonly Rect area;
    private readonly double distanceRatio;

    public CircuitDataProvider(Circuit.Common.Circuit circuit)
    {
      this.Circuit = circuit;
      var circuitDistance = this.Circuit.DataPoints.GetDistance();
      // Real distance per unit of drawn length: for example, a circuit distance of 5000 over an
      // outline 1000 units long gives 5, so GetSectorPoints divides by this ratio and GetDistance
      // multiplies by it.
      this.distanceRatio = this.Circuit.Distance / circuitDistance;
      this.Size = this.Circuit.DataPoints.GetSize();
      this.area = new Rect(-Border, -Border, this.Size.Width + Border * 2, this.Size.Height + Border * 2);

      double direction = 0.0;
      int count = this.Circuit.DataPoints.Count;
      if(count > 0)
      {
        Point previous = this.Circuit.DataPoints[0];
        for(int index = 1; index < count; index++)
        {
          Point current = this.Circuit.DataPoints[index];
          // Sums (x2 - x1)(y2 + y1) over the edges and keeps only the sign, leaving out the
          // closing edge back to the first point. For the square (0,0),(2,0),(2,2),(0,2) the terms
          // are 0, 0 and -8, so the direction is -1; the reverse order gives +1, and fewer than
          // two points give 0.
          direction += (current.X - previous.X) * (current.Y + previous.Y);
          previous = current;
        }
      }
      CircuitDirection = Math.Sign(direction);
    }

    public Circuit.Common.Circuit Circuit { get; }

    public Size Size { get; }

    public int CircuitDirection { get; private set; }

    public CircuitPositionData GetCircuitPositionData(double distance)
    {
      var sector = GetSectorPoints(distance, this.Circuit.DataPoints, this.distanceRatio);
      var lastSegmentAngle = new Point();
      // The second-to-last sector point gives the heading into the end point; without one, the
      // second data point mirrored behind the first is used, so the heading faces along the track.
      if(sector.Count >= 2)
      {
        lastSegmentAngle = sector[sector.Count - 2];
      }
      else if(this.Circuit?.DataPoints != null && this.Circuit.DataPoints.Count >= 2)
      {
        lastSegmentAngle = this.Circuit.DataPoints[0] + (this.Circuit.DataPoints[0] - this.Circuit.DataPoints[1]);
      }
      return GetCircuitPositionData(sector, lastSegmentAngle, distance);
    }

    public CircuitPositionData GetCircuitPositionData(Point point)
    {
      var newSector = this.GetClosestSector(point);
      var newDistance = this.GetDistance(newSector);
      // With fewer than two sector points, the circuit's last data point is used as the source of
      // the heading instead.
      var lastSegmentAngle = newSector.Count < 2
        ? this.Circuit.DataPoints.Last()
        : newSector[newSector.Count - 2];
      return GetCircuitPositionData(newSector, lastSegmentAngle, newDistance);
    }

    public Point LimitPosition(Point point)
    {
      return point.Limit(this.area);
    }

    private static CircuitPositionData GetCircuitPositionData(List<Point> sector, Point point1, double distance)
    {
      var point2 = sector.Last();
      // Adds 90 to the angle that GetAngle reports from the preceding point to the sector's end
      // point.
      var angle = point1.GetAngle(point2) - -90;
      return new CircuitPositionData(sector, point2, angle, distance);
    }

    private List<Point> GetClosestSector(Point p)
    {
      var points = this.Circuit.DataPoints;
      var sector = new List<Point>();
      var distances = new List<Tuple<double, Point, Point>>();
      var len = points.Count;
      if(len <= 0)
      {
        return sector;
      }

      var startPoint = points.First();

      // Each entry holds the squared distance from p to the segment from the previous point to
      // points[i], that segment's start point and its closest point. The first entry uses
      // points[0] as both ends, so the first point appears twice in the sector.
      for(var i = 0; i < len; i++)
      {
        var endPoint = points[i];
        var closestPoint = p.GetClosestPointOnLine(startPoint, endPoint);
        var distanceVector = closestPoint - p;
        var distanceVectorLen = distanceVector.LengthSquared;
        distances.Add(new Tuple<double, Point, Point>(distanceVectorLen, startPoint, closestPoint));
        startPoint = endPoint;
      }

      // Keeps the first entry with the minimum distance and every entry before it; later ties are
      // dropped.
      var min = distances.Min(x => x.Item1);
      var startIndex = 0;

      for(; startIndex < len; startIndex++)
        if(distances[startIndex].Item1.Equals(min))
        {
          startIndex++;
          break;
        }

      if(startIndex < len)
      {
        //Remove unneeded points
        distances.RemoveRange(startIndex, len - startIndex);
      }

      // The sector lists each kept segment's start point, then the closest point on the nearest
      // segment, unless p lies exactly on the outline or that point equals the last start. For
      // points (0,0),(10,0),(10,10) and p at (9,5), the vertical edge is nearest, which gives
      // (0,0),(0,0),(10,0),(10,5).
      sector = new List<Point>(distances.Select(i => i.Item2));

      // Add the closest point on the last line segment
      if(!min.Equals(0) && distances.Any())
      {
        var iFirst = distances.Last();
        if(sector.Last() != iFirst.Item3)
        {
          sector.Add(iFirst.Item3);
        }
      }

      return sector;
    }

    private double GetDistance(List<Point> newSector)
    {
      var sectorDistance = newSector.GetDistance();
      return sectorDistance * this.distanceRatio;
    }

    private static List<Point> GetSectorPoints(double distance, IReadOnlyList<Point> dataPoints, double distanceRatio)
    {
      var sector = new List<Point>();
      // Walks the outline in drawn units and ends with an interpolated point. For points
      // (0,0),(10,0),(10,10) with distance 15 and ratio 1, 5 remain after the first edge and the
      // second edge overshoots to -5, so the point is placed (10-5)/10 = 0.5 along it, at (10,5).
      // A distance of 0 or less keeps only the first point.
      var distanceRemaining = distance / distanceRatio;
      var len = dataPoints.Count;
      if(len <= 1)
      {
        return sector;
      }

      var previousPoint = dataPoints[0];
      sector.Add(previousPoint);
      for(int i = 1; (i < len) && (distanceRemaining > 0); i++)
      {
        var currentPoint = dataPoints[i];
        var segmentLength = previousPoint.GetDistance(currentPoint);
        distanceRemaining -= segmentLength;
        if(distanceRemaining > 0)
        {
          sector.Add(currentPoint);
          previousPoint = currentPoint;
        }
        else if(distanceRemaining.Equals(0))
        {
          // Found it
          sector.Add(currentPoint);
          break;
        }
        else
        {
          var updatedPointLength = (segmentLength + distanceRemaining) / segmentLength;
          var updatedPointOffset = currentPoint - previousPoint;
          var updatedPoint = previousPoint + updatedPointOffset * updatedPointLength;
          sector.Add(updatedPoint);
          break;
        }
      }

      return sector;
    }
  }
}
