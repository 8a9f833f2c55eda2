/*
 * Holds two Revit points and derives a distance, a bound line (optionally starting from the higher
 * Z end) or a vector from them. Both points are public fields, so the parameterless constructor
 * leaves them null until they are assigned.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    using System;

    using PelreLia.Revit.BID.ExtentionsLC.Utilities;

    using Autodesk.Revit.DB;

    public class PointsPair
    {
        #region Constructors and Destructors

        public PointsPair()
        {
        }

        public PointsPair(XYZ point0, XYZ point1)
        {
            this.Point0 = point0;
            this.Point1 = point1;
        }

        #endregion

        #region Public Methods and Operators

        public double GetDistance(int round = -1)
        {
            double distance = this.Point0.DistanceTo(this.Point1);

            // A negative round skips rounding; round 2 turns 2.34567 into 2.35.
            if (round >= 0)
            {
                distance = Math.Round(distance, round);
            }

            return distance;
        }

        public Line ToLine(Document document)
        {
            try
            {
                return document.Application.Create.NewLineBound(this.Point0, this.Point1);
            }
            catch (Exception ex)
            {
                // Any exception from creating the line is logged, and the method then returns
                // null.
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }

            return null;
        }

        public Line ToLinePositiveZ(Document document)
        {
            try
            {
                // Swaps the ends so the line starts at the higher point; Point0.Z 0 and Point1.Z 5
                // give a line from Point1 to Point0, while equal Z keeps the stored order.
                if (this.Point0.Z < this.Point1.Z)
                {
                    return document.Application.Create.NewLineBound(this.Point1, this.Point0);
                }
                
                    return document.Application.Create.NewLineBound(this.Point0, this.Point1);
                
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }

            return null;
        }
        #endregion

        #region Methods

        public XYZ GetVector()
        {
            return MyGeometry.GetVector(this.Point0, this.Point1);
        }
        #endregion

        public XYZ Point0;

        public XYZ Point1;
    }
}
