/*
 * Holds a list of element pairs, each with a Main and a Linked part, and selects or removes them
 * by category id, cut category name, element ids or pseudo UID. The Add methods find matching
 * pairs in this instance, write the caller's settings onto each pair's Main and append those same
 * pair objects to the Elements list of the cut passed in, which must already be non-null. Nothing
 * is copied, so a pair added this way is shared by both lists and later edits show in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class CORvtCut
    {
        public CORvtCut()
        {
        }
		/// <summary>
		/// May be null; the query and remove methods treat null as empty, but the Add methods
		/// append to the target's list without a check.
		/// </summary>
		public List<PelreLiaElementPair> Elements;
        /// <summary>
        /// A pair already in the result, as judged by List.Contains, is not added again, so each
        /// pair appears at most once.
        /// </summary>
        public List<PelreLiaElementPair> GetByMainCategoryId(int categoryId)
        {
            List<PelreLiaElementPair> res = new List<PelreLiaElementPair>();

            if (Elements != null)
                foreach (PelreLiaElementPair pair in this.Elements)
                {
                    if (pair.Main.Category.Id == categoryId)
                        if (!res.Contains(pair))
                            res.Add(pair);
                }

            return res;
        }
        /// <summary>
        /// Also needs the Main cut category name to match exactly; unlike the one-argument
        /// overload, repeated pairs are kept.
        /// </summary>
        public List<PelreLiaElementPair> GetByMainCategoryId(int categoryId, string cutCategoryName)
        {
            List<PelreLiaElementPair> res = new List<PelreLiaElementPair>();

            if (Elements != null)
                foreach (PelreLiaElementPair pair in this.Elements)
                {
                    if (pair.Main.Category.Id == categoryId && pair.Main.CutCategoryName == cutCategoryName)
                        res.Add(pair);
                }
            return res;
        }
        /// <summary>
        /// All four keys must match: with categoryId 5, name "A", cutObejectId 10 and elementID 20,
        /// only pairs whose Main has category 5, cut category "A" and id 20 and whose Linked id is
        /// 10 are returned.
        /// </summary>
        public List<PelreLiaElementPair> GetByMainCategoryIdNew(int categoryId, string cutCategoryName, int cutObejectId , int elementID)
        {
            List<PelreLiaElementPair> res = new List<PelreLiaElementPair>();

            if (Elements != null)
                foreach (PelreLiaElementPair pair in this.Elements)
                {
                    if (pair.Main.Category.Id == categoryId
                        && pair.Main.CutCategoryName == cutCategoryName 
                        && pair.Linked.Id == cutObejectId
                        && pair.Main.Id == elementID
                        )
                        res.Add(pair);
                }
            return res;
        }
        /// <summary>
        /// Writes insulation, offset, face flag, both lock flags, selected parameters and element
        /// form onto each match's Main, then appends the pair to cut.
        /// </summary>
        public void AddReadElementsByMainCategoryId(ref CORvtCut cut, int categoryId,string cutCategoryName, double mainElementOffset, double insulationThickness, string insulationType,bool FaceObject, int objectID, int elementId, List<CORvtSelectedGroupParameters> parameters, bool lockOffset , CORvtCutElementForm currentElementForm , bool lockOpeningShape)
        {
            List<PelreLiaElementPair> pairs = GetByMainCategoryIdNew(categoryId,cutCategoryName, objectID,elementId);

            if (pairs != null)
                foreach (PelreLiaElementPair pair in pairs)
                {
                    if (pair != null)
                    {
                        pair.Main.InsulationThickness = insulationThickness;
                        pair.Main.InsulationType = insulationType;
                        pair.Main.Offset = mainElementOffset;
                        pair.Main.FaceObject = FaceObject;
                        pair.Main.LockCutOffset = lockOffset;
                        pair.Main.LockOpeningShape = lockOpeningShape;

                        pair.Main.InitSelectedParameters(parameters);

                        pair.Main.CurrentElementForm = currentElementForm;

                        cut.Elements.Add(pair);
                    }
                }
        }
        /// <summary>
        /// Sets the same values as AddReadElementsByMainCategoryId except the lock flags and
        /// selected parameters, which keep whatever the pair already holds.
        /// </summary>
        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId,string cutCategoryName, double mainElementOffset, double insulationThickness, string insulationType, bool FaceObject , int objectID, int elementId, CORvtCutElementForm currentElementForm)
        {
            List<PelreLiaElementPair> pairs = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);

            if (pairs != null && pairs.Count > 0)
                foreach (PelreLiaElementPair pair in pairs)
                {
                    if (pair != null)
                    {
                        pair.Main.InsulationThickness = insulationThickness;
                        pair.Main.InsulationType = insulationType;
                        pair.Main.Offset = mainElementOffset;
                        pair.Main.FaceObject = FaceObject;
                        pair.Main.CurrentElementForm = currentElementForm;

                        cut.Elements.Add(pair);
                    }
                }
        }
        /// <summary>
        /// Leaves InsulationType unchanged and sets only the thickness together with offset, face
        /// flag and form.
        /// </summary>
        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId, string cutCategoryName, double mainElementOffset, bool FaceObject, int objectID, int elementId, CORvtCutElementForm currentElementForm , double insullationThickness)
        {
            List<PelreLiaElementPair> pairs = GetByMainCategoryIdNew(categoryId, cutCategoryName, objectID, elementId);

            if (pairs != null && pairs.Count > 0)
                foreach (PelreLiaElementPair pair in pairs)
                {
                    if (pair != null)
                    {
                        pair.Main.Offset = mainElementOffset;
                        pair.Main.FaceObject = FaceObject;
                        pair.Main.CurrentElementForm = currentElementForm;
                        pair.Main.InsulationThickness = insullationThickness;
                        cut.Elements.Add(pair);
                    }
                }
        }

		/// <summary>
		/// Matches are gathered first and removed in a second loop, because removing from Elements
		/// while enumerating it would throw; with Elements null nothing is removed.
		/// </summary>
		public void RemoveElementsByMainId(int id)
        {
            List<PelreLiaElementPair> temp = new List<PelreLiaElementPair>();
            if (Elements != null)
                foreach (PelreLiaElementPair pair in Elements)
                {
                    if (pair.Main.Id == id)
                        temp.Add(pair);
                }
            foreach (PelreLiaElementPair pair in temp)
            {
                Elements.Remove(pair);
            }
        }

        /// <summary>
        /// Selects pairs by exact PseudoUID, then writes offset, face flag, both locks, form and
        /// export parameters to their Main before appending them to cut.
        /// </summary>
        public void AddReadElementsByPseudoId(ref CORvtCut cut, string pseudoUID , List<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ParameterInfo> parametersNew, double mainElementOffset, bool FaceObject, bool lockOffset , bool lockOpeningShape , CORvtCutElementForm currentElementForm)
        {
            List<PelreLiaElementPair> pairs = GetByPseudoID(pseudoUID);

            if (pairs != null)
                foreach (PelreLiaElementPair pair in pairs)
                {
                    if (pair != null)
                    {
                        pair.Main.Offset = mainElementOffset;
                        pair.Main.FaceObject = FaceObject;

                        pair.Main.LockCutOffset = lockOffset;
                        pair.Main.LockOpeningShape = lockOpeningShape;

                        pair.Main.CurrentElementForm = currentElementForm;

                        // The same parametersNew list object is assigned to every matched pair, so
                        // a later change to that list shows in all of them.
                        pair.Main.ExportParameters = parametersNew;

                        cut.Elements.Add(pair);
                    }
                }
        }

        /// <summary>
        /// Case-sensitive exact match; returns an empty list when Elements is null.
        /// </summary>
        private List<PelreLiaElementPair> GetByPseudoID(string pseudoUID)
        {
            List<PelreLiaElementPair> res = new List<PelreLiaElementPair>();

            if (Elements != null)
                foreach (PelreLiaElementPair pair in this.Elements)
                {
                    if (pair.PseudoUID == pseudoUID)
                        res.Add(pair);
                }
            return res;
        }
    }

}
