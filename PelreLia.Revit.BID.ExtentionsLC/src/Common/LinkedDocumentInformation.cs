/*
 * Pairs a Revit document with the instance that places it and converts points and vectors between
 * that document's coordinates and the main document's using the instance transform. A null
 * instance means the document is the main one, so values pass through unchanged. On any failure
 * the error is logged and null is returned.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class LinkedDocumentInformation
    {
        public string documentTitle { get; set; }
        public Document document { get; set; }
        public Instance instance { get; set; }
        public LinkedDocumentInformation(Document document, Instance instance)
        {
            this.document = document;
            this.instance = instance;
            // The title is read once here; a null document throws.
            this.documentTitle = document.Title;
        }
        public static List<LinkedDocumentInformation> GetAllDocumentsInformation(Document document)
        {
            return DocumentManager.GetAllDocumentsInformation(document);
        }
        public XYZ OfPointInInstance(XYZ point)
        {
            try
            {
                // Without an instance the coordinates are already in the main document's system.
                if (instance == null)
                    return point;
                // The inverse transform maps main document coordinates into the instance's; with a
                // pure offset of (10,0,0), point (12,3,0) becomes (2,3,0).
                return instance.GetTransform().Inverse.OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            // Callers receive null after a failure, not the original point.
            return null;
        }
        public XYZ OfVectorInInstance(XYZ vector)
        {
            try
            {
                if (instance == null)
                    return vector;
                // OfVector ignores translation, so under a pure offset vector (1,0,0) stays
                // (1,0,0).
                return this.instance.GetTransform().Inverse.OfVector(vector);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        public XYZ OfPointInMainDocument(XYZ point)
        {
            try
            {
                if (instance == null)
                    return point;
                // The forward transform reverses the one above: with offset (10,0,0), point
                // (2,3,0) becomes (12,3,0).
                return this.instance.GetTransform().OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        public XYZ OfVectorInMainDocument(XYZ vector)
        {
            try
            {
                if (instance == null)
                    return vector;
                return this.instance.GetTransform().OfVector(vector);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
    }
}
