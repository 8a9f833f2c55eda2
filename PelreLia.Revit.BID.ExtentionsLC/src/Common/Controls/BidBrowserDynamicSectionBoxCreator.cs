/*
 * Crops the section box of the active 3D view around chosen elements inside a Revit
 * sub-transaction, and can later restore the box captured at construction. The constructor stores
 * the view and its starting box. The Box methods then derive a new box from level elevations (of
 * the grid rows, one element, or a point) or from the elements' combined bounding boxes. The two
 * level-only methods keep the current X and Y. Each Box method stores the passed Document in
 * _document, which every later Regenerate call uses, including the one in ResetSectionBox. A
 * SubTransaction needs an open Transaction on the document, so callers must already be inside one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class BidBrowserDynamicSectionBoxCreator
    {
        /// <summary>
        /// _doc supplies the active view, the Level collectors, the document each SubTransaction
        /// opens on, and the view refresh; _document is only used for Regenerate.
        /// </summary>
        private UIDocument _doc;
        /// <summary>
        /// Section box of the view when this object was built; ResetSectionBox puts it back once
        /// and then clears it, so a second reset changes nothing.
        /// </summary>
        private BoundingBoxXYZ _originalBox = null;
        private View3D _view3d = null;
        /// <summary>
        /// Name of the grid column whose cells hold an Element or an ElementInfoCS; stored by
        /// BoxLevelsWithSelectedElements.
        /// </summary>
        private String _objectColumnName = null;
        private Document _document = null;
        /// <summary>
        /// True when the active view is not a View3D; ResetSectionBox does nothing while it is
        /// true, whereas the Box methods check _view3d instead.
        /// </summary>
        public bool cantCreate = false;

        /// <summary>
        /// Exceptions are swallowed, so construction never fails; a non-3D active view is reported
        /// only through cantCreate.
        /// </summary>
        public BidBrowserDynamicSectionBoxCreator(UIDocument doc)
        {
            try
            {
                _doc = doc;
                _view3d = _doc.Document.ActiveView as View3D;
                if (_view3d == null)
                {
                    cantCreate = true;
                    return;
                }
                cantCreate = false;
                if (_originalBox == null)
                {
                    // The starting box is captured only here and the Box methods never refresh it,
                    // so ResetSectionBox returns the view to its state when this object was
                    // created.
                    _originalBox = _view3d.SectionBox;
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets the box's Z range from the levels of the elements listed in the grid and keeps the
        /// current X and Y. Example: levels at 0, 10, 20 and 30, with selected elements on 10 and
        /// 20. The bottom becomes 10 - 1 = 9, and the top is one below the next level up, 30 - 1 =
        /// 29.
        /// </summary>
        public virtual void BoxLevelsWithSelectedElements(DataGridView dataGridView, String objectColumnName, Document document)
        {
            SubTransaction trans = null;
            try
            {
                _document = document;
                _objectColumnName = objectColumnName;

                // Every Level in the document; used both as the fallback range and to find the
                // next level above the selection.
                FilteredElementCollector lcll = new FilteredElementCollector(_doc.Document);
                IList<Element> lc = lcll.OfClass(typeof(Level)).ToElements();
                #region Trar Todos os Pisos
                List<Level> llvs = new List<Level>();

                foreach (Level x in lc)
                {
                    if (x != null)
                        llvs.Add(x);
                }
                // Used as the fallback range when no selected level is found.
                IEnumerable<Level> lvlsSorted = llvs.OrderBy(level => level.ProjectElevation);
                #endregion

                #region Trar Pisos dos elementos selecionados
                List<Level> lvls = new List<Level>();
                // A row's object cell may hold a Revit Element or an ElementInfoCS wrapper; rows
                // holding neither, or whose element has no level, add nothing. A level added more
                // than once does not change the min or max.
                foreach (DataGridViewRow currentRow in dataGridView.Rows)
                {
                    // Indexing by column name throws if the grid has no such column; the catch
                    // then has nothing to roll back because no sub-transaction exists yet.
                    Element elem = currentRow.Cells[_objectColumnName].Value as Element;
                    if (elem != null)
                    {
                        Level lv = ElementInfoCS.GetLevel(elem);
                        if (lv != null)
                            lvls.Add(lv);
                    }
                    else
                    {
                        ElementInfoCS elemInfo = currentRow.Cells[_objectColumnName].Value as ElementInfoCS;
                        if (elemInfo != null)
                        {
                            Level lv = ElementInfoCS.GetLevel(elemInfo.Element);
                            if (lv != null)
                                lvls.Add(lv);
                        }
                    }
                }


                #endregion

                // A null _view3d (active view not 3D at construction) skips every change without
                // any message.
                if (_view3d != null)
                {
                    trans = new SubTransaction(_doc.Document);
                    // If the sub-transaction does not start, the view is not changed or refreshed.
                    if (trans.Start() == TransactionStatus.Started)
                    {


                        // Starts from the view's current box, so X and Y below come from the
                        // user's box.
                        BoundingBoxXYZ boundBoxx = new BoundingBoxXYZ();
                        boundBoxx.Min = _view3d.SectionBox.Min;
                        boundBoxx.Max = _view3d.SectionBox.Max;
                        boundBoxx.Enabled = true;
                        _view3d.SectionBox = boundBoxx;

                        BoundingBoxXYZ originalBoxx = new BoundingBoxXYZ();
                        originalBoxx.Min = _view3d.SectionBox.Min;
                        originalBoxx.Max = _view3d.SectionBox.Max;
                        originalBoxx.Enabled = false;


                        IEnumerable<Level> lvlsSortedSelected = lvls.OrderBy(level => level.ProjectElevation);
                        // With no selected levels the range falls back to all levels sorted by
                        // elevation.
                        if (lvlsSortedSelected.Count() == 0)
                        {
                            lvlsSortedSelected = lvlsSorted;
                        }
                        // If the project has no levels at all, ElementAt(0) throws and the catch
                        // rolls back the sub-transaction, including the box re-applied above.
                        double minSelected = lvlsSortedSelected.ElementAt(0).ProjectElevation;
                        double maxSelected = lvlsSortedSelected.ElementAt(lvlsSortedSelected.Count() - 1).ProjectElevation;

                        // The top comes from the lowest level strictly above the highest selected
                        // one; a level at the same elevation as that one is not counted.
                        var EnabledLevel = llvs.Where(level => (level.ProjectElevation > maxSelected));
                        double maxLevelPosseble = 0;

                        // With no level above, the top falls back to the fixed value 100, which
                        // becomes 99 after the drop below.
                        if (EnabledLevel.Count() > 0)
                            maxLevelPosseble = EnabledLevel.Min(level => level.ProjectElevation);
                        else
                            maxLevelPosseble = 100;


                        // Both bounds are lowered by one unit (feet, Revit's internal length
                        // unit).
                        minSelected = minSelected - 1;
                        maxLevelPosseble = maxLevelPosseble - 1;

                        BoundingBoxXYZ boundingBoxXYZ = new BoundingBoxXYZ();
                        // X and Y come from the box re-applied above; only Z is replaced.
                        boundingBoxXYZ.Min = new XYZ(_view3d.SectionBox.Min.X, _view3d.SectionBox.Min.Y, minSelected);
                        boundingBoxXYZ.Max = new XYZ(_view3d.SectionBox.Max.X, _view3d.SectionBox.Max.Y, maxLevelPosseble);
                        boundingBoxXYZ.Enabled = true;
                        _view3d.SectionBox = boundingBoxXYZ;

                        // The view is regenerated and redrawn only after the commit, so the new
                        // box is displayed at once.
                        trans.Commit();

                        _document.Regenerate();
                        _doc.RefreshActiveView();

                    }
                }
            }
            catch
            {
                // Rollback happens only while the sub-transaction is still open; errors before it
                // starts, or after the commit, are swallowed with no undo.
                if (trans != null && trans.GetStatus() == TransactionStatus.Started)
                {
                    trans.RollBack();
                }
            }
        }
        
        /// <summary>
        /// Single-element form of BoxLevelsWithSelectedElements with the same level arithmetic, but
        /// it does not first re-apply the current box as enabled. A null element, or one with no
        /// level, falls back to the full level range. Example: levels 0, 10 and 20 give a bottom of
        /// -1, and since no level is above 20, a top of 99.
        /// </summary>
        public void BoxLevelsWithSelectedElement(Element elem, Document document)
        {
            SubTransaction trans = null;
            try
            {
                _document = document;
                FilteredElementCollector lcll = new FilteredElementCollector(_doc.Document);
                IList<Element> lc = lcll.OfClass(typeof(Level)).ToElements();
                #region Trar Todos os Pisos
                List<Level> llvs = new List<Level>();

                foreach (Level x in lc)
                {
                    if (x != null)
                        llvs.Add(x);
                }
                IEnumerable<Level> lvlsSorted = llvs.OrderBy(level => level.ProjectElevation);
                #endregion

                #region Trar Pisos dos elementos selecionados
                List<Level> lvls = new List<Level>();
                if (elem != null)
                {
                    Level lv = ElementInfoCS.GetLevel(elem);
                    if (lv != null)
                        lvls.Add(lv);
                }
                #endregion

                if (_view3d != null)
                {
                    trans = new SubTransaction(_doc.Document);
                    if (trans.Start() == TransactionStatus.Started)
                    {
                        BoundingBoxXYZ originalBoxx = new BoundingBoxXYZ();
                        originalBoxx.Min = _view3d.SectionBox.Min;
                        originalBoxx.Max = _view3d.SectionBox.Max;
                        originalBoxx.Enabled = false;


                        IEnumerable<Level> lvlsSortedSelected = lvls.OrderBy(level => level.ProjectElevation);
                        if (lvlsSortedSelected.Count() == 0)
                        {
                            lvlsSortedSelected = lvlsSorted;
                        }
                        double minSelected = lvlsSortedSelected.ElementAt(0).ProjectElevation;
                        double maxSelected = lvlsSortedSelected.ElementAt(lvlsSortedSelected.Count() - 1).ProjectElevation;

                        var EnabledLevel = llvs.Where(level => (level.ProjectElevation > maxSelected));
                        double maxLevelPosseble = 0;

                        if (EnabledLevel.Count() > 0)
                            maxLevelPosseble = EnabledLevel.Min(level => level.ProjectElevation);
                        else
                            maxLevelPosseble = 100;


                        minSelected = minSelected - 1;
                        maxLevelPosseble = maxLevelPosseble - 1;

                        BoundingBoxXYZ boundingBoxXYZ = new BoundingBoxXYZ();
                        // X and Y are taken from whatever section box the view has at this moment.
                        boundingBoxXYZ.Min = new XYZ(_view3d.SectionBox.Min.X, _view3d.SectionBox.Min.Y, minSelected);
                        boundingBoxXYZ.Max = new XYZ(_view3d.SectionBox.Max.X, _view3d.SectionBox.Max.Y, maxLevelPosseble);
                        boundingBoxXYZ.Enabled = true;
                        _view3d.SectionBox = boundingBoxXYZ;

                        trans.Commit();

                        _document.Regenerate();
                        _doc.RefreshActiveView();

                    }
                }
            }
            catch
            {
                if (trans != null && trans.GetStatus() == TransactionStatus.Started)
                {
                    trans.RollBack();
                }
            }

        }

        /// <summary>
        /// Fits the box around the combined bounding boxes of the given elements, adjusts its
        /// height and passes it through BoundingBoxUtilities.Expand3. The elements are then handed
        /// to DocumentManager.ShowElements.
        /// </summary>
        public void BoxLevelsWithSelectedElement222(List<Element> elements, Document document)
        {
            SubTransaction trans = null;
            try
            {
                _document = document;
              
              
                if (_view3d != null)
                {
                    trans = new SubTransaction(_doc.Document);
                    if (trans.Start() == TransactionStatus.Started)
                    {
                        BoundingBoxXYZ originalBoxx = new BoundingBoxXYZ();
                        originalBoxx.Min = _view3d.SectionBox.Min;
                        originalBoxx.Max = _view3d.SectionBox.Max;
                        originalBoxx.Enabled = false;

                        // With a null or empty list, or no element yielding a bounding box, the
                        // section box stays as it is, but the commit, refresh and ShowElements
                        // call still follow.
                        if (elements != null && elements.Count > 0)
                        {
                            // The outline grows to cover every element's Min and Max corners;
                            // elements without a bounding box are skipped.
                            Outline outline = null;
                            foreach(Element elem in elements)
                            {
                                BoundingBoxXYZ boundingBox = MyGeometry.GetBoundingBox(elem);
                                if (boundingBox != null)
                                {
                                    if (outline == null)
                                    {
                                        outline = new Outline(boundingBox.Min, boundingBox.Max);
                                    }
                                    else
                                    {
                                        outline.AddPoint(boundingBox.Min);
                                        outline.AddPoint(boundingBox.Max);
                                    }
                                }
                            }
                            if (outline != null)
                            {
                                
                                XYZ min = outline.MinimumPoint;
                                XYZ max = outline.MaximumPoint;
                               
                                // A thin outline (height under 3) is padded by one unit below and
                                // above, e.g. Z 0 to 1 becomes -1 to 2.
                                if (Math.Abs(min.Z - max.Z) < 3)
                                {
                                    min = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, outline.MinimumPoint.Z - 1);
                                    max = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z + 1);
                                }

                                // A tall result (height 4 or more) is rebuilt from the raw outline
                                // with only the top lowered by 0.5, e.g. Z 0 to 10 becomes 0 to
                                // 9.5. Heights from 3 up to just under 4 pass through unchanged.
                                if (Math.Abs(min.Z - max.Z) >= 4)
                                {
                                    min = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, outline.MinimumPoint.Z );
                                    max = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z -0.5);
                                }


                                // When the corners are within 0.1 of each other the section box is
                                // left unchanged.
                                if (min.DistanceTo(max) > .1)
                                {
                                    XYZ min2 = min;
                                    XYZ max2 = max;

                                    XYZ vector = MyGeometry.GetVector(min2, max2);
                                    var angle = vector.AngleTo(XYZ.BasisZ);
                                    // bp1 differs from min2 only in Y and bp3 only in X. The
                                    // vectors GetVector builds from min2 to each are passed to
                                    // GetXYZWithZ with 0, then given to Expand3 along with 5.
                                    XYZ bp1 = new XYZ(min2.X, max2.Y, min2.Z);
                                    XYZ bp1Vectoro = MyGeometry.GetVector(min2, bp1);
                                    XYZ bp3 = new XYZ(max2.X, min2.Y, min2.Z);
                                    XYZ bp3Vectoro = MyGeometry.GetVector(min2, bp3);

                                    bp1Vectoro = MyGeometry.GetXYZWithZ(bp1Vectoro, 0);
                                    bp3Vectoro = MyGeometry.GetXYZWithZ(bp3Vectoro, 0);


                                    BoundingBoxXYZ boundingBoxXYZ;
                                    {
                                        var boundingBoxXYZ1 = new BoundingBoxXYZ();
                                        boundingBoxXYZ1.Min = min2;
                                        boundingBoxXYZ1.Max = max2;
                                        boundingBoxXYZ1.Enabled = true;
                                        boundingBoxXYZ = boundingBoxXYZ1;
                                    }

                                    // The result is read back from boundingBoxXYZ's Min and Max
                                    // after this call, not from a return value.
                                    PelreLia.Revit.BID.ExtentionsLC.Utilities.BoundingBoxUtilities.Expand3(boundingBoxXYZ, bp1Vectoro, bp3Vectoro, 5);

                                    min2 = boundingBoxXYZ.Min;
                                    max2 = boundingBoxXYZ.Max;


                                    // The expanded corners go through GetXYZWithZ with the Z
                                    // values settled by the height steps above.
                                    min2 = MyGeometry.GetXYZWithZ(min2, min.Z);
                                    max2 = MyGeometry.GetXYZWithZ(max2, max.Z);


                                    BoundingBoxXYZ boundingBoxXYZ2;
                                    {
                                        var boundingBoxXYZ1 = new BoundingBoxXYZ();
                                        boundingBoxXYZ1.Min = min2;
                                        boundingBoxXYZ1.Max = max2;
                                        boundingBoxXYZ1.Enabled = true;
                                        boundingBoxXYZ2 = boundingBoxXYZ1;
                                    }
                                    _view3d.SectionBox = boundingBoxXYZ2;
                                }
                            }
                        }

                        trans.Commit();
                        _document.Regenerate();
                        _doc.RefreshActiveView();
                        // Called after the commit, so an exception here reaches the catch with the
                        // sub-transaction no longer open, and nothing is rolled back.
                        DocumentManager.ShowElements(elements);
                    }
                }
            }
            catch
            {
                if (trans != null && trans.GetStatus() == TransactionStatus.Started)
                {
                    trans.RollBack();
                }
            }

        }

        /// <summary>
        /// Centres a 6 by 6 box in X and Y on the given point. Its Z limits come from the level
        /// found for point.Z and the next level above, each lowered by one. Example: point (10, 20,
        /// 12), a found level at 10 and the next at 20 give X 7 to 13, Y 17 to 23, and Z values 9
        /// and 19. The host, if given, is then shown and selected.
        /// </summary>
        public void BoxLevelsAndPointWithSelectedElement(List<Element> elements, Element host, XYZ point, Document document)
        {
            SubTransaction trans = null;
            try
            {
                _document = document;

                if (_view3d != null)
                {
                    trans = new SubTransaction(_doc.Document);
                    if (trans.Start() == TransactionStatus.Started)
                    {
                        // If no level is returned, reading ProjectElevation throws and the catch
                        // rolls back the sub-transaction.
                        Level levelMax =  LevelUtil.GetLevelByElevation(point.Z, false, document, true);
                        double maxSelected = levelMax.ProjectElevation;

                        // Same next-level-up rule as the other level methods, with 100 as the
                        // fallback when nothing is higher; here the candidates come from
                        // LevelUtil.GetAllLevels.
                        var EnabledLevel = LevelUtil.GetAllLevels(document).Where(level => (level.ProjectElevation > maxSelected));
                        double maxLevelPosseble = 0;

                        if (EnabledLevel.Count() > 0)
                            maxLevelPosseble = EnabledLevel.Min(level => level.ProjectElevation);
                        else
                            maxLevelPosseble = 100;


                        maxSelected = maxSelected - 1;
                        maxLevelPosseble = maxLevelPosseble - 1;


                        // The corners are offset 3 units each way in X and Y from the point.
                        XYZ max = point + (XYZ.BasisX * 3) + (XYZ.BasisY * 3);
                        XYZ min = point + (XYZ.BasisX.Negate() * 3) + (XYZ.BasisY.Negate() * 3);

                        // max gets the lowered found-level elevation and min the lowered
                        // next-level elevation; GetXYZMin and GetXYZMax then build the box's Min
                        // and Max from this pair.
                        max = MyGeometry.GetXYZWithZ(max, maxSelected);
                        min = MyGeometry.GetXYZWithZ(min, maxLevelPosseble);

                        BoundingBoxXYZ boundingBoxXYZ;
                        {
                            var boundingBoxXYZ1 = new BoundingBoxXYZ();
                            boundingBoxXYZ1.Min = MyGeometry.GetXYZMin(max, min);
                            boundingBoxXYZ1.Max = MyGeometry.GetXYZMax(max, min);
                            boundingBoxXYZ1.Enabled = true;
                            boundingBoxXYZ = boundingBoxXYZ1;
                        }
                        _view3d.SectionBox = boundingBoxXYZ;
                    }

                    trans.Commit();
                    _document.Regenerate();
                    _doc.RefreshActiveView();

                    // The host is wrapped in a one-item list for ShowAndSelectElements; a null
                    // host skips this step.
                    if (host != null)
                    {
                        List<Element> ls = new List<Element>();
                        ls.Add(host);
                        DocumentManager.ShowAndSelectElements(ls);
                    }

                }
            }
            catch
            {
                if (trans != null && trans.GetStatus() == TransactionStatus.Started)
                {
                    trans.RollBack();
                }

            }

        }

        /// <summary>
        /// Keeps only floors, roofs, ceilings and walls, in input order, by comparing each
        /// category's integer id with the built-in values. Null elements and elements without a
        /// category are dropped. An exception partway returns the matches found so far, and a null
        /// list gives an empty result.
        /// </summary>
        private List<Element> LeavOnlyCutOpeningHosts(List<Element> elements)
        {
            List<Element> retVal = new List<Element>();
            try
            {
                foreach (Element elem in elements)
                {
                    if (elem != null)
                    {
                        if (elem.Category != null)
                        {
                            if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors
                               || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs
                               || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings
                               || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls
                                )
                            {
                                retVal.Add(elem);
                            }
                        }
                    }
                }

            }
            catch
            {


            }
            return retVal;

        }

        /// <summary>
        /// Puts back the box captured at construction, and does nothing while cantCreate is true.
        /// Regenerate uses _document, which only the Box methods assign.
        /// </summary>
        public virtual void ResetSectionBox()
        {
            SubTransaction trans = null;
            try
            {
                if (!cantCreate)
                {
                    trans = new SubTransaction(_doc.Document);
                    if (trans.Start() == TransactionStatus.Started)
                    {
                        if (_view3d != null && _originalBox != null)
                        {
                            // Clearing the stored box after restoring it means later calls find it
                            // null and only commit and refresh, so later changes are not replaced
                            // by the old box.
                            _view3d.SectionBox = _originalBox;
                            _originalBox = null;

                        }
                    }
                    trans.Commit();
                    _document.Regenerate();
                    _doc.RefreshActiveView();

                }
            }
            catch
            {
                if (trans != null && trans.GetStatus() == TransactionStatus.Started)
                {
                    trans.RollBack();
                }
            }
        }
    }
}
