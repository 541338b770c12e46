/*
 * Holds a serializable circuit made of outline points, sectors, segments and descriptive values,
 * and supports deep copying and rotation. RotateCircuit treats its angle as an absolute target. It
 * turns and shifts the points through the extension methods, then moves the sector and segment
 * labels by the same angle and offset. CumulativeRotationAngle is the shared state that records
 * how far the points have already turned.
 */
using ZenteRix.Plugins.Circuit.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace ZenteRix.Plugins.Circuit.Common
{
    [DataContract(Namespace = "")]
    public class Circuit : ICloneable
    {
        /// <summary>
        /// Each new instance gets a fresh Id and empty lists; Clone overwrites the Id, so a copy
        /// keeps the Id of its source.
        /// </summary>
        public Circuit()
        {
            DataPoints = new List<Point>();
            Segments = new List<Segment>();
            Sectors = new List<Sector>();
            Id = Guid.NewGuid();
        }
        [DataMember]
        public double CumulativeRotationAngle { get; set; }
        [DataMember]
        public List<Point> DataPoints { get; set; }
        [DataMember]
        public double Distance { get; set; }
        [DataMember]
        public double MainStraightStart { get; set; }
        [DataMember]
        public double MainStraightEnd { get; set; }
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Notes { get; set; }
        [DataMember]
        public List<Sector> Sectors { get; set; }
        [DataMember]
        public List<Segment> Segments { get; set; }

        /// <summary>
        /// Sectors and segments are cloned one by one, and OfType drops any item whose Clone result
        /// is not the expected type. Point is a value type, so copying the list copies the points,
        /// and rotating the copy leaves the source alone.
        /// </summary>
        public object Clone()
        {
            return new Circuit
            {
                Id = Id,
                Distance = Distance,
                MainStraightStart = MainStraightStart,
                MainStraightEnd = MainStraightEnd,
                Name = Name,
                Notes = Notes,
                Sectors = new List<Sector>(Sectors.Select(s => s.Clone()).OfType<Sector>()),
                Segments = new List<Segment>(Segments.Select(s => s.Clone()).OfType<Segment>()),
                DataPoints = new List<Point>(DataPoints),
                CumulativeRotationAngle = CumulativeRotationAngle
            };
        }

        /// <summary>
        /// degrees is a target, not a step: with CumulativeRotationAngle at 0, calling with -90
        /// turns by -90 and stores -90; calling again with -90 turns by 0.
        /// </summary>
        public void RotateCircuit(double degrees = 0)
        {
            // With no points nothing moves and the stored angle stays as it was.
            if (DataPoints.Count == 0) return;

            var rotationAngle = degrees - CumulativeRotationAngle;

            var rotatedPoints = DataPoints.RotatePoints(rotationAngle);
            // Negating what GetMinimumXY returns gives the shift applied to both the points and
            // the labels below.
            var pointOffsets = rotatedPoints.GetMinimumXY();
            var offset = new Point(-pointOffsets.X, -pointOffsets.Y);

            DataPoints = rotatedPoints.TranslatePoints(offset).ToList();

            // Labels get the same rotation and offset as the points, so they keep their place on
            // the outline.
            TransformLabels(Sectors, rotationAngle, offset);
            TransformLabels(Segments, rotationAngle, offset);

            CumulativeRotationAngle += rotationAngle;
        }

        /// <summary>
        /// segment must be in Segments, because IndexOf gives -1 for an absent one and indexing at
        /// -2 throws. The first segment has no predecessor and gives null.
        /// </summary>
        public Segment GetPreviousSegment(Segment segment)
        {
            var currentIndex = Segments.IndexOf(segment);

            if (currentIndex == 0)
                return null;

            return Segments[currentIndex - 1];
        }

        private static void TransformLabels(IEnumerable<CircuitPosition> labels, double degrees, Point offset) 
        {
            // Null entries and labels without a position are skipped; the others are rotated
            // first, then shifted.
            foreach(CircuitPosition label in labels.Where(label => label?.NamePosition is not null)) 
            {
                label.NamePosition = label.NamePosition?.RotatePoint(degrees);
                label.NamePosition = label.NamePosition?.TranslatePoint(offset);
            }
        }
    }
}
