/*
 * Nests a set of ISelectionFilter implementations for interactive element picking. Each decides in
 * AllowElement, and every AllowReference here returns false, so sub-element reference picks are
 * refused. The Or and And filters combine other filters. ElementCategoryFilter is a base that
 * subclasses override, as RangePipeFilter does by adding a boolean parameter test. Its static
 * helpers walk connected elements through tee fittings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class SelectionFilter
    {
        #region LogicalOrSelectionFilter
        /// <summary>
        /// Accepts an element when any inner filter accepts it. Any stops at the first true, and an
        /// empty list rejects everything.
        /// </summary>
        public class LogicalOrSelectionFilter : ISelectionFilter
        {
            private List<ISelectionFilter> _filters;

            public LogicalOrSelectionFilter(List<ISelectionFilter> filters)
            {
                // Stores the caller's list itself, so later changes to that list change this
                // filter.
                _filters = filters;
            }

            public LogicalOrSelectionFilter(params ISelectionFilter[] filters)
            {
                _filters = filters.ToList();
            }

            public bool AllowElement(Element elem)
            {
                return _filters.Any(
                    x => x.AllowElement(elem));
            }

            /// <summary>
            /// Returns false whatever the inner filters would say.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
        #endregion

        #region LogicalAndSelectionFilter
        /// <summary>
        /// Accepts an element only when every inner filter does. All on an empty list is true, so
        /// an empty And filter accepts every element.
        /// </summary>
        public class LogicalAndSelectionFilter : ISelectionFilter
        {
            private List<ISelectionFilter> _filters;

            public LogicalAndSelectionFilter(List<ISelectionFilter> filters)
            {
                _filters = filters;
            }

            public bool AllowElement(Element elem)
            {
                return _filters.All(
                    x => x.AllowElement(elem));
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
        #endregion

        #region PredefinedElementFilter
        /// <summary>
        /// Accepts only elements listed up front, either as elements or as ids.
        /// </summary>
        public class PredefinedElementFilter : ISelectionFilter
        {
            private List<Element> _allowedElements;
            private List<ElementId> _allowedElementsIds;

            public PredefinedElementFilter(List<Element> allowedElements)
            {
                _allowedElements = allowedElements;
            }

            /// <summary>
            /// Each constructor sets only one of the two lists. The other stays null.
            /// </summary>
            public PredefinedElementFilter(List<ElementId> allowedElementsIds)
            {
                _allowedElementsIds = allowedElementsIds;
            }

            public bool AllowElement(Element element)
            {
                // An element without a category is rejected even when it is in the list.
                if ((element != null) && (element.Category != null) && IsElementAllowed(element))
                {
                    return true;
                }

                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                // The element list is checked first, matching on Id.
                if (_allowedElements != null)
                {
                    return _allowedElements.Any(
                        x => x.Id == element.Id);
                }
                else if (_allowedElementsIds != null)
                {
                    return _allowedElementsIds.Any(
                        x => x == element.Id);
                }

                // Neither list set, for example a null list passed in, rejects every element.
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
        #endregion

        #region FamilyInstanceFilter

        /// <summary>
        /// Accepts any categorized element whose runtime type is FamilyInstance.
        /// </summary>
        public class FamilyInstanceFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if ((element != null) && (element.Category != null) && IsElementAllowed(element))
                {
                    return true;
                }

                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                if (element is FamilyInstance)
                    return true;

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
        #endregion

        #region PipeFilter
        public class PipeFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if (element != null)
                {
                    if (element.Category == null)
                        return false;
                    // Matches only the pipe category, compared as integer category ids.
                    if (element.Category.Id.IntegerValue
                        == (int)BuiltInCategory.OST_PipeCurves)
                    {
                        return true;
                    }
                }

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
        #endregion

        #region ElementCategoryFilter
        /// <summary>
        /// Accepts non-type elements whose category is in the given set, optionally requiring a
        /// FamilyInstance. Protected fields let subclasses reuse the same data.
        /// </summary>
        public class ElementCategoryFilter : ISelectionFilter
        {
            protected BuiltInCategory[] _allowedCategories;
            protected bool _checkIfElementIsInstance;

            public ElementCategoryFilter(BuiltInCategory[] allowedCategories
                                        , bool chekForInstance = false)
            {
                _allowedCategories = allowedCategories;
                _checkIfElementIsInstance = chekForInstance;
            }

            public virtual bool AllowElement(Element element)
            {
                if (element != null)
                {
                    if (element is ElementType)
                        return false;
                    if (element.Category != null)
                    {
                        // Linear scan over the categories. The array passed to the constructor
                        // must not be null or this loop throws.
                        foreach (BuiltInCategory category in _allowedCategories)
                        {
                            if ((int)category == element.Category.Id.IntegerValue)
                            {
                                // With the flag off, any matching element passes. With it on, a
                                // category match that is not a FamilyInstance keeps looping and
                                // ends at false.
                                if (!_checkIfElementIsInstance)
                                {
                                    return true;
                                }
                                else if (_checkIfElementIsInstance && element is FamilyInstance)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
        #endregion

        #region CurveDrivenElementsFilter
        /// <summary>
        /// Accepts elements laid out along a straight line, plus grids and reference planes.
        /// </summary>
        public class CurveDrivenElementsFilter : ISelectionFilter
        {
            public bool AllowElement(Element element)
            {
                if ((element != null) && (element.Category != null) && IsElementAllowed(element))
                {
                    return true;
                }

                return false;
            }

            private bool IsElementAllowed(Element element)
            {
                // Curves such as arcs fail this test and pass only when the element is a Grid or
                // ReferencePlane.
                if ((element.Location != null) && (element.Location is LocationCurve)
                    && ((element.Location as LocationCurve).Curve is Line))
                {
                    return true;
                }

                if (element is Grid)
                    return true;

                if (element is ReferencePlane)
                    return true;

                return false;
            }

            public bool AllowReference(Reference refer, XYZ point)
            {
                return false;
            }
        }
        #endregion

        #region RangePipeFilter
        /// <summary>
        /// Category filter that also requires the range-pipe boolean parameter to be true.
        /// </summary>
        public class RangePipeFilter : ElementCategoryFilter
        {
            public RangePipeFilter(BuiltInCategory[] allowedCategories
                                        , bool chekForInstance = false)
                : base(allowedCategories, chekForInstance)
            {
            }

            public override bool AllowElement(Element element)
            {
                try
                {
                    // The base category check runs first, so the parameter is read only for
                    // elements in an allowed category.
                    if (base.AllowElement(element))
                    {
                        bool itIsRangePipe = ElementInfoCS.GetParameterValueAsBooleanNotNullable(element, GlobalConstantsBid.ParameterName_RangePipe);
                        if (itIsRangePipe)
                    return true;
                    }
                }
                catch (Exception ex)
                {
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaa  " , ex);
                }

                return false;
            }

            /// <summary>
            /// Accepts a pipe only when, for each tee fitting connected to it, every element
            /// connected to that tee is a range pipe. Non-pipes return false.
            /// </summary>
            public static bool AdditionalCheck(Element element)
            {
                try
                {
                    var pipe = element as Autodesk.Revit.DB.Plumbing.Pipe;
                    if (pipe == null)
                    {
                        return false;
                    }
                    var connectedElts = PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities.MEPSystemUtilities.GetConnectedElements(element);

                    foreach (var connectedElt in connectedElts)
                    {
                        // A failure on one connected element is swallowed and the loop goes on to
                        // the next.
                        try
                        {
                            var elt = connectedElt as FamilyInstance;
                            if (elt != null)
                            {
                                var partType = ElementInfoCS.GetPartType(elt.Symbol);
                                if (partType == PartType.Tee)
                                {
                                    var connectedConnectedElts = PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities.MEPSystemUtilities.GetConnectedElements(elt);
                                    foreach (var connectedConnectedElt in connectedConnectedElts)
                                    {
                                        // A connected element that is not a Pipe casts to null,
                                        // which IsRangePipe treats as false, so the whole check
                                        // fails.
                                        if (!IsRangePipe(connectedConnectedElt as Autodesk.Revit.DB.Plumbing.Pipe))
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    // Example: a pipe joined to an elbow and to a tee whose neighbours are all
                    // range pipes returns true here. A pipe with no tees connected also passes.
                    return true;
                }
                catch (Exception ex)
                {
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaa  " , ex);
                }

                return false;
            }

            /// <summary>
            /// Reads the range-pipe boolean parameter. A null pipe or a read that throws yields
            /// false.
            /// </summary>
            public static bool IsRangePipe(Autodesk.Revit.DB.Plumbing.Pipe pipe)
            {
                try
                {
                    if (pipe == null)
                        return false;

                    return ElementInfoCS.GetParameterValueAsBooleanNotNullable(pipe, GlobalConstantsBid.ParameterName_RangePipe);
                }
                catch (Exception ex)
                {
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" ConnectSprinklers2RangePipes(string transactionGroupName, bool justSelected, bool defaultConfiguration)  " , ex);
                }

                return false;
            }
        }
        #endregion
    }
}
