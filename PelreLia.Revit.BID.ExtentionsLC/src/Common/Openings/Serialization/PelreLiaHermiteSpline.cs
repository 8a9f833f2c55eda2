/*
 * Stores a Revit Hermite spline as a serializable periodic flag plus its control points, and
 * rebuilds a Revit spline from them. Only the control points and periodicity are kept.
 * GetHermiteSpline recreates the curve through the application's creation API from those values
 * alone.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class PelreLiaHermiteSpline
    {
        
        public bool IsPeriodic;
        public List<PelreLiaCutPoint> ControlPoints;

        #region Constructors

        public PelreLiaHermiteSpline() { }

        /// <summary>
        /// A null spline or a null control-point list leaves ControlPoints null and IsPeriodic
        /// false.
        /// </summary>
        public PelreLiaHermiteSpline(Autodesk.Revit.DB.HermiteSpline hermiteSpline)
        {
            if (hermiteSpline != null && hermiteSpline.ControlPoints != null)
            {
                IsPeriodic = hermiteSpline.IsPeriodic;
                ControlPoints = new List<PelreLiaCutPoint>();
                foreach (XYZ xyz in hermiteSpline.ControlPoints)
                {
                    ControlPoints.Add(new PelreLiaCutPoint(xyz));
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns null when ControlPoints is null; otherwise it returns one XYZ per stored point,
        /// in the same order.
        /// </summary>
        private  IList<XYZ> GetXYZArray() {
            IList<XYZ>  ret = null;

            if (ControlPoints != null)
            {
                ret = new List<XYZ>();
                foreach (PelreLiaCutPoint cutPoint in ControlPoints)
	            {
		            ret.Add(new XYZ(cutPoint.X, cutPoint.Y, cutPoint.Z));
	            }
            }

            
            return ret;
        }

        /// <summary>
        /// Uses the application's Create object, reached through commandData, to build the spline
        /// from the stored points.
        /// </summary>
        public  HermiteSpline GetHermiteSpline(ExternalCommandData commandData)
        {
            IList<XYZ> xYZArray = GetXYZArray();
            return commandData.Application.Application.Create.NewHermiteSpline(xYZArray, IsPeriodic);
        }
    }
}
