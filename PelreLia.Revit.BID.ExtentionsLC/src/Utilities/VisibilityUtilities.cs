/*
 * Hides or unhides elements in a Revit view without letting errors escape. The ElementSet
 * overloads call View.Hide or View.Unhide and log any exception through DebugUtilities. The list
 * overloads first build an ElementSet of the elements that can be hidden in the view, then pass it
 * to the ElementSet overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class VisibilityUtilities
    {
        /// <summary>
        /// Does nothing when either argument is null; a failed hide is logged and not rethrown.
        /// </summary>
        public static void HideElements(View view, ElementSet elementsForHide)
        {
            if (elementsForHide != null && view != null)
            {
                try
                {
                    view.Hide(elementsForHide);
                }
                catch (System.Exception e)
                {
                    DebugUtilities.WriteLine(" HideElements(Autodesk.Revit.DB.ElementSet elementsForHide, View view)  " , e);
                }
            }
        }

        public static void UnHideElements(View view, ElementSet elementsForUnHide)
        {
            if (elementsForUnHide != null && view != null)
            {
                try
                {
                    view.Unhide(elementsForUnHide);
                }

                catch (System.Exception e)
                {
                    DebugUtilities.WriteLine(" UnHideElements(ElementSet elementsForUnHide, View view)  " , e);
                }
            }
        }

        public static void HideElements(View view, List<View> viewsOnView)
        {
            try
            {
                if (view != null && viewsOnView != null)
                {
                    ElementSet elementsSetForHide = new ElementSet();

                    foreach (var viewOnView in viewsOnView)
                    {
                        // Elements already in the set, or rejected by CanBeHidden for this view,
                        // are left out, so Hide receives only elements the view reports it can
                        // hide.
                        if (!elementsSetForHide.Contains(viewOnView) && viewOnView.CanBeHidden(view))
                        {
                            elementsSetForHide.Insert(viewOnView);
                        }
                    }

                    HideElements(view, elementsSetForHide);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Errors while building the set are swallowed without logging; only failures inside the
        /// ElementSet overload reach DebugUtilities.
        /// </summary>
        public static void HideElements(View view, List<Element> viewsOnView)
        {
            try
            {
                if (view != null && viewsOnView != null)
                {
                    ElementSet elementsSetForHide = new ElementSet();

                    foreach (var viewOnView in viewsOnView)
                    {
                        // Unlike the List<View> overload, this one also skips elements that are
                        // already hidden in the view.
                        if (!elementsSetForHide.Contains(viewOnView) && viewOnView.CanBeHidden(view) && !viewOnView.IsHidden(view))
                        {
                            elementsSetForHide.Insert(viewOnView);
                        }
                    }

                    HideElements(view, elementsSetForHide);
                }
            }
            catch
            {
            }
        }
    }
}
