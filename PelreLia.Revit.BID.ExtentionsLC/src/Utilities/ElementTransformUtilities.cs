/*
 * Wraps the Revit ElementTransformUtils rotate, move and copy calls for elements of one document.
 * The rotate and move methods can regenerate the document after the change. Each of them catches
 * any exception, logs it through DebugUtilities and returns normally, so a caller cannot tell
 * success from failure. CopyElement instead works inside its own sub-transaction and reports
 * failure as a null result. MoveElement2BoundigBoxMiddlePoint works out a translation and passes
 * it to MoveElement.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;

#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class ElementTransformUtilities
    {
        /// <summary>
        /// The angle is in radians, as Revit's rotate call expects. Regeneration only runs if the
        /// rotation did not throw.
        /// </summary>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle,
                                         bool regenerate)
        {
            try
            {
                ElementTransformUtils.RotateElement(document, elementToRotate, axis, angle);
                if (regenerate)
                {
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.RegenerateDocument(document);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)  ", e);
            }
        }

        /// <summary>
        /// Same as the overload above, but it takes the document from the element itself.
        /// </summary>
        public static void RotateElement(Element elementToRotate, Line axis, double angle, bool regenerate)
        {
            try
            {
                Document document = elementToRotate.Document;
                ElementTransformUtils.RotateElement(document, elementToRotate.Id, axis, angle);
                if (regenerate)
                {
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.RegenerateDocument(document);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)  ", e);
            }
        }

        public static void MoveElements(List<Element> elements, XYZ translation, bool regenerate)
        {
            try
            {
                // All elements are taken to belong to the first element's document. An empty list
                // throws here, and since that is only logged, nothing moves.
                Document document = elements[0].Document;
                List<ElementId> elementIdsToMove = new List<ElementId>();
               foreach (Element element in elements)
               {
                   elementIdsToMove.Add(element.Id);
               }
               ElementTransformUtils.MoveElements(document, elementIdsToMove, translation);
               if (regenerate)
               {
                   PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.RegenerateDocument(document);
               }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", e);
            }
        }

        /// <summary>
        /// Moves element1 so that the middle of its bounding box lands on the middle of element2's
        /// box: with middles at (1,1,0) and (4,5,0) the translation is (3,4,0). A null view means
        /// the model bounding box. If an element has no box in that view, reading Min throws and
        /// the error is only logged.
        /// </summary>
        public static void MoveElement2BoundigBoxMiddlePoint(Element element1, Element element2, bool regenerate, View view = null)
        {
            try
            {
                BoundingBoxXYZ bb1 = element1.get_BoundingBox(view);
                BoundingBoxXYZ bb2 = element2.get_BoundingBox(view);
                XYZ element1middle = MyGeometry.GetMiddlePoint(bb1.Min, bb1.Max);
                XYZ element2middle = MyGeometry.GetMiddlePoint(bb2.Min, bb2.Max);
                XYZ trans = element2middle - element1middle;
                ElementTransformUtilities.MoveElement(element1,trans,regenerate);

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", e);
            }
        }

        
        public static void MoveElement(Element element, XYZ translation, bool regenerate)
        {
            try
            {
                Document document = element.Document;
                ElementTransformUtils.MoveElement(document,element.Id,translation);
                if (regenerate)
                {
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.Utilities.RegenerateDocument(document);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", e);
            }
        }

        /// <summary>
        /// This must run while a transaction is open, since it starts a SubTransaction. It commits
        /// only when the copy produced exactly one element id and that id resolves to an element
        /// after regeneration. Any other outcome, including several ids or an exception, falls
        /// through to the rollback and returns null, leaving the document unchanged.
        /// </summary>
        public static Element CopyElement(Element element, XYZ translation)
        {
            Document doc = element.Document;
            
            SubTransaction oTransaction = new SubTransaction(doc);
            oTransaction.Start();
            try
            {
                List<ElementId> elementIds = 
                    ElementTransformUtils.CopyElement(doc, element.Id, translation).ToList(); 
                if (elementIds.Count == 1)
                {
                    DocumentManager.RegenerateWithRefreshActiveView(doc);
                    Element e = ElementInfoCS.GetElement(doc, elementIds[0]);
                    if (e != null)
                    {
                        oTransaction.Commit();
                        return e;
                    }
                }

            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" MoveElement(Element element, XYZ translation)  ", e);
            }

            oTransaction.RollBack();
            return null;
        }
    }
}
