/*
 * Reads dimensions from Revit family instances and structural framing. Opening width and height
 * are tried as built-in parameters on the instance, then on its type, then through lists of
 * parameter names. Beam section sizes are read and written through the fixed names h/d/H/D and
 * b/bf, first on the element and then on its ElementType. The Transformed getters swap B and H
 * depending on structural usage and rotation. The remaining helpers return a beam's location curve
 * and the angle between two beams.
 */
#region Namespaces
using System;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.InsertBeam
{
    public static class Util
    {
        /// <summary>
        /// Width and Height keep whatever the caller passed in unless a parameter is found. The
        /// instance is tried first, then the symbol when the value is within 0.001 of zero, and
        /// last the name lists. Because oParameter is overwritten by the symbol lookup, the
        /// name-based fallback runs whenever the last lookup performed found no parameter. For
        /// example, an instance width of 0 with no symbol parameter ends with the value from
        /// GetWidthByName.
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance oFamilyInstance, ref double Width, ref double Height)
        {
            Parameter oParameter = oFamilyInstance.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
            Parameter oParameter2 = oFamilyInstance.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
            if (oParameter != null && oParameter.StorageType == StorageType.Double)
            {
                Width = oParameter.AsDouble();
            }
            if (oParameter2 != null && oParameter2.StorageType == StorageType.Double)
            {
                Height = oParameter2.AsDouble();
            }

            // The symbol lookup is skipped when the instance value is non-zero. It is also skipped
            // when no instance parameter exists but the caller's incoming value is already
            // non-zero. In that second case oParameter is still null, so the name list below
            // replaces the incoming value anyway.
            if (oFamilyInstance.Symbol != null)
            {
                if (Math.Abs(Width) < 0.001)
                {
                    oParameter = oFamilyInstance.Symbol.get_Parameter(BuiltInParameter.GENERIC_WIDTH);
                    if (oParameter != null && oParameter.StorageType == StorageType.Double)
                    {
                        Width = oParameter.AsDouble();
                    }
                }
                if (Math.Abs(Height) < 0.001)
                {
                    oParameter2 = oFamilyInstance.Symbol.get_Parameter(BuiltInParameter.GENERIC_HEIGHT);
                    if (oParameter2 != null && oParameter2.StorageType == StorageType.Double)
                    {
                        Height = oParameter2.AsDouble();
                    }
                }
            }
            // Only the lookup result is tested here, not the value. A GENERIC_WIDTH that exists
            // but is not stored as Double leaves oParameter non-null, so the name list is not
            // tried.
            if (oParameter == null)
            {
                Width = GetWidthByName(oFamilyInstance);
            }
            if (oParameter2 == null)
            {
                Height = GetHeightByName(oFamilyInstance);
            }
        }


        /// <summary>
        /// Tries each semicolon-separated name from the mlWidth resource, first on the instance and
        /// then on its symbol. The first Double-typed parameter wins, and 0 means none matched.
        /// oFamilyInstance.Symbol is not null-checked here.
        /// </summary>
        public static double GetWidthByName(FamilyInstance oFamilyInstance)
        {
            foreach (String sParName in Properties.Resources.mlWidth.Split(';'))
            {
                Parameter oParameter = oFamilyInstance.get_Parameter(sParName);
                if (oParameter != null && oParameter.StorageType == StorageType.Double)
                {
                    return oParameter.AsDouble();
                }
            }
            // The name list is split a second time so that every instance name is tried before any
            // symbol name.
            foreach (String sParName in Properties.Resources.mlWidth.Split(';'))
            {
                Parameter oParameter = oFamilyInstance.Symbol.get_Parameter(sParName);
                if (oParameter != null && oParameter.StorageType == StorageType.Double)
                {
                    return oParameter.AsDouble();
                }
            }
            return 0;
        }
        /// <summary>
        /// Same two-pass lookup as GetWidthByName, using the mlHeight resource list.
        /// </summary>
        public static double GetHeightByName(FamilyInstance oFamilyInstance)
        {
            foreach (String sParName in Properties.Resources.mlHeight.Split(';'))
            {
                Parameter oParameter = oFamilyInstance.get_Parameter(sParName);
                if (oParameter != null && oParameter.StorageType == StorageType.Double)
                {
                    return oParameter.AsDouble();
                }
            }
            foreach (String sParName in Properties.Resources.mlHeight.Split(';'))
            {
                Parameter oParameter = oFamilyInstance.Symbol.get_Parameter(sParName);
                if (oParameter != null && oParameter.StorageType == StorageType.Double)
                {
                    return oParameter.AsDouble();
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns the first parameter found in the order h, d, H, D on the element, and then in
        /// the same order on its ElementType. The storage type is not checked. Any exception, and a
        /// null element, give 0, which cannot be told apart from a real zero height.
        /// </summary>
        public static double GetBeamH(Element oBeam)
        {
            try
            {
                Parameter oParameter = null;
                if (oBeam != null)
                {
                    oParameter = oBeam.get_Parameter("h");
                    if (oParameter != null)
                    {
                        return oParameter.AsDouble();
                    }
                    oParameter = oBeam.get_Parameter("d");
                    if (oParameter != null)
                    {
                        return oParameter.AsDouble();
                    }
                    oParameter = oBeam.get_Parameter("H");
                    if (oParameter != null)
                    {
                        return oParameter.AsDouble();
                    }
                    oParameter = oBeam.get_Parameter("D");
                    if (oParameter != null)
                    {
                        return oParameter.AsDouble();
                    }
                    //from ElementType
                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oParameter = oElementType.get_Parameter("h");
                        if (oParameter != null)
                        {
                            return oParameter.AsDouble();
                        }
                        oParameter = oElementType.get_Parameter("d");
                        if (oParameter != null)
                        {
                            return oParameter.AsDouble();
                        }
                        oParameter = oElementType.get_Parameter("H");
                        if (oParameter != null)
                        {
                            return oParameter.AsDouble();
                        }
                        oParameter = oElementType.get_Parameter("D");
                        if (oParameter != null)
                        {
                            return oParameter.AsDouble();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return 0;
        }
        /// <summary>
        /// Writes valueAPI to the first parameter found in the same order GetBeamH reads, so a get
        /// followed by a set touches the same parameter. When the match is on the ElementType, the
        /// type is changed rather than the single element. Exceptions, such as a read-only
        /// parameter, are swallowed silently.
        /// </summary>
        public static void SetBeamH(Element oBeam, double valueAPI)
        {
            try
            {
                Parameter oParameter = null;
                if (oBeam != null)
                {
                    oParameter = oBeam.get_Parameter("h");
                    if (oParameter != null)                    
                    {
                        oParameter.Set(valueAPI);
                        return;
                    }
                    oParameter = oBeam.get_Parameter("d");
                    if (oParameter != null)
                    {
                        oParameter.Set(valueAPI);
                        return;
                    }
                    oParameter = oBeam.get_Parameter("H");
                    if (oParameter != null)
                    {
                        oParameter.Set(valueAPI);
                        return;
                    }
                    oParameter = oBeam.get_Parameter("D");
                    if (oParameter != null)
                    {
                        oParameter.Set(valueAPI);
                        return;
                    }
                    //from ElementType
                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oParameter = oElementType.get_Parameter("h");
                        if (oParameter != null)
                        {
                            oParameter.Set(valueAPI);
                            return;
                        }
                        oParameter = oElementType.get_Parameter("d");
                        if (oParameter != null)
                        {
                            oParameter.Set(valueAPI);
                            return;
                        }
                        oParameter = oElementType.get_Parameter("H");
                        if (oParameter != null)
                        {
                            oParameter.Set(valueAPI);
                            return;
                        }
                        oParameter = oElementType.get_Parameter("D");
                        if (oParameter != null)
                        {
                            oParameter.Set(valueAPI);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Returns the b dimension when GetBeamTransformedWay is true and the h dimension
        /// otherwise, so callers get the width as the beam is actually oriented.
        /// </summary>
        public static double GetBeamBTransformed(Element oBeam)
        {
            double dRet = 0;
            bool isTransformedWay = GetBeamTransformedWay(oBeam);
            try
            {
                if (isTransformedWay)
                {
                    dRet = GetBeamB(oBeam);
                }
                else
                {
                    dRet = GetBeamH(oBeam);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetBeamBTransformed(Autodesk.Revit.DB.Element oBeam) ", ex);
            }
            return dRet;
        }
        /// <summary>
        /// Mirror of GetBeamBTransformed: it gives h when the orientation test is true and b when
        /// it is false.
        /// </summary>
        public static double GetBeamHTransformed(Element oBeam)
        {
            double dRet = 0;
            bool isTransformedWay = GetBeamTransformedWay(oBeam);
            try
            {
                if (isTransformedWay)
                {
                    dRet = GetBeamH(oBeam);
                }
                else
                {
                    dRet = GetBeamB(oBeam);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetBeamHTransformed(Autodesk.Revit.DB.Element oBeam) ", ex);
            }
            return dRet;
        }
        /// <summary>
        /// Starts from true and flips once for each condition that holds, so a brace that is also
        /// rotated flips twice and ends true again. If reading the angle throws, any flip already
        /// made for the structural usage is kept.
        /// </summary>
        private static bool GetBeamTransformedWay(Element oBeam)
        {
            bool isTransformedWay = true;
            try
            {
                FamilyInstance beam = oBeam as FamilyInstance;
                if (beam != null)
                {
                    if (beam.StructuralUsage == StructuralInstanceUsage.Brace || beam.StructuralUsage == StructuralInstanceUsage.HorizontalBracing)
                    {
                        isTransformedWay = !isTransformedWay;
                    }

                    // The direct cast needs GetParameterValue to return a boxed double. Any other
                    // result throws, and the catch below handles it.
                    double rotationAngle = (double)ElementInfoCS.GetParameterValue(beam, BuiltInParameter.ROTATE_DOUBLE_ROUND_TO_ONE_DEGREE_PARAM);
                    // Math.PI/12 is 15 degrees. An angle within 15 degrees of 0 or of π keeps the
                    // orientation. For example, π/2 (90 degrees) is outside both ranges and flips
                    // it. A negative angle near −π is outside both tests as well.
                    if (!(Math.Abs(rotationAngle) <= Math.PI/12) && !(Math.Abs(Math.PI - rotationAngle) <= Math.PI/12))
                    {
                        isTransformedWay = !isTransformedWay;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetBeamTransformedWay(Autodesk.Revit.DB.Element oBeam) ", ex);
            }
            return isTransformedWay;
        }
        /// <summary>
        /// Reads b, then bf, first on the element and then on its ElementType. It returns 0 when
        /// nothing is found, when the element is null or when an exception occurs.
        /// </summary>
        public static double GetBeamB(Element oBeam)
        {
            try
            {
                Parameter oParameter = null;
                if (oBeam != null)
                {
                    oParameter = oBeam.get_Parameter("b");
                    if (oParameter != null)
                    {
                        return oParameter.AsDouble();
                    }
                    oParameter = oBeam.get_Parameter("bf");
                    if (oParameter != null)
                    {
                        return oParameter.AsDouble();
                    }
                    //from ElementType
                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oParameter = oElementType.get_Parameter("b");
                        if (oParameter != null)
                        {
                            return oParameter.AsDouble();
                        }
                        oParameter = oElementType.get_Parameter("bf");
                        if (oParameter != null)
                        {
                            return oParameter.AsDouble();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return 0;
        }
        /// <summary>
        /// Writes to the first of b or bf found on the element and falls back to its ElementType.
        /// Failures are swallowed, just as in SetBeamH.
        /// </summary>
        public static void SetBeamB(Element oBeam, double valueAPI)
        {
            try
            {
                Parameter oParameter = null;
                if (oBeam != null)
                {
                    oParameter = oBeam.get_Parameter("b");
                    if (oParameter != null)
                    {
                        oParameter.Set(valueAPI);
                        return;
                    }
                    oParameter = oBeam.get_Parameter("bf");
                    if (oParameter != null)
                    {
                        oParameter.Set(valueAPI);
                        return;
                    }
                    //from ElementType
                    ElementType oElementType = ElementUtil.GetObjectType(oBeam);
                    if (oElementType != null)
                    {
                        oParameter = oElementType.get_Parameter("b");
                        if (oParameter != null)
                        {
                            oParameter.Set(valueAPI);
                            return;
                        }
                        oParameter = oElementType.get_Parameter("bf");
                        if (oParameter != null)
                        {
                            oParameter.Set(valueAPI);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// The angle comes from MyGeometry.CurveAngle on the two location curves, so both instances
        /// must be curve-based.
        /// </summary>
        public static double Angle(FamilyInstance oBeam1, FamilyInstance oBeam2)
        {
            Curve oCurve1 = Location(oBeam1);
            Curve oCurve2 = Location(oBeam2);
            return MyGeometry.CurveAngle(oCurve1, oCurve2);
        }
        /// <summary>
        /// For an instance placed by a point, lc is null and reading Curve throws a
        /// NullReferenceException.
        /// </summary>
        public static Curve Location(FamilyInstance oBeam)
        {
            LocationCurve lc = oBeam.Location as LocationCurve;
            return lc.Curve;
        }
    }
}
