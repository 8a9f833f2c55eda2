/*
 * Builds three section views (front, side and top) around each element in a set, names and scales
 * them, hides every other model element in them, and puts each group of three views on its own
 * sheet with the chosen title block. The setters hold the settings, and the five-argument
 * constructor sets them and then runs the whole pipeline at once. CommandData has to be set before
 * any view is created, because it supplies the document that every creation call writes to. The
 * three view builders follow one pattern: find a facing direction, size a local box from the
 * world-aligned bounding box, centre it on the element's location and orient it with a transform.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public class BluePrintCreator
    {
        HashSet<ElementInfoCS> _elements;
        ExternalCommandData _commandData;

        Document _document;
        UIDocument _uidoc;
        Autodesk.Revit.Creation.Application _appCreation;

        /// <summary>
        /// Stays null until CreateViewSection runs; after that it holds one BluePrint per element,
        /// in the set's iteration order.
        /// </summary>
        List<BluePrint> _bluePrints = null;

        FamilySymbol _titleBlock;

        View _template = null;

        /// <summary>
        /// Used twice: as the scale given to each new view, and as the divisor that turns crop-box
        /// model sizes into sheet sizes in CreateSheets.
        /// </summary>
        int _scale;

        string _sheetName;

        public List<BluePrint> BluePrints
        {
            get { return _bluePrints; }
        }

        public string SheetName { set { _sheetName = value; } }

        public int Scale { set { _scale = value; } }

        public HashSet<ElementInfoCS> Elements { get { return _elements; } set { _elements = value; } }

        public FamilySymbol TitleBlock { set { _titleBlock = value; } }

        public ExternalCommandData CommandData
        {
            // A non-null value sets the document, a UIDocument wrapper and the creation
            // application from the active UI document; a null value leaves the earlier ones in
            // place.
            set
            {
                _commandData = value;
                if (value != null)
                {
                    _document = _commandData.Application.ActiveUIDocument.Document;
                    _uidoc = new UIDocument(_document);
                    _appCreation = _document.Application.Create;
                }
            }
        }

        #region Constructors

        public BluePrintCreator() { }

        public BluePrintCreator(HashSet<ElementInfoCS> elements, ExternalCommandData commandData, FamilySymbol titleBlock, int scale, string sheetName)
        {
            // CommandData is assigned before CreateViewSection runs, because view creation writes
            // to _document. The SubTransaction in GetTopView needs a Transaction that the caller
            // has already opened.
            this.Elements         = elements;
            this.CommandData      = commandData;
            this.TitleBlock       = titleBlock;
            this.SheetName        = sheetName;
            this._scale          = scale;

            CreateViewSection(elements);
        }

        #endregion

        #region MainMethods

        /// <summary>
        /// For each element it creates the front, side and top views in that order and then hides
        /// all other elements in them. A view that comes back null is still wrapped in its
        /// BluePrint. An empty set gives an empty list and no sheets.
        /// </summary>
        private void CreateViewSection(HashSet<ElementInfoCS> elements)
        {
            _bluePrints = new List<BluePrint>();

            foreach (var info in elements)
            {
                Element element = info.Element;

                ViewSection viewF = GetFrontView(element);

                if (viewF != null)
                {
                    // The element id makes the view names differ between elements in one run.
                    viewF.Name = "Front - " + element.Id.IntegerValue;
                    viewF.Scale = _scale;
                }

                ViewSection viewR = GetSideView(element);

                if (viewR != null)
                {
                    viewR.Name = "Side - " + element.Id.IntegerValue;
                    viewR.Scale = _scale;
                }

                ViewSection viewT = GetTopView(element);

                if (viewT != null)
                {
                    viewT.Name = "Top - " + element.Id.IntegerValue;
                    viewT.Scale = _scale;
                }

                BluePrint bp = new BluePrint(viewF, viewR, viewT);

                _bluePrints.Add(bp);

                HideElementsInView(element, bp);
            }

            if (_bluePrints.Count > 0)
            {
                CreateSheets(_bluePrints);
            }
        }

        /// <summary>
        /// Makes a floor plan named like the top section, cropped to the element's world bounding
        /// box, at fine detail level.
        /// </summary>
        private ViewPlan CreateTopViewPlan(Element elem)
        {
            string viewname = "Top - " + elem.Id.IntegerValue;
            Level elemLevel = ElementInfoCS.GetLevel(elem);
            ViewPlan vp = _document.Create.NewViewPlan(viewname, elem.Level, ViewPlanType.FloorPlan);

            vp.CropBox = elem.get_BoundingBox(null);
            vp.CropBoxActive = true;
            vp.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).Set((int)ViewDetailLevel.Fine);
            vp.Name = viewname;
            vp.ViewName = viewname;
            return vp;
        }

        /// <summary>
        /// The facing direction comes from FacingOrientation for a family instance or Orientation
        /// for a wall, and is otherwise null. The local box uses the world X, Y and Z extents as
        /// half-sizes around its own origin.
        /// </summary>
        private ViewSection GetTopView(Element elem)
        {
            FamilyInstance fInstance = elem as FamilyInstance;
            XYZ facingDir = null;

            if (fInstance != null)
            {
                facingDir = fInstance.FacingOrientation;
            }

            if (elem is Wall)
            {
                var wall = elem as Wall;
                facingDir = wall.Orientation;
            }

            BoundingBoxXYZ bbox = elem.get_BoundingBox(null);
            double sizeX = bbox.Max.X - bbox.Min.X;
            double sizeZ = bbox.Max.Z - bbox.Min.Z;
            double sizeY = bbox.Max.Y - bbox.Min.Y;

            XYZ minPoint = new XYZ(-sizeX / 2, -sizeY / 2, -sizeZ / 2);
            XYZ maxPoint = new XYZ(sizeX / 2, sizeY / 2, sizeZ / 2);        

            BoundingBoxXYZ localBBox = new BoundingBoxXYZ();
            localBBox.Enabled = true;
            localBBox.Max = maxPoint;
            localBBox.Min = minPoint;
            Transform newTransf = Transform.Identity;
            XYZ bboxmiddle = 0.5 * (bbox.Max + bbox.Min);
            LocationPoint lPoint = elem.Location as LocationPoint;
            LocationCurve lCurve = elem.Location as LocationCurve;
            XYZ middlePoint = null;

            // The centre comes from the location point, else the midpoint of the location line,
            // else the bounding-box centre; only its X and Y are used.
            if (lPoint != null)
            {
                middlePoint = lPoint.Point;
            }
            else if (lCurve != null)
            {
                Line newLine = lCurve.Curve as Line;
                middlePoint = MyGeometry._GetLineMiddle(newLine);
            }
            else
            {
                middlePoint = bboxmiddle;
            }

            // The height is the box's mid height lowered by 0.2, so the cut sits a little below
            // the element's centre.
            newTransf.Origin = new XYZ(middlePoint.X, middlePoint.Y, bboxmiddle.Z - 0.2);

            XYZ newBasisXDir = null;
            XYZ newBasisYDir = null;
            XYZ newBasisZDir = null;

            // With facing (1,0,0) the axes are X=(0,1,0), Y=(1,0,0) and Z=(0,0,-1). X × Y equals
            // Z, so the frame is right-handed, and its Z axis points down the world Z axis. The
            // fallback frame (-1,0,0), (0,-1,0), (0,0,1) is right-handed as well.
            if (facingDir != null)
            {
                newBasisXDir = new XYZ(-facingDir.Y, facingDir.X, 0);
                newBasisYDir = new XYZ(facingDir.X, facingDir.Y, 0);
                newBasisZDir = -XYZ.BasisZ;
            }
            else
            {
                newBasisXDir = new XYZ(-1, 0, 0);
                newBasisYDir = new XYZ(0, -1, 0);
                newBasisZDir = new XYZ(0, 0, 1);
            }

            newTransf.set_Basis(0, newBasisXDir);
            newTransf.set_Basis(1, newBasisYDir);
            newTransf.set_Basis(2, newBasisZDir);

            ViewSection vs = null;

            localBBox.Transform = newTransf;

            // Only this view is created inside a SubTransaction, and its detail level is set to
            // medium there. Regenerate runs after the commit so the new view's state is current
            // before it is named and scaled.
            SubTransaction subTrans = new SubTransaction(_document);
            subTrans.Start();
                vs = _document.Create.NewViewSection(localBBox);
                vs.get_Parameter(BuiltInParameter.VIEW_DETAIL_LEVEL).Set((int)ViewDetailLevel.Medium);
            subTrans.Commit();

            _document.Regenerate();

            return vs;
        }

        /// <summary>
        /// The local box puts the world X extent along local X, the height along local Y and the
        /// world Y extent as depth along local Z.
        /// </summary>
        private ViewSection GetFrontView(Element elem)
        {
            FamilyInstance fInstance = elem as FamilyInstance;
            XYZ facingDir = null;

            if (fInstance != null)
            {
                facingDir = fInstance.FacingOrientation;
            }

            if (elem is Wall)
            {
                var wall = elem as Wall;
                facingDir = wall.Orientation;
            }

            BoundingBoxXYZ bbox = elem.get_BoundingBox(null);

            double sizeX = bbox.Max.X - bbox.Min.X;
            double sizeY = bbox.Max.Y - bbox.Min.Y;
            double sizeZ = bbox.Max.Z - bbox.Min.Z;

            // The values are built under swapped names and then assigned crosswise, so Max still
            // gets the positive half-sizes and Min the negative ones.
            XYZ minPoint = new XYZ(sizeX/2, sizeZ/2, sizeY/2);
            XYZ maxPoint = new XYZ(-sizeX/2, -sizeZ/2, -sizeY/2);

            BoundingBoxXYZ localBBox = new BoundingBoxXYZ();
            localBBox.Enabled = true;
            localBBox.Max = minPoint;
            localBBox.Min = maxPoint;
            Transform newTransf = Transform.Identity;

            XYZ bboxmiddle = 0.5 * (bbox.Max + bbox.Min);

            LocationPoint lPoint = elem.Location as LocationPoint;
            LocationCurve lCurve = elem.Location as LocationCurve;
            XYZ middlePoint = null;

            if (lPoint != null)
            {
                middlePoint = lPoint.Point;
            }
            else if (lCurve != null)
            {
                Line newLine = lCurve.Curve as Line;
                middlePoint = MyGeometry._GetLineMiddle(newLine);
            }
            else
            {
                middlePoint = bboxmiddle;
            }

            newTransf.Origin = new XYZ(middlePoint.X, middlePoint.Y, bboxmiddle.Z);

            XYZ newBasisXDir = null;
            XYZ newBasisYDir = null;
            XYZ newBasisZDir = null;

            // With facing (1,0,0) the axes are X=(0,-1,0), Y=up and Z=(-1,0,0), so the box's Z
            // axis is opposite the facing direction. X × Y = Z here and in the world-axis
            // fallback.
            if (facingDir != null)
            {
                newBasisXDir = new XYZ(facingDir.Y, -facingDir.X, 0);
                newBasisYDir = new XYZ(0, 0, 1);
                newBasisZDir = new XYZ(-facingDir.X, -facingDir.Y, 0);
            }
            else
            {
                newBasisZDir = XYZ.BasisY;
                newBasisXDir = -XYZ.BasisX;
                newBasisYDir = XYZ.BasisZ;
            }

            newTransf.BasisX = newBasisXDir;
            newTransf.BasisY = newBasisYDir;
            newTransf.BasisZ = newBasisZDir;

            localBBox.Transform = newTransf;

            // This view is created straight on the document, with no sub-transaction or
            // regeneration, so it depends on the caller's open transaction.
            return _document.Create.NewViewSection(localBBox);
        }

        private ViewSection GetSideView(Element elem)
        {
            FamilyInstance fInstance = elem as FamilyInstance;
            XYZ facingDir = null;

            if (fInstance != null)
            {
                facingDir = fInstance.FacingOrientation;
            }

            if (elem is Wall)
            {
                var wall = elem as Wall;
                facingDir = wall.Orientation;
            }

            BoundingBoxXYZ elementBbox = elem.get_BoundingBox(null);

            double sizeX = elementBbox.Max.X - elementBbox.Min.X;
            double sizeY = elementBbox.Max.Y - elementBbox.Min.Y;
            double sizeZ = elementBbox.Max.Z - elementBbox.Min.Z;

            // The depth, taken from the world Y extent whatever the element's orientation, is cut
            // to a quarter. For example, 8 ft deep gives a local Z range of ±1 ft.
            sizeY = sizeY/4;

            XYZ minPoint = new XYZ(-sizeX / 2, -sizeZ / 2, -sizeY / 2);
            XYZ maxPoint = new XYZ(sizeX / 2, sizeZ / 2, sizeY / 2);

            BoundingBoxXYZ localBbox = new BoundingBoxXYZ();
            localBbox.Enabled = true;
            localBbox.Max = maxPoint;
            localBbox.Min = minPoint;
            Transform newTransf = Transform.Identity;

            XYZ bboxmiddle = 0.5 * (elementBbox.Max + elementBbox.Min);
            LocationPoint lpoint = elem.Location as LocationPoint;
            LocationCurve lcurve = elem.Location as LocationCurve;
            XYZ middlePoint = null;

            if (lpoint != null)
            {
                middlePoint = lpoint.Point;
            }
            else if (lcurve != null)
            {
                Line newLine = lcurve.Curve as Line;
                middlePoint = MyGeometry._GetLineMiddle(newLine);
            }
            else
            {
                middlePoint = bboxmiddle;
            }

            XYZ newOrigin = new XYZ(middlePoint.X, middlePoint.Y, bboxmiddle.Z);
            XYZ newWallMidPoint = new XYZ(bboxmiddle.X, bboxmiddle.Y, bboxmiddle.Z);
            newTransf.Origin = newOrigin;

            XYZ newBasisXDir = null;
            XYZ newBasisYDir = null;
            XYZ newBasisZDir = null;

            // With facing (1,0,0) the axes are X=(-1,0,0), Y=up and Z=(0,1,0). Z is the facing
            // turned 90° about the vertical, so this view looks across the element rather than at
            // its face. Both frames here satisfy X × Y = Z.
            if (facingDir != null)
            {
                newBasisXDir = new XYZ(-facingDir.X, -facingDir.Y, 0);
                newBasisYDir = new XYZ(0, 0, 1);
                newBasisZDir = new XYZ(-facingDir.Y, facingDir.X, 0);

                newTransf.BasisX = newBasisXDir;
                newTransf.BasisY = newBasisYDir;
                newTransf.BasisZ = newBasisZDir;
            }
            else
            {
                newBasisXDir = new XYZ(0, -1, 0);
                newBasisYDir = new XYZ(0, 0, 1);
                newBasisZDir = new XYZ(-1, 0, 0);

                newTransf.BasisX = newBasisXDir;
                newTransf.BasisY = newBasisYDir;
                newTransf.BasisZ = newBasisZDir;
            }

            localBbox.Transform = newTransf;

            return _document.Create.NewViewSection(localBbox);
        }

        /// <summary>
        /// Each element in the model whose integer id differs from the target's goes into one set.
        /// That set is hidden in every non-null view, so only the element itself stays visible in
        /// its three views.
        /// </summary>
        private void HideElementsInView(Element elem, BluePrint print)
        {
            HashSet<Element> allElements = DocumentManager.GetAllElementFromModel(_document, true);

            ElementSet except = new ElementSet();

            foreach (Element el in allElements)
            {
                if (el.Id.IntegerValue != elem.Id.IntegerValue)
                {
                    except.Insert(el);
                }
            }
            // The front view also hides the side and top views, so their markers do not appear in
            // it.
            if (print.ViewFront != null)
            {
                VisibilityUtilities.HideElements(print.ViewFront, except);

                ElementSet views = new ElementSet();

                if (print.ViewSide != null)
                {
                    views.Insert(print.ViewSide);
                }
                if (print.ViewTop != null)
                {
                    views.Insert(print.ViewTop);
                }

                if (views.Size > 0)
                {
                    VisibilityUtilities.HideElements(print.ViewFront, views);
                }
            }
            if (print.ViewSide != null)
            {
                VisibilityUtilities.HideElements(print.ViewSide, except);

                ElementSet views = new ElementSet();

                if (print.ViewFront != null)
                {
                    views.Insert(print.ViewFront);
                }

                if (print.ViewTop != null)
                {
                    views.Insert(print.ViewTop);
                }

                // The side view hides the front and top views both in itself and in the document's
                // active view.
                if (views.Size > 0)
                {
                    VisibilityUtilities.HideElements(print.ViewSide, views);
                    VisibilityUtilities.HideElements(_document.ActiveView, views);
                }
            }
            
            if (print.ViewTop != null)
            {
                VisibilityUtilities.HideElements(print.ViewTop, except);

                ElementSet views = new ElementSet();

                if (print.ViewSide != null)
                {
                    views.Insert(print.ViewSide);
                }
                if (print.ViewFront != null)
                {
                    views.Insert(print.ViewFront);
                }

                // The top view does not hide the other views in itself. It hides the side and
                // front views in the active view only.
                if (views.Size > 0)
                {
                    VisibilityUtilities.HideElements(_document.ActiveView, views);
                }
            }
        }

        /// <summary>
        /// Returns the element's type when GetTypeId resolves to an element, and otherwise returns
        /// the element itself.
        /// </summary>
        public static Element GetDistinctObjectType(Element element)
        {
            Element resultElement;

            ElementId id = element.GetTypeId(); 
            Element type = ElementInfoCS.GetElement(element.Document, id);

            if (type != null)
            {
                resultElement = type;
            }
            else
            {
                resultElement = element;
            }

            return resultElement;
        }

        /// <summary>
        /// Creates one sheet per BluePrint, and every sheet gets the same _sheetName.
        /// </summary>
        private void CreateSheets(List<BluePrint> _bluePrints)
        {
            if (_bluePrints != null && _bluePrints.Count > 0)
            {
                foreach (BluePrint print in _bluePrints)
                {
                    ViewSheet sheet = _document.Create.NewViewSheet(_titleBlock);
                    sheet.Name = _sheetName;
                    XYZ titBlockOrigin = sheet.Origin;

                    // The usable height is the title block outline's vertical extent less a 0.1
                    // top margin.
                    double height = sheet.Outline.Max.V - sheet.Outline.Min.V - 0.1;
                    double breadth = sheet.Outline.Max.U - sheet.Outline.Min.U;

                    UV upperLeft = null;
                    UV upperMiddle = null;
                    UV upperRight = null;

                    double ulWidth = 0;
                    double ulHeight = 0;

                    // Sheet size is crop-box size divided by the scale. For example, a 10 × 8 crop
                    // at scale 50 gives 0.2 × 0.16, and with a height of 1.9 the front view goes
                    // at (0.1, 1.74).
                    if (print.ViewFront != null)
                    {
                        ulWidth = (print.ViewFront.CropBox.Max.X - print.ViewFront.CropBox.Min.X)/_scale;
                        ulHeight = (print.ViewFront.CropBox.Max.Y - print.ViewFront.CropBox.Min.Y) / _scale;

                        upperLeft = new UV(0.1, height - ulHeight);
                    }

                    double umWidth = 0;
                    double umHeight = 0;

                    // The side view is placed to the right of the front view, at x = 0.2 plus the
                    // front width (0.4 in the example). If there is no front view, that width is 0
                    // and it starts at 0.2.
                    if (print.ViewSide != null)
                    {
                        umWidth = (print.ViewSide.CropBox.Max.X - print.ViewSide.CropBox.Min.X) / _scale;
                        umHeight = (print.ViewSide.CropBox.Max.Y - print.ViewSide.CropBox.Min.Y) / _scale;

                        upperMiddle = new UV(0.2 + ulWidth, height - umHeight);
                    }

                    double urWidth = 0;
                    double urHeight = 0;

                    // The top view goes under the front view at the left edge, with a 0.1 gap.
                    // With a top height of 0.1 in the example, its V is 1.74 - 0.1 - 0.1 = 1.54.
                    // If there is no front view, it is measured from the full height.
                    if (print.ViewTop != null)
                    {
                        urWidth = (print.ViewTop.CropBox.Max.X - print.ViewTop.CropBox.Min.X) / _scale;
                        urHeight = (print.ViewTop.CropBox.Max.Y - print.ViewTop.CropBox.Min.Y) / _scale;

                        upperRight = new UV(0.1, (height - ulHeight) - urHeight - 0.1);
                    }

                    // The views are added only after all three positions are known, and each one
                    // only if it exists, so a null UV is never passed.
                    if (print.ViewFront != null)
                    {
                        sheet.AddView(print.ViewFront, upperLeft);
                    }

                    if (print.ViewSide != null)
                    {
                        sheet.AddView(print.ViewSide, upperMiddle);
                    }

                    if (print.ViewTop != null)
                    {
                        sheet.AddView(print.ViewTop, upperRight);
                    }
                }
            }
        }
        #endregion
    }
}
