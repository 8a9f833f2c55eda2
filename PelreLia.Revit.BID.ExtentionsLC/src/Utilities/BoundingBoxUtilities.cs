/*
 * Static helpers that stretch Revit bounding boxes along a direction and repair inverted min/max
 * pairs. The expand routines work out a target point ahead of the box centre along the given
 * vector. They then compare how far the Min and Max corners are from that target and shift the
 * chosen corner or corners by a scaled vector. Outline and BoundingBoxXYZ arguments are modified
 * in place. FixBBoxMinMax sorts each axis so min lies below max. The class keeps no state, and its
 * methods do not call one another.
 */
using System.Linq;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class BoundingBoxUtilities
    {
        public static void ExpandBBoxTwoTimes(ref Outline outline, XYZ expandVector, Instance instance = null)
        {
            if (outline != null && expandVector != null)
            {
                // This corner differs from Min only in Y, so radius is twice the Y extent; for Min
                // (0,0,0) and Max (4,3,2) the corner is (0,3,0) and radius is 6.
                var cornerPoint = new XYZ(outline.MinimumPoint.X, outline.MaximumPoint.Y, outline.MinimumPoint.Z);
                var radius = outline.MinimumPoint.DistanceTo(cornerPoint) * 2;
                // A box with no Z thickness always has its Min moved, with no corner comparison.
                if (DoubleUtilities.IsDoublesEqual(outline.MinimumPoint.Z, outline.MaximumPoint.Z))
                {
                    outline.MinimumPoint = outline.MinimumPoint + expandVector * radius;
                }
                else
                {
                    var center = (outline.MinimumPoint + outline.MaximumPoint) / 2.0;
                    var target = center + expandVector * radius;
                    // The corner nearer the target is moved; on a tie Max moves.
                    if (outline.MinimumPoint.DistanceTo(target) < outline.MaximumPoint.DistanceTo(target))
                    {
                        outline.MinimumPoint = outline.MinimumPoint + expandVector * radius;
                    }
                    else
                    {
                        outline.MaximumPoint = outline.MaximumPoint + expandVector * radius;
                    }
                }

                // The result is replaced by a slab 0.1 thick in Z, starting at the mid height and
                // keeping X and Y; Z from 0 to 2 becomes 1 to 1.1. If that slab is empty, or
                // building it throws, the expanded outline is kept.
                try
                {
                    var mm = (outline.MaximumPoint + outline.MinimumPoint) / 2.0;
                    var outline2 = new Outline(
                        new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, mm.Z),
                        new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y,
                            (mm + XYZ.BasisZ * 0.1).Z));

                    if (!outline2.IsEmpty)
                    {
                        outline = outline2;
                    }
                }
                catch
                {
                }
            }
        }

        public static void aa(Outline outline, XYZ expandVector, double lengthenDistance)
        {
            var center = (outline.MinimumPoint + outline.MaximumPoint) / 2.0;
            var target = center + expandVector * 10.0;
            // For Min (0,0,0), Max (10,10,10) and vector (1,0,0), the target is (15,5,5) and Max
            // is nearer, so Max moves by minus the vector times the distance.
            if (outline.MinimumPoint.DistanceTo(target) < outline.MaximumPoint.DistanceTo(target))
            {
                outline.MinimumPoint += expandVector * lengthenDistance;
            }
            else
            {
                outline.MaximumPoint += expandVector.Negate() * lengthenDistance;
            }
        }

        /// <summary>
        /// Uses the same corner choice as aa, but applies it to a BoundingBoxXYZ and writes the
        /// result back into it.
        /// </summary>
        public static void Expand(BoundingBoxXYZ bbox, XYZ expandVector, double lengthenDistance)
        {
            var center = (bbox.Min + bbox.Max) / 2.0;
            var target = center + expandVector * 10.0;
            if (bbox.Min.DistanceTo(target) < bbox.Max.DistanceTo(target))
            {
                bbox.Min += expandVector * lengthenDistance;
            }
            else
            {
                bbox.Max += expandVector.Negate() * lengthenDistance;
            }
        }

        /// <summary>
        /// Uses the same corner choice, applied to a bare Min and Max pair.
        /// </summary>
        public static void Expand(XYZ Min, XYZ Max, XYZ expandVector, double lengthenDistance)
        {
            var center = (Min + Max) / 2.0; 
            var target = center + expandVector * 10.0; 
            if (Min.DistanceTo(target) < Max.DistanceTo(target))
            {
                Min += expandVector * lengthenDistance;
            }
            else
            {
                Max += expandVector.Negate() * lengthenDistance;
            }
        }

        public static void Expand3(BoundingBoxXYZ bbox, XYZ expandVector0, XYZ expandVector1, double lengthenDistance)
        {
            var center = (bbox.Min + bbox.Max) / 2.0;
            var target = center + expandVector0 * 10.0;
            // Both corners shift by equal and opposite amounts along expandVector0, so the centre
            // stays put while the extent changes by twice the distance.
            if (bbox.Min.DistanceTo(target) < bbox.Max.DistanceTo(target))
            {
                bbox.Min += expandVector0 * lengthenDistance;
                bbox.Max += expandVector0.Negate() * lengthenDistance;
            }
            else
            {
                bbox.Min += expandVector0.Negate() * lengthenDistance;
                bbox.Max += expandVector0 * lengthenDistance;
            }
            center = (bbox.Min + bbox.Max) / 2.0;
            target = center + expandVector1 * 10.0;
            // The second pass tests Max first; on a tie the else branch shifts Max against
            // expandVector1 and Min along it.
            if (bbox.Max.DistanceTo(target) < bbox.Min.DistanceTo(target))
            {
                bbox.Max += expandVector1 * lengthenDistance;
                bbox.Min += expandVector1.Negate() * lengthenDistance;
            }
            else
            {
                bbox.Max += expandVector1.Negate() * lengthenDistance;
                bbox.Min += expandVector1 * lengthenDistance;
            }
        }


        public static void FixBBoxMinMax(ref XYZ min, ref XYZ max)
        {
            // Rebuilds the points only when Outline reports them empty, meaning some min
            // coordinate exceeds max.
            if (new Outline(min, max).IsEmpty)
            {
                // Copies are taken before min is reassigned, so the max step still sees the
                // original values; (5,0,0) and (1,2,3) become (1,0,0) and (5,2,3).
                XYZ oldMin = new XYZ(min.X, min.Y, min.Z);
                XYZ oldMax = new XYZ(max.X, max.Y, max.Z);
                min = new XYZ(Enumerable.Min(new List<double>
				{
					oldMin.X,
					oldMax.X
				}), Enumerable.Min(new List<double>
				{
					oldMin.Y,
					oldMax.Y
				}), Enumerable.Min(new List<double>
				{
					oldMin.Z,
					oldMax.Z
				}));
                max = new XYZ(Enumerable.Max(new List<double>
				{
					oldMin.X,
					oldMax.X
				}), Enumerable.Max(new List<double>
				{
					oldMin.Y,
					oldMax.Y
				}), Enumerable.Max(new List<double>
				{
					oldMin.Z,
					oldMax.Z
				}));
            }
        }
    }
}
