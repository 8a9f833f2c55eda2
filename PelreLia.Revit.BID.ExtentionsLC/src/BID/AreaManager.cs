/*
 * Turns a selection of plain curves into area boundary lines and removes the originals.
 * DrawAreaBoundaryCurves first checks the whole selection and then draws one boundary per curve
 * through MyGeometry. Each source curve is deleted only after its boundary exists, and the method
 * then reports how many were added. Model curves are drawn in the active area plan; detail curves
 * are drawn in the plan view that owns each of them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.Windows.Forms;
namespace PelreLia.Revit.BID.ExtentionsLC.BID
{
    public class AreaManager
    {
        /// <summary>
        /// The document that all drawing and deleting runs against; it is set once in the
        /// constructor.
        /// </summary>
        Document _document;

        public AreaManager(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Returns Cancelled with a message when the selection is empty, mixes curve types, or
        /// holds anything other than model or detail curves. It also cancels when model curves do
        /// not sit on the level of an active area plan. Otherwise it returns Succeeded, even when
        /// no boundary could be drawn.
        /// </summary>
        public Result DrawAreaBoundaryCurves(List<Element> els)
        {
            if (els == null || els.Count == 0)
            {
                MessageBoxUtilities.ShowMessage1("No lines selected.", MessageBoxIcon.Exclamation);
                return Result.Cancelled;
            }

            // The first element decides the mode. A model curve requires an area plan and fixes
            // levelName; a detail curve leaves levelName null because each curve's own view is
            // used later.
            Element firstEl = els[0];
            String levelName = null; ;
            ViewPlan view = _document.ActiveView as ViewPlan;

            if (firstEl is ModelCurve)
            {
                if (view == null || view.ViewType != ViewType.AreaPlan)
                {
                    MessageBoxUtilities.ShowMessage1("Area Plan must be selected for Model Curves.", MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                ElementInfoCS viewInfo = new ElementInfoCS(view, true);
                levelName = viewInfo.Level;
            }

            List<ElementInfoCS> elInfos = new List<ElementInfoCS>();

            // Every check runs before any boundary is drawn, so a cancel here leaves the document
            // unchanged. Example: selecting two model curves and then one detail curve stops at
            // the third element with the same-type message.
            foreach (Element el in els)
            {
                if (!(el is ModelCurve) && !(el is DetailCurve))
                {
                    MessageBoxUtilities.ShowMessage1("Selected elements must be Model Curve or Detail Curve.", MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                if (firstEl is ModelCurve && !(el is ModelCurve))
                {
                    MessageBoxUtilities.ShowMessage1("All lines must be same type", MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                if (firstEl is DetailCurve && !(el is DetailCurve))
                {
                    MessageBoxUtilities.ShowMessage1("All lines must be same type", MessageBoxIcon.Exclamation);
                    return Result.Cancelled;
                }
                ElementInfoCS elInfo = new ElementInfoCS(el, true);
                if (elInfo != null)
                {
                    ModelCurve modelCurve = elInfo.Element as ModelCurve;
                    if (modelCurve != null)
                    {
                        // Level names are compared as ElementInfoCS returns them, so a model curve
                        // on a different level from the area plan cancels the whole command.
                        if (elInfo.Level != levelName)
                        {
                            MessageBoxUtilities.ShowMessage1("Model Curves must be in the same level as Area Plan.", MessageBoxIcon.Exclamation);
                            return Result.Cancelled;
                        }
                    }

                    elInfos.Add(elInfo);
                }
            }


            List<ModelCurve> boundaryCurves = new List<ModelCurve>();

            if (firstEl is DetailCurve)
            {
                foreach (ElementInfoCS elInfo in elInfos)
                {
                    // The curve is copied because the element it comes from is deleted once its
                    // boundary is drawn.
                    Curve detailCurveLine = (MyGeometry.GetLocationCurveCurve(elInfo.Element)).Clone();

                    // Each detail curve is placed in its owner view, which must be a plan with an
                    // area scheme. A curve in any other view is skipped silently and stays in
                    // place.
                    view = ElementInfoCS.GetElement(elInfo.Element.Document, elInfo.Element.OwnerViewId) as ViewPlan;

                    if (view == null || view.AreaScheme == null)
                    {
                        continue;
                    }

                    ModelCurve boundaryCurve = MyGeometry.DrawAreaBoundaryCurve(_document, detailCurveLine, view);

                    // The original is deleted only when its boundary line was created, so a failed
                    // draw keeps the curve.
                    if (boundaryCurve != null)
                    {
                        boundaryCurves.Add(boundaryCurve);
                        ElementInfoCS.DeleteElement(_document, elInfo.Element);
                    }
                }
            }

            if (firstEl is ModelCurve)
            {
                foreach (ElementInfoCS elInfo in elInfos)
                {
                    Curve modelCurveLine = (MyGeometry.GetLocationCurveCurve(elInfo.Element)).Clone();

                    ModelCurve boundaryCurve = MyGeometry.DrawAreaBoundaryCurve(_document, modelCurveLine, view);

                    if (boundaryCurve != null)
                    {
                        boundaryCurves.Add(boundaryCurve);
                        ElementInfoCS.DeleteElement(_document, elInfo.Element);
                    }
                }
            }

            if (boundaryCurves != null && boundaryCurves.Count > 0)
            {
                int count = boundaryCurves.Count;

                // No message is shown when nothing was drawn, for example when every detail curve
                // lay in a view without an area scheme.
                MessageBoxUtilities.ShowMessage1(count.ToString() + " area boundary lines have been added.", MessageBoxIcon.Information);
            }


            return Result.Succeeded;
        }

    }
}
