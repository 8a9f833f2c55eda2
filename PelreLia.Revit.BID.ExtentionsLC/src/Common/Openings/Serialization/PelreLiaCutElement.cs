/*
 * Holds a serializable description of a cut or opening element as public fields: ids, lock flags,
 * offsets, geometry, category, material, dimensions and parameters. The Init methods fill these
 * fields from Revit objects. They reduce edges to start and end coordinates, copy names and ids
 * from elements, and choose which insert dimension comes first by shape.
 * RecalculatePointsForSharedCoordinatesAndMove converts a point in place through shared
 * coordinates and then an offset. Most Init methods replace their field with a new object before
 * filling it, and several swallow any exception, which leaves that field partly filled.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Xml.Serialization;

using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class PelreLiaCutElement
    {
        /// <summary>
        /// Element id as an integer; GetCategory turns it into an ElementId to look up the element.
        /// </summary>
        public int Id;
        public string uId;
        public bool LockCutOffset;
        public bool LockOpeningShape;
        public bool ShapeLock;
        public double Offset;
        public double InsulationThickness;
        public string InsulationType;
        public bool FaceObject;
        public string LinkedFileName;

        public CORvtCutLine LocationLine;
        public PelreLiaCutPoint CutPoint;
        /// <summary>
        /// Filled only by the InitEages overloads, with one entry per edge holding its two endpoint
        /// coordinates.
        /// </summary>
        public List<CORvtCutLine> Eages;
        public PelreLiaOpeningCategory Category;

        public CORvtCutElementForm ElementForm;
        public CORvtCutElementForm CurrentElementForm;

        public PelreLiaOpeningMaterial Material;
        public PelreLiaOpeningDimentions Dimentions;
        public PelreLiaOpeningDimentions InsertedDimentions;
        public PelreLiaOpeningObjectType ObjectType;
        public string CutCategoryName;

        public List<CORvtSelectedGroupParameters> Parameters;
        public List<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ParameterInfo> ExportParameters;
        public PelreLiaCutPoint InsertPoint;
        public PelreLiaCutPoint CalculatedInsertPoint;

        public int originalHostId;
        public double LevelElementElevetion;
        public string LevelName;


        public PelreLiaHermiteSpline HermiteSpline;
       
        #region Constructors

        public PelreLiaCutElement() { }

        public PelreLiaCutElement(int id)
        {
            this.Id = id;
        }

        #endregion

        /// <summary>
        /// Returns null when the lookup finds no element or the element has no category.
        /// </summary>
        public Autodesk.Revit.DB.Category GetCategory(Autodesk.Revit.DB.Document document)
        {
            ElementId oId = new ElementId(Id);
            Autodesk.Revit.DB.Element hostElement = ElementInfoCS.GetElement(document, oId);
            if (hostElement != null && hostElement.Category != null)
            {
                return hostElement.Category;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds Eages from the edges in untransformed coordinates. Evaluate(0) and Evaluate(1)
        /// give the normalized start and end of each edge, so a curved edge is kept only as the
        /// chord between its ends. A null or empty array yields an empty list; an exception stops
        /// the filling and keeps the entries added so far.
        /// </summary>
        public void InitEages(Autodesk.Revit.DB.EdgeArray edgeArray)
        {
            try
            {
                this.Eages = new List<CORvtCutLine>();
                if (edgeArray != null && edgeArray.Size > 0)
                {
                    foreach (Autodesk.Revit.DB.Edge e in edgeArray)
                    {
                        CORvtCutLine curLine = new CORvtCutLine();
                        XYZ p0 = e.Evaluate(0);
                        XYZ p1 = e.Evaluate(1);
                        curLine.X0 = p0.X;
                        curLine.Y0 = p0.Y;
                        curLine.Z0 = p0.Z;
                        curLine.X1 = p1.X;
                        curLine.Y1 = p1.Y;
                        curLine.Z1 = p1.Z;
                        this.Eages.Add(curLine);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Works like the plain overload, but each endpoint is first mapped back through the
        /// inverse of trLinked and then through trInversed. Either step is skipped when its
        /// transform is null. The order matters because transforms do not in general commute.
        /// </summary>
        public void InitEages(Autodesk.Revit.DB.EdgeArray edgeArray, XYZ additionCoordinates, Document linkedDocument, CalculateCoordinates calculateCoordinates, Transform trLinked, Transform trInversed)
        {
            try
            {
                this.Eages = new List<CORvtCutLine>();
                if (edgeArray != null && edgeArray.Size > 0)
                {
                    foreach (Autodesk.Revit.DB.Edge e in edgeArray)
                    {
                        CORvtCutLine curLine = new CORvtCutLine();
                        XYZ p0 = e.Evaluate(0);
                        XYZ p1 = e.Evaluate(1);


                        if (trLinked != null)
                        {
                            p0 = trLinked.Inverse.OfPoint(p0);
                            p1 = trLinked.Inverse.OfPoint(p1);
                        }
                        if (trInversed != null)
                        {
                            p0 = trInversed.OfPoint(p0);
                            p1 = trInversed.OfPoint(p1);
                        }

                        curLine.X0 = p0.X;
                        curLine.Y0 = p0.Y;
                        curLine.Z0 = p0.Z;
                        curLine.X1 = p1.X;
                        curLine.Y1 = p1.Y;
                        curLine.Z1 = p1.Z;
                        this.Eages.Add(curLine);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Stores endpoints 0 and 1 of each line as returned by MyGeometry.GetEndPoint, with no
        /// transform.
        /// </summary>
        public void InitEages(List<Line> eadgeLines)
        {
            try
            {
                this.Eages = new List<CORvtCutLine>();
                if (eadgeLines != null && eadgeLines.Count > 0)
                {
                    foreach (Line e in eadgeLines)
                    {
                        CORvtCutLine curLine = new CORvtCutLine();

                        XYZ p0 = MyGeometry.GetEndPoint(e, 0); ;
                        XYZ p1 = MyGeometry.GetEndPoint(e, 1);

                        curLine.X0 = p0.X;
                        curLine.Y0 = p0.Y;
                        curLine.Z0 = p0.Z;
                        curLine.X1 = p1.X;
                        curLine.Y1 = p1.Y;
                        curLine.Z1 = p1.Z;
                        this.Eages.Add(curLine);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Line version of the transforming EdgeArray overload: it applies the inverse of trLinked
        /// first, then trInversed, each only when it is not null.
        /// </summary>
        public void InitEages(List<Line> eadgeLines, XYZ additionCoordinates, Document linkedDocument, CalculateCoordinates calculateCoordinates, Transform trLinked, Transform trInversed)
        {
            try
            {
                this.Eages = new List<CORvtCutLine>();
                if (eadgeLines != null && eadgeLines.Count > 0)
                {
                    foreach (Line e in eadgeLines)
                    {
                        CORvtCutLine curLine = new CORvtCutLine();

                        XYZ p0 = MyGeometry.GetEndPoint(e, 0); ;
                        XYZ p1 = MyGeometry.GetEndPoint(e, 1);

                        if (trLinked != null)
                        {
                            p0 = trLinked.Inverse.OfPoint(p0);
                            p1 = trLinked.Inverse.OfPoint(p1);
                        }
                        if (trInversed != null)
                        {
                            p0 = trInversed.OfPoint(p0);
                            p1 = trInversed.OfPoint(p1);

                        }

                        curLine.X0 = p0.X;
                        curLine.Y0 = p0.Y;
                        curLine.Z0 = p0.Z;
                        curLine.X1 = p1.X;
                        curLine.Y1 = p1.Y;
                        curLine.Z1 = p1.Z;
                        this.Eages.Add(curLine);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Each conversion sits in its own try block. A failure or a null result keeps the previous
        /// value of point, and the next step still runs.
        /// </summary>
        public void RecalculatePointsForSharedCoordinatesAndMove(ref XYZ point, XYZ additionCoordinates, Document linkedDocument, CalculateCoordinates calculateCoordinates)
        {
            XYZ pRev = null;
            try
            {
                pRev = calculateCoordinates.CalculateSharedCoordinates(point, false);
                if (pRev != null)
                {
                    point = pRev;
                }
            }
            catch { }

            try
            {
                pRev = null;
                if (linkedDocument != null)
                {
                    // Runs only when a linked document is given, and starts from the result of the
                    // first conversion.
                    pRev = calculateCoordinates.CalculateSharedCoordinates(point, linkedDocument, 0, true);
                    if (pRev != null)
                    {
                        point = pRev;
                    }
                }

            }
            catch { }

            // The offset is subtracted last: point (10, 5, 0) with additionCoordinates (2, 1, 0)
            // ends as (8, 4, 0).
            if (additionCoordinates != null)
            {
                point = new XYZ(point.X - additionCoordinates.X, point.Y - additionCoordinates.Y, point.Z - additionCoordinates.Z);
            }
        }

        public void InitMaterial(string name)
        {
            this.Material = new PelreLiaOpeningMaterial();
            this.Material.Name = name;
        }

        /// <summary>
        /// A null element leaves any existing Material untouched; otherwise the name, integer id
        /// and UniqueId are copied.
        /// </summary>
        public void InitMaterial(Element element)
        {
            if (element != null)
            {
                this.Material = new PelreLiaOpeningMaterial();
                this.Material.Name = element.Name;
                this.Material.Id = element.Id.IntegerValue;
                this.Material.uId = element.UniqueId;
            }
        }

        /// <summary>
        /// Follows the same pattern as InitMaterial(Element): a null input keeps the current
        /// ObjectType.
        /// </summary>
        public void InitObjectType(Autodesk.Revit.DB.Element element)
        {
            if (element != null)
            {
                this.ObjectType = new PelreLiaOpeningObjectType();
                this.ObjectType.Name = element.Name;
                this.ObjectType.Id = element.Id.IntegerValue;
                this.ObjectType.uId = element.UniqueId;
            }
        }

        public void InitCategory(int id, string name)
        {
            this.Category = new PelreLiaOpeningCategory();
            this.Category.Id = id;
            this.Category.Name = name;
        }

        /// <summary>
        /// Each argument must have a value. Calling .Value on a null one throws
        /// InvalidOperationException after Dimentions has already been replaced, which leaves the
        /// new object partly set.
        /// </summary>
        public void InitDimentions(double? dim1, double? dim2, double? thickness)
        {
            this.Dimentions = new PelreLiaOpeningDimentions();
            this.Dimentions.Dim1 = dim1.Value;
            this.Dimentions.Dim2 = dim2.Value;
            this.Dimentions.Thickness = thickness.Value;
        }

        /// <summary>
        /// Always resets Parameters, then copies the name, value and built-in parameter of each
        /// non-null entry into new objects. Reassigning fields on the caller's entries later does
        /// not affect this list.
        /// </summary>
        public void InitSelectedParameters(List<CORvtSelectedGroupParameters> parameters)
        {
            this.Parameters = new List<CORvtSelectedGroupParameters>();
            if (parameters != null && parameters.Count > 0)
            {
                foreach (var par in parameters)
                {
                    if (par != null)
                    {
                        CORvtSelectedGroupParameters newPar = new CORvtSelectedGroupParameters();
                        newPar.ParameterName = par.ParameterName;
                        newPar.ParameterValue = par.ParameterValue;
                        newPar.oBuiltInParameter = par.oBuiltInParameter;
                        this.Parameters.Add(newPar);
                    }
                }
            }
        }

        /// <summary>
        /// Round shapes store Dimention0 as Dim1 and Dimention1 as Dim2; any other shape swaps
        /// them. Thickness is always 0, and any exception, such as one from a null
        /// insertElementData, is swallowed.
        /// </summary>
        public void InitDimentions(InsertElementData insertElementData)
        {
            try
            {
                if (insertElementData.Shape == Shape.Round)
                {
                    this.InitDimentions(insertElementData.Dimention0, insertElementData.Dimention1, 0);
                }
                else
                {
                    this.InitDimentions(insertElementData.Dimention1, insertElementData.Dimention0, 0);
                }
            }
            catch { }
        }
    }
}
