/*
 * Records data from Revit openings and family instances so it can be applied again later.
 * FamilyInstanceInformation keeps a point location, the facing and hand directions, the flip flags
 * and every writable parameter, and RestoreParameters writes those parameters onto a given
 * instance. SystemOpeningInformation does the same for a rectangular system Opening, taking its
 * outline from the boundary rectangle. OpeningInformation adds a bounding-box outline to the
 * family-instance data. ProfileOpeningInformation only holds an outline and profile curves that
 * the caller supplies. All capturing happens in constructors, so the objects reflect the element
 * at the moment of construction.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
   public class FamilyInstanceInformation
   {
       #region  Fields

       /// <summary>
       /// Written by SaveParameters and read by RestoreParameters, in the order fi.Parameters
       /// enumerated at capture.
       /// </summary>
       private List<ParameterInformation>           parameters;

       #endregion

       #region  Properties

       public XYZ                                 Location;
       public XYZ                                 FacingOrientation;
       public XYZ                                 HandOrientation;
       public FamilySymbol                        familySymbol;
       public bool                                FacingFlipped;
       public bool                                HandFlipped;

       #endregion

       #region  Constructor

       /// <summary>
       /// Needs an instance placed by a point: for any other Location the as-cast yields null and
       /// reading Point throws.
       /// </summary>
       public FamilyInstanceInformation(FamilyInstance fi)
       {
           var lPoint = fi.Location as LocationPoint;

           this.Location = lPoint.Point;
           this.familySymbol = fi.Symbol;
           this.FacingOrientation = fi.FacingOrientation;
           this.HandOrientation = fi.HandOrientation;
           this.FacingFlipped = fi.FacingFlipped;
           this.HandFlipped = fi.HandFlipped;

           this.SaveParameters(fi);
       }

       public FamilyInstanceInformation(Opening systemOpening)
       {
       }
       #endregion

       #region  Methods

       /// <summary>
       /// Read-only parameters are skipped because they could not be written back on restore.
       /// </summary>
       private void SaveParameters(FamilyInstance fi)
       {
           this.parameters = new List<ParameterInformation>();
           foreach (Autodesk.Revit.DB.Parameter param in fi.Parameters)
           {
               if (param.IsReadOnly == false)
               {
                   var pInfo = new ParameterInformation(param);
                   this.parameters.Add(pInfo);
               }
           }
       }

       /// <summary>
       /// Applies every captured value to fi, which need not be the element it was read from.
       /// </summary>
       public void RestoreParameters(FamilyInstance fi)
       {
           foreach (var pInfo in this.parameters)
           {
               pInfo.RestoreParameter(fi, true);
           }
       }

       #endregion

   }
    /// <summary>
    /// Captures data only for openings with a rectangular boundary. For any other opening, Min,
    /// Max, OpeningOutline and Parameters all stay null.
    /// </summary>
    public class SystemOpeningInformation
    {
        #region  Fields

        Outline                             _openingOutline;
        private XYZ _min;
        private XYZ _max;
        private List<ParameterInformation>  _parameters;

        #endregion

        #region  Properties

        public Outline OpeningOutline
        {
            get { return _openingOutline; }
            set { _openingOutline = value; }
        }

        public List<ParameterInformation> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public XYZ Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public XYZ Max
        {
            get { return _max; }
            set { _max = value; }
        }

        #endregion

        #region  Constructor


        /// <summary>
        /// Centre of the outline box, e.g. minimum (0,0,0) and maximum (4,2,6) give (2,1,3). Throws
        /// if OpeningOutline is null.
        /// </summary>
        public XYZ GetMiddlePointOfOutline()
        {
            return (OpeningOutline.MinimumPoint + OpeningOutline.MaximumPoint)/2;
        }

        public SystemOpeningInformation(Opening opening)
        {
            if (opening.IsRectBoundary)
            {
                var points = opening.BoundaryRect;
                // BoundaryRect is read as two corners, index 0 taken as Min and index 1 as Max.
                Min = opening.BoundaryRect[0];
                Max = opening.BoundaryRect[1];
                _openingOutline = new Outline(Min, Max);
                this.SaveParameters(opening);
            }
        }
       #endregion

        #region  Methods

       /// <summary>
       /// Unlike GetMiddlePointOfOutline, this adds to _min half of the Max-minus-Min diagonal
       /// after that diagonal has passed through MyGeometry.GetXYZWithZ with 0.
       /// </summary>
       public XYZ VirtualLocationPoint()
       {
           var sum = this._max.Subtract(this._min);

           var halfOfVector = MyGeometry.GetXYZWithZ(sum, 0);

           return _min + halfOfVector.Divide(2);
       }

       private void SaveParameters(Opening fi)
       {
           this._parameters = new List<ParameterInformation>();
           foreach (Parameter param in fi.Parameters)
           {
               if (param.IsReadOnly == false)
               {
                   var pInfo = new ParameterInformation(param);
                   this._parameters.Add(pInfo);
               }
           }
       }

       /// <summary>
       /// Uses the RestoreParameter overload without the extra flag that the family-instance
       /// restore passes.
       /// </summary>
       public void RestoreParameters(Opening fi)
       {
           foreach (var pInfo in this._parameters)
           {
               pInfo.RestoreParameter(fi);
           }
       }

       #endregion
    }

   /// <summary>
   /// Family-instance data plus an outline taken from the element's bounding box.
   /// </summary>
   public class OpeningInformation : FamilyInstanceInformation
   {
        #region  Fields

        Outline                             _openingOutline;

        #endregion

        #region  Properties

        public Outline OpeningOutline
        {
            get { return _openingOutline; }
            set { _openingOutline = value; }
        }

        #endregion

        #region  Constructor
       
        public XYZ GetMiddlePointOfOutline()
        {
            return (OpeningOutline.MinimumPoint + OpeningOutline.MaximumPoint)/2;
        }
        public OpeningInformation(FamilyInstance fi)
            : base(fi)
        {
            // Passing null asks for the model box rather than a view-specific one. If Revit
            // returns no box, OpeningOutline stays null.
            BoundingBoxXYZ boundingBox = fi.get_BoundingBox(null);
         
            if (boundingBox != null)
         {
               _openingOutline = new Outline(boundingBox.Min, boundingBox.Max);
             
            }
        }
       #endregion
    }

    /// <summary>
    /// Pure holder: nothing is computed from the element here. The constructor's profileEdges
    /// argument is stored in ProfileCurves, and ProfileEdges is set only through its property.
    /// </summary>
    public class ProfileOpeningInformation
    {

        #region  Fields

        Outline _openingOutline;
        EdgeArray _profileEdges;
        CurveArray _profileCurves;

        #endregion

        #region  Properties

        public EdgeArray ProfileEdges
        {
            get { return _profileEdges; }
            set { _profileEdges = value; }
        }

        public CurveArray ProfileCurves
        {
            get { return _profileCurves; }
            set { _profileCurves = value; }
        }

        public Outline OpeningOutline
        {
            get { return _openingOutline; }
            set { _openingOutline = value; }
        }

        #endregion

        #region  Constructor

        public XYZ GetMiddlePointOfOutline()
        {
            return (OpeningOutline.MinimumPoint + OpeningOutline.MaximumPoint) / 2;
        }

        public ProfileOpeningInformation(Outline profileOpeningOutline, CurveArray profileEdges)
        {
            _openingOutline = profileOpeningOutline;
            _profileCurves = profileEdges;
        }
        #endregion
    }
}
