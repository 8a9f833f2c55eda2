/*
 * Classifies the fittings of a walked MEP system tree as range fittings, numbers them along their
 * distribution line, writes the results into Revit parameters, and also builds that tree from a
 * picked pipe or duct. A range pipe is a pipe curve whose yes/no range parameter is set, as
 * decided by IsRangePipe, which nearly every method here calls. CollectAdditionalInformation tags
 * range pipes and lets FittingCheck mark tees, crosses and elbows as range fittings with a
 * connection type and sprinkler count, while sprinkler branches are marked and skipped.
 * CountRangeNumber relies on the FittingType set by that pass, so it must run after it. State
 * passes between these steps through each node's SystemTreeElementAdditionalInfo and the shared
 * SystemTreeSpecificElements lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// Counts, among the direct children of a node, the MEPCurve children that are range pipes
        /// and those that are not. A duct or other non-pipe curve always lands in the distribution
        /// count, because IsRangePipe accepts only pipe curves. Range children raise both
        /// childsAreRange and rangeCountGeneral, and the others raise distributionCountGeneral. The
        /// counters are only added to, so the caller must start them at zero. Any exception ends
        /// the count silently with the totals reached so far.
        /// </summary>
        static void CheckChildsForRange(SystemTreeElement systemTreeElement, ref bool stop,
                                        ref int childsAreRange, ref int rangeCountGeneral, ref int distributionCountGeneral)
        {
            try
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    if (child.Element != null && child.Element is MEPCurve)
                    {
                        if (IsRangePipe(child.Element))
                        {
                            childsAreRange += 1;
                            rangeCountGeneral += 1;
                        }
                        else
                        {
                            distributionCountGeneral += 1;
                        }
                    }
                    else if (child.Childs != null && child.Childs.Count == 1)
                    {
                        CheckChildsForRange(child, ref stop, ref childsAreRange, ref rangeCountGeneral, ref distributionCountGeneral);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Walks up the Parent chain, starting with the given node itself, to the first MEPCurve
        /// and counts only that one element: as range, which also sets parentIsRange, or as
        /// distribution. If no node up to the root is an MEPCurve, nothing changes. Exceptions are
        /// swallowed.
        /// </summary>
        static void CheckIfParentIsRangePipe(SystemTreeElement systemTreeElement, ref bool parentIsRange,
                                             ref int rangeCountGeneral, ref int distributionCountGeneral)
        {
            try
            {
                if (systemTreeElement.Element != null && systemTreeElement.Element is MEPCurve)
                {
                    if (IsRangePipe(systemTreeElement.Element))
                    {
                        parentIsRange = true;
                        rangeCountGeneral += 1;
                    }
                    else
                    {
                        distributionCountGeneral += 1;
                    }
                }
                else
                {
                    // A node without an MEPCurve element, such as a fitting or an invisible point,
                    // hands the question to its parent.
                    if (systemTreeElement.Parent != null)
                    {
                        CheckIfParentIsRangePipe(systemTreeElement.Parent, ref parentIsRange, ref rangeCountGeneral, ref distributionCountGeneral);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Despite the name, looks downward from the given node and asks whether everything behind
        /// it ends in range pipes. A range pipe answers true at once, while a pipe fitting or an
        /// invisible point answers true only when each of its children does, checked recursively. A
        /// non-range MEPCurve, an element of any other category, or a fitting or invisible point
        /// with no children leaves the flag false. Example: a tee whose two children are range
        /// pipes gives true, but if one child is a distribution pipe it gives false. Once the flag
        /// is true the call does nothing, so callers pass it in as false.
        /// </summary>
        static void CheckParentForRange(SystemTreeElement parent, ref bool parentOnlyRange)
        {
            if (!parentOnlyRange)
            {
                if (parent.Element != null && parent.Element is MEPCurve)
                {
                    if (IsRangePipe(parent.Element))
                    {
                        parentOnlyRange = true;
                        return;
                    }
                }
                else if (parent.Element != null && parent.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting
                    || parent.InvisiblePoint)
                {
                    if (parent.Childs != null && parent.Childs.Count > 0)
                    {
                        int foundPipes = 0;
                        foreach (SystemTreeElement child in parent.Childs)
                        {
                            // Each child gets a fresh flag, so one child's true result cannot make
                            // the next child count as found.
                            bool foundPipe = false;
                            CheckParentForRange(child, ref foundPipe);
                            if (foundPipe)
                            {
                                foundPipes += 1;
                            }
                        }
                        // All children must agree, so a single child without range pipes behind it
                        // keeps the flag false.
                        if (foundPipes == parent.Childs.Count)
                        {
                            parentOnlyRange = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks down from te in depth-first order and counts only the first MEPCurve it meets. A
        /// non-range curve adds one to distributionCount. A range pipe adds one to rangeCount and
        /// also adds its SK value from elementsPipeFixtureInformation to count. The stop flag is
        /// shared by every level of the recursion, so once it is set, each enclosing loop breaks as
        /// soon as control returns to it. The caller should pass stop as false, because the first
        /// child is handled before the flag is checked. The counters are only added to.
        /// </summary>
        static void CountDistributionRange(ref bool stop, SystemTreeElement te,
                                     ref int distributionCount, ref int rangeCount, ref int count,
                                     ref Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation)
        {
            if (te != null && te.Childs != null)
            {
                foreach (SystemTreeElement child in te.Childs)
                {
                    if (child.Element != null)
                    {
                        if (child.Element is MEPCurve)
                        {
                            if (!IsRangePipe(child.Element))
                            {
                                distributionCount += 1;
                            }
                            else
                            {
                                // Dictionary keys are element ids written as decimal strings, so
                                // the integer id is converted the same way; a range pipe without
                                // an entry still counts in rangeCount but adds nothing to count.
                                if (elementsPipeFixtureInformation.ContainsKey(child.Element.Id.IntegerValue.ToString()))
                                {
                                    count += elementsPipeFixtureInformation[child.Element.Id.IntegerValue.ToString()].SK;
                                }
                                rangeCount += 1;
                            }
                            // The flag is set for range and non-range curves alike, so the walk
                            // ends at the first curve reached on any branch.
                            stop = true;
                        }
                        else
                        {
                            CountDistributionRange(ref stop, child, ref distributionCount, ref rangeCount, ref count, ref elementsPipeFixtureInformation);
                        }
                    }
                    // stop may have been set by a nested call several levels down; breaking here
                    // ends this level as well.
                    if (stop)
                    {
                        break;
                    }
                    CountDistributionRange(ref stop, child, ref distributionCount, ref rangeCount, ref count, ref elementsPipeFixtureInformation);
                }
            }
        }

        /// <summary>
        /// Visits each node before its children, filling SystemTreeElementAdditionalInfo and the
        /// shared SystemTreeSpecificElements lists. FittingCheck on a fitting runs before that
        /// fitting's children are visited. Any child subtree it marks as sprinkler leaves is
        /// therefore cut off by the early return at the top when the recursion reaches it. The ref
        /// parameter is never reassigned here; the annotations are written into the node objects
        /// themselves.
        /// </summary>
        public static void CollectAdditionalInformation(ref SystemTreeElement systemTreeElement,
                                                        Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation
                                                        ,ref SystemTreeSpecificElements systemTreeSpecificElements)
        {
            // A node already listed as a sprinkler leaf is skipped together with its whole subtree
            // and gets no additional info; nodes without an element, such as invisible points,
            // never stop here.
            if (systemTreeElement.Element != null && systemTreeSpecificElements.sprinklerLeaves.Contains(systemTreeElement.Id.IntegerValue))
            {
                return;
            }

            // The info object is created before the category checks, so every visited node leaves
            // with one even if none of the checks match.
            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
            {
                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
            }
            
            if (systemTreeElement.Element != null)
            {
                if (systemTreeElement.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting)
                {
                    if (systemTreeElement.Element is Autodesk.Revit.DB.FamilyInstance)
                    {
                        Autodesk.Revit.DB.FamilyInstance fi = (FamilyInstance)(systemTreeElement.Element);
                        MechanicalFitting mf = (fi.MEPModel as MechanicalFitting);
                        // Only tee, cross and elbow part types go on to FittingCheck; other pipe
                        // fitting part types keep the default info.
                        if (mf.PartType == PartType.Cross || mf.PartType == PartType.Tee || mf.PartType == PartType.Elbow)
                        {
                            Autodesk.Revit.DB.ConnectorManager cm = fi.MEPModel.ConnectorManager;
                            if (cm != null)
                            {
                                FittingCheck(ref systemTreeElement, fi, cm, elementsPipeFixtureInformation, ref systemTreeSpecificElements);
                            }
                        }
                    }
                }
                else if (systemTreeElement.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                {
                    // Each range pipe is listed once in rangePipes; the Contains check keeps a
                    // pipe reached more than once from being added twice.
                    if (IsRangePipe(systemTreeElement.Element))
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Range;
                        if (!systemTreeSpecificElements.rangePipes.Contains(systemTreeElement.Id.IntegerValue))
                        {
                            systemTreeSpecificElements.rangePipes.Add(systemTreeElement.Id.IntegerValue);
                        }
                    }
                }
            }
            
            if (systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
            {
                foreach (SystemTreeElement te in systemTreeElement.Childs)
                {
                    // A foreach variable cannot be passed by ref, so each child is copied into a
                    // local first.
                    SystemTreeElement st = te;
                    CollectAdditionalInformation(ref st, elementsPipeFixtureInformation, ref systemTreeSpecificElements);
                }
            }
        }

        /// <summary>
        /// Marks a tee, cross or elbow as a range fitting when a range pipe is connected to it,
        /// then records how range and distribution sides meet there. It scans each connector that
        /// is joined to exactly one other connector. A connected range pipe sets childsAreRange. A
        /// connected non-range pipe with SK equal to 1, other than the tree parent, has its
        /// matching child node and all descendants marked as sprinkler. A sprinkler child cancels
        /// the range marking. So does a parent side that ends only in range pipes. Exceptions leave
        /// whatever was already set.
        /// </summary>
        static void FittingCheck(ref SystemTreeElement systemTreeElement, Autodesk.Revit.DB.FamilyInstance fi, Autodesk.Revit.DB.ConnectorManager cm,
                                Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation, ref SystemTreeSpecificElements systemTreeSpecificElements)
        {
            try
            {
                if (systemTreeElement != null && fi != null && cm != null)
                {
                    if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    }

                    bool childsAreRange = false;

                    foreach (Autodesk.Revit.DB.Connector c in cm.Connectors)
                    {
                        // An unconnected connector, or one with several references, adds nothing
                        // here.
                        if (c != null && c.AllRefs != null && c.AllRefs.Size == 1)
                        {
                            foreach (Autodesk.Revit.DB.Connector item in c.AllRefs)
                            {
                                // The connector on the parent side is included too, so a range
                                // pipe feeding the fitting also sets childsAreRange here; the
                                // parent test further down is what can take that back.
                                if (item != null && item.Owner != null && item.Owner.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                                {
                                    if (IsRangePipe(item.Owner))
                                    {
                                        childsAreRange = true;
                                    }
                                    if (!IsRangePipe(item.Owner) && elementsPipeFixtureInformation != null)
                                    {
                                        if (elementsPipeFixtureInformation.ContainsKey(item.Owner.Id.IntegerValue.ToString()))
                                        {
                                            if (elementsPipeFixtureInformation[item.Owner.Id.IntegerValue.ToString()].SK == 1)
                                            {
                                                if (systemTreeElement.Childs != null)
                                                {
                                                    // The tree parent is excluded, so the pipe feeding
                                                    // the fitting is not turned into a sprinkler branch;
                                                    // the match against child nodes is by element id.
                                                    if (systemTreeElement.Parent == null || (systemTreeElement.Parent != null && systemTreeElement.Parent.Id.IntegerValue != item.Owner.Id.IntegerValue))
                                                    {
                                                        foreach (SystemTreeElement child in systemTreeElement.Childs)
                                                        {
                                                            if (child.Id.IntegerValue == item.Owner.Id.IntegerValue)
                                                            {
                                                                SystemTreeElement nestedChild = child;
                                                                if (child.SystemTreeElementAdditionalInfo == null)
                                                                {
                                                                    child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                                                }
                                                                child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                                                                systemTreeSpecificElements.sprinklerLeaves.Add(child.Id.IntegerValue);
                                                                // The child itself is marked and listed here; the
                                                                // recursive call then covers only its descendants.
                                                                SetSprinklerPipeTypeForChildren(ref nestedChild, ref systemTreeSpecificElements);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    bool childsAreNotSprinkler = true;

                    if (systemTreeElement.Childs != null)
                    {
                        foreach (SystemTreeElement child in systemTreeElement.Childs)
                        {
                            // A sprinkler child, whether marked just above or earlier, rules out a
                            // range fitting.
                            if (child.SystemTreeElementAdditionalInfo != null && child.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Sprinkler)
                            {
                                childsAreRange = false;
                                childsAreNotSprinkler = false;
                            }
                        }
                    }

                    bool parentOnlyRange = false;
                    if (systemTreeElement.Parent != null)
                    {
                        CheckParentForRange(systemTreeElement.Parent, ref parentOnlyRange);
                    }

                    // Example: when the parent node is itself a range pipe, parentOnlyRange
                    // becomes true. With no sprinkler child, the fitting is then not marked as a
                    // range fitting, even though that pipe set childsAreRange above.
                    if (parentOnlyRange && childsAreNotSprinkler)
                    {
                        childsAreRange = false;
                    }

                    // The sides around the fitting are counted as range or distribution, parent
                    // side first and then each child, to choose the connection type.
                    if (childsAreRange)
                    {
                        try
                        {
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Range;
                            int rangeSprinklerCount = 0;
                            int rangeSprinklerPipesCount = 0;
                            int distributionTypeCount = 0;

                            // An invisible-point parent has no element, so it is treated as a
                            // parent that is not a pipe.
                            if (systemTreeElement.Parent != null && systemTreeElement.Parent.Element != null && systemTreeElement.Parent.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                            {
                                // A parent that is a pipe curve counts as a range or a
                                // distribution side; a parent of any other kind, or no parent at
                                // all, counts as one distribution side.
                                if (!IsRangePipe(systemTreeElement.Parent.Element))
                                {
                                    distributionTypeCount += 1;

                                }
                                else
                                {
                                    rangeSprinklerPipesCount += 1;
                                }
                            }
                            else
                            {
                                distributionTypeCount += 1;
                            }

                            if (systemTreeElement.Childs != null)
                            {
                                foreach (SystemTreeElement child in systemTreeElement.Childs)
                                {
                                    // A child without an element counts as distribution, because
                                    // IsRangePipe returns false for null; the else branch is
                                    // reached only for range pipes, so child.Element is set there.
                                    if (!IsRangePipe(child.Element))
                                    {
                                        distributionTypeCount += 1;
                                    }
                                    else
                                    {
                                        // RangeSprinklerCount is the sum of SK over the range-pipe
                                        // children that have an entry in the dictionary.
                                        if (elementsPipeFixtureInformation.ContainsKey(child.Element.Id.IntegerValue.ToString()))
                                        {
                                            rangeSprinklerCount += elementsPipeFixtureInformation[child.Element.Id.IntegerValue.ToString()].SK;
                                        }
                                        rangeSprinklerPipesCount += 1;
                                    }
                                }
                            }
                            systemTreeElement.SystemTreeElementAdditionalInfo.RangeSprinklerCount = rangeSprinklerCount;
                            // Sided means one range side with one or two distribution sides.
                            // Example: a tee fed by a distribution pipe, with a range child of SK
                            // 3 and a distribution child, gives 1 range and 2 distribution, so it
                            // is Sided with RangeSprinklerCount 3. An elbow from a distribution
                            // pipe into a range pipe gives 1 and 1, so it is also Sided.
                            if (rangeSprinklerPipesCount == 1 && distributionTypeCount == 2
                                || (rangeSprinklerPipesCount == 1 && distributionTypeCount == 1))
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Sided;
                            }
                            else if ((rangeSprinklerPipesCount == 2 && distributionTypeCount == 1) || (rangeSprinklerPipesCount > 1 && rangeSprinklerPipesCount == distributionTypeCount))
                            {
                                // Example: a tee fed by a distribution pipe with range children of
                                // SK 2 and 4 gives 2 range and 1 distribution, so it is Centerd
                                // with RangeSprinklerCount 6. A cross with 2 range and 2
                                // distribution sides is also Centerd. Any other mix, such as 3
                                // range and 1 distribution, leaves RangeConnectionType as it was.
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Centerd;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Marks every descendant of the given node as part of a sprinkler branch. Each descendant
        /// id goes into sprinklerLeaves, and descendants that are pipe curves also get
        /// PipeAssignedType.Sprinkler. The given node itself is not touched here.
        /// </summary>
        static void SetSprinklerPipeTypeForChildren(ref SystemTreeElement systemTreeElement, ref SystemTreeSpecificElements systemTreeSpecificElements)
        {
            if (systemTreeElement != null && systemTreeElement.Childs != null)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                    {
                        if (child.SystemTreeElementAdditionalInfo == null)
                        {
                            child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                        }
                        child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                    }
                    // Fittings are listed as well, even though their type is not changed; the
                    // listing is what makes CollectAdditionalInformation skip them.
                    systemTreeSpecificElements.sprinklerLeaves.Add(child.Id.IntegerValue);
                    if (child.Childs != null)
                    {
                        SystemTreeElement st = child;
                        SetSprinklerPipeTypeForChildren(ref st, ref systemTreeSpecificElements);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for an element in the pipe curve category whose range-pipe parameter
        /// exists, is a yes/no parameter and has the value 1. Ducts, fittings, null elements,
        /// elements without a category, and any exception give false.
        /// </summary>
        public static bool IsRangePipe(Element e)
        {
            try
            {
                if (e != null && e.Category != null && e.Category.Id != ElementId.InvalidElementId && e.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves)
                {
                    Parameter p = e.get_Parameter(SystemGlobalParameters.ParameterName_RangePipe);
                    if (p != null && p.Definition.ParameterType == ParameterType.YesNo
                        && p.AsInteger() == 1)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Walks the whole tree and starts one numbering chain at every range fitting that is not
        /// yet numbered.
        /// </summary>
        public static void CountRangeNumber(ref SystemTreeElement systemTreeElement, bool begining, Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation)
        {
            if (systemTreeElement.SystemTreeElementAdditionalInfo != null &&
                systemTreeElement.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range &&
                !systemTreeElement.SystemTreeElementAdditionalInfo.RNCounted)
            {
                // A chain marks each range fitting it reaches as RNCounted, so a fitting already
                // numbered by an earlier chain does not start a new chain from 1.
                CountRangeNumber(ref systemTreeElement, elementsPipeFixtureInformation);
            }
            // Children are visited whether or not a chain started here, and range pipes are not
            // skipped, so range fittings behind range branches are also found.
            if (systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    SystemTreeElement st = child;
                    CountRangeNumber(ref st, true, elementsPipeFixtureInformation);
                }
            }
        }

        /// <summary>
        /// Numbers the chain of range fittings that starts at the given fitting, which gets
        /// RangeNumber 1. The walk continues through every child except range-pipe children. It
        /// therefore follows distribution pipes and fittings but never enters a range branch. Once
        /// the walk is done, every collected fitting has its values written out by
        /// SetParametersForDistributionFittings.
        /// </summary>
        public static void CountRangeNumber(ref SystemTreeElement systemTreeElement, Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation)
        {
            List<SystemTreeElement> rangeNumberElements = new List<SystemTreeElement>();
            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
            {
                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
            }
            systemTreeElement.SystemTreeElementAdditionalInfo.RNCounted = true;
            systemTreeElement.SystemTreeElementAdditionalInfo.RangeNumber = 1;
            rangeNumberElements.Add(systemTreeElement);

            if (systemTreeElement.Childs != null)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    if (child.Element != null
                        && child.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves
                        && IsRangePipe(child.Element))
                    {
                        continue;
                    }
                    SystemTreeElement st = child;
                    CountRangeNumber(ref st, ref rangeNumberElements);
                }
            }
            if (rangeNumberElements != null && rangeNumberElements.Count > 0)
            {
                SetParametersForDistributionFittings(rangeNumberElements, elementsPipeFixtureInformation);
            }
        }

        /// <summary>
        /// Writes the computed values into Revit parameters on each collected element: the
        /// connection type as text, NPF from the dictionary's SK, the range sprinkler count and the
        /// range number. Each parameter is written only if it exists on the element with the
        /// expected storage type; otherwise it is skipped. Setting parameters changes the document,
        /// so a Revit transaction must be open.
        /// </summary>
        static void SetParametersForDistributionFittings(List<SystemTreeElement> rangeNumberElements, Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation)
        {
            foreach (SystemTreeElement child in rangeNumberElements)
            {
                if (child != null && child.Element != null && child.SystemTreeElementAdditionalInfo != null)
                {
                    Parameter parameterRangeConnectionType = child.Element.get_Parameter(SystemGlobalParameters.ParameterName_RangeConnectionType);
                    if (parameterRangeConnectionType!= null && parameterRangeConnectionType.StorageType == StorageType.String)
                    {
                        // The enum member's name is written as text, spelled as declared, such as
                        // Centerd.
                        parameterRangeConnectionType.Set(child.SystemTreeElementAdditionalInfo.RangeConnectionType.ToString());
                    }
                    if (elementsPipeFixtureInformation != null)
                    {
                        // NPF is written only for elements that have an entry in the dictionary,
                        // and it takes that entry's SK.
                        if (elementsPipeFixtureInformation.ContainsKey(child.Element.Id.IntegerValue.ToString()))
                        {
                            Parameter pNPF = child.Element.get_Parameter(SystemGlobalParameters.ParameterName_NPF);
                            if (pNPF != null && pNPF.StorageType == StorageType.Integer)
                            {
                                pNPF.Set(elementsPipeFixtureInformation[child.Element.Id.IntegerValue.ToString()].SK);
                            }
                        }
                    }

                    Parameter pRangeSprinklersCount = child.Element.get_Parameter(SystemGlobalParameters.ParameterName_RangeSprinklersCount);
                    if (pRangeSprinklersCount != null && pRangeSprinklersCount.StorageType == StorageType.Integer)
                    {
                        pRangeSprinklersCount.Set(child.SystemTreeElementAdditionalInfo.RangeSprinklerCount);
                    }

                    Parameter pRangeNumber = child.Element.get_Parameter(SystemGlobalParameters.ParameterName_RangeNumber);
                    if (pRangeNumber != null && pRangeNumber.StorageType == StorageType.Integer)
                    {
                        pRangeNumber.Set(child.SystemTreeElementAdditionalInfo.RangeNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each range fitting reached to the chain. Every fitting already collected has its
        /// RangeNumber raised by one before the new fitting is added with 1, so the numbers count
        /// down toward the far end. Example: fittings A, B and C met in that order end with 3, 2
        /// and 1. Fittings are collected depth first across all branches, so fittings on sibling
        /// branches share one sequence. Range-pipe children are skipped, as in the overload that
        /// starts the chain.
        /// </summary>
        public static void CountRangeNumber(ref SystemTreeElement systemTreeElement, ref List<SystemTreeElement> rangeNumberElements)
        {
            if (systemTreeElement.SystemTreeElementAdditionalInfo != null &&
                systemTreeElement.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
            {
                foreach (SystemTreeElement child in rangeNumberElements)
                {
                    child.SystemTreeElementAdditionalInfo.RangeNumber += 1;
                }
                systemTreeElement.SystemTreeElementAdditionalInfo.RNCounted = true;
                systemTreeElement.SystemTreeElementAdditionalInfo.RangeNumber = 1;
                rangeNumberElements.Add(systemTreeElement);
            }
            if (systemTreeElement.Childs != null)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    if (child.Element != null
                        && child.Element.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves
                        && IsRangePipe(child.Element))
                    {
                        continue;
                    }
                    SystemTreeElement st = child;
                    CountRangeNumber(ref st, ref rangeNumberElements);
                }
            }
        }
        /// <summary>
        /// Builds a SystemTreeElement tree from a picked MEPCurve and returns its root, or null
        /// when the curve has no location curve or connector manager. The cast below throws for any
        /// other element type. The picked point is projected onto the curve and used to choose the
        /// connector the walk leaves from. For a pipe with tap connectors picked away from that
        /// connector, the taps in between are first built as an invisible-point subtree under the
        /// root. The main walk then continues from a second node for the same pipe.
        /// </summary>
        public SystemTreeElement BuildLineTreeWithInvisiblePoints(Autodesk.Revit.DB.Element eSystem, Autodesk.Revit.DB.Reference r,
                                                    XYZ startPointP = null, TreeWalkDirection.Direction direction = TreeWalkDirection.Direction.Bidirectional)
        {
            //Define root element of tree which will be built
            SystemTreeElement root = null;

            //Define lists of basic building objects
            List<Autodesk.Revit.DB.ElementId> walkedElementsLI = new List<Autodesk.Revit.DB.ElementId>();
            List<SystemTreeElement> walkedTreeElements = new List<SystemTreeElement>();

            SetSystemTypeEnumeration(eSystem);

            bool SknNotInRange = false;
            TreeWalkDirection twd = null;

            // For a directional walk, a system type whose text contains the return or supply
            // direction marker sets SknNotInRange, which both tree builders receive. The duct
            // system type parameter is tried first, and the piping one is used when the element
            // has none.
            if (direction != TreeWalkDirection.Direction.Bidirectional)
            {
                twd = new TreeWalkDirection(direction);
                Parameter sn = eSystem.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM) ?? eSystem.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                if (sn != null)
                {
                    // A string parameter is read directly; otherwise the parameter's display text
                    // is used.
                    string snText = sn.StorageType == StorageType.String ? sn.AsString() : sn.AsValueString();
                    if (snText != null && (snText.IndexOf(SystemGlobalParameters.returnDirection) >= 0
                        || snText.IndexOf(SystemGlobalParameters.supplyDirection) >= 0))
                    {
                        SknNotInRange = true;
                    }
                }
            }

            MEPCurve me = (MEPCurve)(eSystem);
            Curve locCurve = null;
            Autodesk.Revit.DB.ConnectorManager cm = me.ConnectorManager;
            if (me.Location != null && me.Location is LocationCurve)
                locCurve = (me.Location as LocationCurve).Curve;

            if (locCurve != null && cm != null)
            {
                Autodesk.Revit.DB.Connector connectorToGoFrom = null;
                SystemTreeElement seWalked = null;
                SystemTreeElement newChild = null;
                root = new SystemTreeElement(eSystem);
                Autodesk.Revit.DB.XYZ p = null;
                // A reference's global point takes precedence over startPointP.
                if (r == null)
                {
                    p = startPointP;
                }
                else
                {
                    p = r.GlobalPoint;
                }

                // The location curve is treated as a straight Line; the projected point drives
                // both the choice of start connector for tap pipes and the tap segment built
                // further down.
                XYZ projectedPoint = PelreLia.Revit.BID.ExtentionsLC.Common.MyGeometry.GetPointProjectedPerpendicular(locCurve as Autodesk.Revit.DB.Line, p);
                // The start connector is chosen by flow direction for a directional walk, by point
                // and nearest tap for pipes with more than two connectors, and otherwise as the
                // connector nearest the picked point.
                if (twd != null)
                {
                    GetConnectorToGoFromForDirectionalMepCurve(twd, cm, ref connectorToGoFrom, locCurve);
                }
                else if (cm.Connectors.Size > 2)
                {
                    //pipes with tap conectors
                    GetEndConnectorToGoFromByPointAndNearestTapConnector(locCurve, cm, ref connectorToGoFrom, projectedPoint, _commandData.Application.ActiveUIDocument.Document);
                }
                else
                {
                    //2 connectors
                    connectorToGoFrom = GetNearestConnectorToReferenceGlobalPoint(eSystem, p, connectorToGoFrom, _commandData.Application.ActiveUIDocument);
                }
                if (direction == TreeWalkDirection.Direction.Bidirectional)
                {
                    // Add throws if this pipe is already in elementConnectors, so the dictionary
                    // must not already hold it from an earlier build. connectorToGoFrom is also assumed to be
                    // non-null here.
                    elementConnectors.Add(eSystem.Id.IntegerValue, new Dictionary<XYZ, SystemTypeEnumeration.ConnectorFlowDirection>());
                    // Keys are connector origins: the start connector is recorded as OUT and each
                    // other end connector as IN.
                    elementConnectors[eSystem.Id.IntegerValue].Add(connectorToGoFrom.Origin, SystemTypeEnumeration.ConnectorFlowDirection.OUT);

                    foreach (Connector c in cm.Connectors)
                    {
                        // The 0.001 test keeps the start connector itself out, and the 0.0001 test
                        // against both curve end points keeps only end connectors, so tap
                        // connectors along the pipe get no entry here.
                        if (c.Origin.DistanceTo(connectorToGoFrom.Origin) > 0.001)
                        {
                            if (c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 0)) < 0.0001
                            ||
                            c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 1)) < 0.0001)
                            {
                                if (elementConnectors.ContainsKey(eSystem.Id.IntegerValue)
                                && !elementConnectors[eSystem.Id.IntegerValue].ContainsKey(c.Origin))
                                {
                                    elementConnectors[eSystem.Id.IntegerValue].Add(c.Origin, SystemTypeEnumeration.ConnectorFlowDirection.IN);
                                }
                            }
                        }
                    }
                }

                // coupleTreeSplit is passed by ref to both builder calls, so a split recorded
                // while building the tap subtree is seen by the main walk.
                bool firstPipeWithTapsCreated = false;
                bool coupleTreeSplit = false;
                //Draw line between taping first connector origin and connector origin
                if (cm.Connectors.Size > 2 && projectedPoint.DistanceTo(connectorToGoFrom.Origin) > 0.04)
                {
                    
                    SystemTreeElement pointElementTree = null;
                    // The tap segment is built only for a pipe with more than two connectors whose
                    // projected pick lies more than 0.04 from the start connector. The bounded
                    // line runs from the pick to the start connector. Only tap connectors lying on
                    // it, in that direction, are grouped for the invisible-point subtree, and
                    // their points, the keys of pointConnectorDictionary, go to the builder.
                    Autodesk.Revit.DB.Line testingline = _commandData.Application.ActiveUIDocument.Document.Application.Create.NewLineBound(projectedPoint, connectorToGoFrom.Origin);
                    Dictionary<XYZ, Autodesk.Revit.DB.Connector> pointConnectorDictionary = new Dictionary<XYZ, Autodesk.Revit.DB.Connector>();
                    Dictionary<int, List<XYZ>> pointInvisibleTaps = CollectAndGroupConnectorDictionaryWhichLieOnLineWithDirection(projectedPoint, cm, testingline, locCurve, (connectorToGoFrom.Origin - projectedPoint).Normalize(), ref pointConnectorDictionary, twd);
                    if (pointInvisibleTaps != null && pointInvisibleTaps.Count > 0)
                    {
                        // firstPipeWithTapsId names the root pipe only while
                        // BuildTreeWithInvisible runs and is reset to null right after.
                        firstPipeWithTapsId = root.Element.Id;
                        pointElementTree = null;
                        seWalked = BuildTreeWithInvisible(firstPipeWithTapsCreated, ref coupleTreeSplit, pointInvisibleTaps, cm, ref root, walkedElementsLI, walkedTreeElements, pointConnectorDictionary.Keys.ToList(), ref pointElementTree, SknNotInRange, direction);
                        if (seWalked != null)
                        {
                            root.AddChild(seWalked);

                            // A second node for the same pipe is hung at the end of the tap
                            // subtree: under pointElementTree when the builder returned one,
                            // otherwise under seWalked. The main walk starts from that node, so
                            // the pipe appears twice in the tree, as the root and as the
                            // continuation past its taps.
                            newChild = new SystemTreeElement(root.Element);
                            if (pointElementTree == null)
                            {
                                seWalked.AddChild(newChild);
                            }
                            else
                            {
                                pointElementTree.AddChild(newChild);
                            }
                        }
                        firstPipeWithTapsId = null;
                    }
                }

                // Without a tap subtree the main walk starts from the root itself; in both cases
                // it leaves through connectorToGoFrom.
                if(newChild != null)
                {
                    SystemTreeElement items = null;
                    BuildSystemTreeWithInvisiblePoints(firstPipeWithTapsCreated, ref coupleTreeSplit, connectorToGoFrom, newChild, walkedElementsLI, walkedTreeElements, true, ref items, SknNotInRange, direction);
                }
                else
                {
                    SystemTreeElement items = null;
                    BuildSystemTreeWithInvisiblePoints(firstPipeWithTapsCreated, ref coupleTreeSplit, connectorToGoFrom, root, walkedElementsLI, walkedTreeElements, true, ref items, SknNotInRange, direction);
                }
            }
            return root;
        }

        /// <summary>
        /// Picks the first connector that is not logical, belongs to the HVAC or piping domain, has
        /// the direction that the TreeWalkDirection reports as flow out, and lies within 0.0001 of
        /// either end of the location curve. If none qualifies, connectorToGoFrom keeps the value
        /// it came in with.
        /// </summary>
        private void GetConnectorToGoFromForDirectionalMepCurve(TreeWalkDirection d, Autodesk.Revit.DB.ConnectorManager cm, ref Autodesk.Revit.DB.Connector connectorToGoFrom, Autodesk.Revit.DB.Curve locCurve)
        {
            foreach (Autodesk.Revit.DB.Connector c in cm.Connectors)
            {
                if (c.ConnectorType != ConnectorType.Logical)
                {
                    if (c.Domain == Domain.DomainHvac || c.Domain == Domain.DomainPiping)
                    {
                        if (c.Direction == d.GetFlowOut())
                        {
                            if (c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 0)) < 0.0001
                              ||
                              c.Origin.DistanceTo(MyGeometry.GetEndPoint(locCurve, 1)) < 0.0001)
                            {
                                connectorToGoFrom = c;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
