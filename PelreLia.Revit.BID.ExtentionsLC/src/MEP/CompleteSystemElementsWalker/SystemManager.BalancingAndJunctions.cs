/*
 * Balances the pressure drops of a closed supply-and-return piping system, and sorts the fittings
 * and pipes of a system tree into sprinkler-related kinds. BuildBalancingTrees walks the Revit
 * connector graph from a supply element and a return element into two SystemTreeElement trees. It
 * records each tree's leaves, splices out nodes that lack the balancing parameter and fills in
 * line drops. BalanceSystem then works bottom-up and writes into each sibling branch the extra
 * drop that matches it to the worst branch. A section is measured by going down one tree to a leaf
 * and back up the other tree through the leaf with the same element Id, so both trees and both
 * leaf dictionaries must come from the same BuildBalancingTrees call. Separately, the static
 * CollectAdditionalInformationForSystemWithInvisiblePoints walks a tree top-down and, through
 * JunctionCheck and its helpers, writes range, on-range, sprinkler or distribution tags into each
 * node's SystemTreeElementAdditionalInfo.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        /// <summary>
        /// Moves the common part of a sibling set's PressureDropB up to their shared parent. For
        /// example, siblings at 3 and 5 become 0 and 2, and the parent gets 3. The set must be
        /// non-empty, because set[0] supplies the parent. Every member and the parent must carry
        /// the PressureDropB parameter, because the parameter is set without a null check.
        /// </summary>
        void BalanceSet( List<SystemTreeElement> set)
        {
            // Starts at double.MaxValue so that the first sibling always sets the minimum.
            double          min     = double.MaxValue;
            SystemTreeElement parent= set[0].Parent;

            foreach( SystemTreeElement e in set)
            {
                if( e.PressureDropB < min)
                    min = e.PressureDropB;
            }

            foreach( SystemTreeElement e in set)
            {
                Parameter   p   = e.Element.get_Parameter( SystemGlobalParameters.PressureDropB_ParameterName);

                // Subtracting the smallest value leaves the least-resistant sibling at exactly
                // zero and keeps all the others non-negative.
                e.PressureDropB = e.PressureDropB - min;
                p.Set( e.PressureDropB);
                e.Optimized     = true;
            }

            Parameter   ppd = parent.Element.get_Parameter( SystemGlobalParameters.PressureDropB_ParameterName);

            // The parent takes the removed minimum, both on the tree node and in the model
            // parameter, so the total drop along each branch is unchanged.
            parent.Balanced = true;
            parent.PressureDropB = min;
            ppd.Set( min);
        }

        /// <summary>
        /// Call this before BalanceSystem, because it creates the root nodes, both element lists
        /// and the leaf dictionaries that the balancing methods read. Each call discards the trees
        /// of the previous call.
        /// </summary>
        public void BuildBalancingTrees( Element eSupply, Element eReturn)
        {
            elementsSupply = new List<SystemTreeElement>();
            elementsReturn = new List<SystemTreeElement>();
            leavesSupply = new Dictionary<ElementId, SystemTreeElement>();
            leavesReturn = new Dictionary<ElementId, SystemTreeElement>();

            // One visited list is shared by the whole recursive walk of a tree, so each element Id
            // enters that tree only once and connector loops end.
            List<ElementId> visited = new List<ElementId>();

            teSupply    = new SystemTreeElement( eSupply);
            teReturn    = new SystemTreeElement( eReturn);

            BuildTree( new TreeWalkDirection( TreeWalkDirection.Direction.Supply), teSupply, visited, elementsSupply, leavesSupply);
            // Clearing the list between the walks lets the same element appear in both trees.
            // GetSectionPressureDrop depends on this when it crosses from one tree's leaf to the
            // other tree's leaf with the same Id.
            visited.Clear();
            BuildTree( new TreeWalkDirection( TreeWalkDirection.Direction.Return), teReturn, visited, elementsReturn, leavesReturn);

            // Pruning runs after both walks, because it works on the finished element lists. It
            // runs before the line drops are computed, so those drops are computed on the pruned
            // trees.
            BuildBalancingTree( elementsSupply);
            BuildBalancingTree( elementsReturn);

            SetLineDropBalanced( elementsSupply, new TreeWalkDirection( TreeWalkDirection.Direction.Supply));
            SetLineDropBalanced( elementsReturn, new TreeWalkDirection( TreeWalkDirection.Direction.Return));
        }

        /// <summary>
        /// Fills TotalLineDrop for each element that has the PressureDropB parameter. BuildLine
        /// builds a separate line for the element, the matching Calculate…Line fills that line, and
        /// the line root's TotalLineDrop is copied onto the element. Elements without the parameter
        /// keep their existing TotalLineDrop.
        /// </summary>
        public void SetLineDropBalanced( List<SystemTreeElement> elements, TreeWalkDirection direction)
        {
            foreach( SystemTreeElement e in elements)
            {
                Parameter   pdrop   = e.Element.get_Parameter( SystemGlobalParameters.PressureDropB_ParameterName);

                // The null test skips the nodes that BuildBalancingTree marked balanced for
                // lacking the parameter, so no line is built for them.
                if( pdrop != null)
                {
                    SystemTreeElement   parent  = BuildLine( e.Element, direction);

                    if( direction.WalkDirection == TreeWalkDirection.Direction.Supply)
                        CalculateSupplyLine( parent, true);
                    else
                        CalculateReturnLine( parent, true);

                    e.TotalLineDrop = parent.TotalLineDrop;
                }
            }
        }

         /// <summary>
         /// Runs at most 10 passes over both trees and stops after the first pass in which both
         /// return true. If no pass succeeds, the method returns without any signal, and some
         /// branches stay unbalanced.
         /// </summary>
         public void BalanceSystem()
        {
            bool    fopt    = false;

            for( int i = 0; !fopt && i < 10; ++i)
            {
                fopt = BalanceSystem( teSupply, new TreeWalkDirection( TreeWalkDirection.Direction.Supply));
                // The non-short-circuit & always runs the return-side pass, even when the supply
                // side failed, so both trees make progress in every pass.
                fopt = fopt & BalanceSystem( teReturn, new TreeWalkDirection( TreeWalkDirection.Direction.Return));
            }
        }

        /// <summary>
        /// Balances one subtree in post-order: children first, then this node's branches against
        /// each other. It returns false as soon as a deeper branch, or this node's sections, cannot
        /// be settled yet. Nodes already marked balanced keep that mark, so a later pass continues
        /// where this one stopped.
        /// </summary>
        bool BalanceSystem( SystemTreeElement tree, TreeWalkDirection direction)
        {
            bool                optimized       = true;

            // Children that are already balanced are not walked again. They still take part in the
            // sibling comparison below.
            foreach( SystemTreeElement child in tree.Childs)
            {
                if( child.Balanced == true)
                    continue;

                optimized = optimized & BalanceSystem( child, direction);
            }

            // A failed subtree leaves this node's children untouched, because their section drops
            // would pass through nodes that are not balanced yet.
            if( optimized == false)
                return optimized;

            // Zero or one child gives nothing to balance against. The lone child is only marked
            // balanced, and its PressureDropB is left as it is.
            if( tree.Childs.Count < 2)
            {
                foreach( SystemTreeElement child in tree.Childs)
                {
                    child.Balanced                 = true;
                    SetLeavesBalanced( child);
                }

                return true;
            }

            // The maximum starts at 0.0, so a branch total at or below zero never becomes the
            // reference.
            double  maxPressureDrop = 0.0;
            ElementId   idSection   = null;

            foreach( SystemTreeElement child in tree.Childs)
            {
                GetSectionResult    gsr = GetSectionPressureDrop( child, direction);
                // A branch's total is its own drop, its line drop, and the drop of the section
                // that runs from it to the next node that is not balanced.
                double              pd  = child.PressureDrop + child.TotalLineDrop + gsr.sectionDrop;

                // All sibling sections must end at the same node before the siblings can be
                // compared. If one ends elsewhere, the method returns false before anything is
                // written, and a later pass retries.
                if( idSection == null)
                    idSection = gsr.lastId;
                else if( idSection != gsr.lastId)
                    return false;

                if( pd > maxPressureDrop)
                    maxPressureDrop = pd;
            }

            // The second loop computes the same section totals again, because the first loop keeps
            // only the maximum.
            foreach( SystemTreeElement child in tree.Childs)
            {
                GetSectionResult    gsr = GetSectionPressureDrop( child, direction);
                double              pd  = child.PressureDrop + child.TotalLineDrop + gsr.sectionDrop;

                Parameter           p   = child.Element.get_Parameter( SystemGlobalParameters.PressureDropB_ParameterName);
                if( p != null)
                    p.Set( maxPressureDrop - pd);
                // Each branch receives the gap to the worst branch. For example, totals of 4 and 7
                // give 3 and 0, so both branches reach 7.
                child.PressureDropB = maxPressureDrop - pd;
                child.Balanced      = true;
                SetLeavesBalanced( child);
            }

            return true;
        }

        /// <summary>
        /// Copies the balanced mark to the node with the same Id in each leaf dictionary. On the
        /// opposite tree that node is a different object, and GetSectionPressureDrop reads its
        /// flag.
        /// </summary>
        void SetLeavesBalanced( SystemTreeElement e)
        {
            if( leavesSupply.ContainsKey( e.Id) == true)
                leavesSupply[e.Id].Balanced = true;

            if( leavesReturn.ContainsKey( e.Id) == true)
                leavesReturn[e.Id].Balanced = true;
        }

        /// <summary>
        /// Sums the drop from just below e to the next node that is not balanced, and returns that
        /// node's Id with the sum. e's own drops are left to the caller. The walk follows only the
        /// first child at each level.
        /// </summary>
        GetSectionResult GetSectionPressureDrop( SystemTreeElement e, TreeWalkDirection direction)
        {
            SystemTreeElement   leaf    = e;
            double              totalDrop = 0.0;

            while( leaf.Childs.Count > 0)
            {
                leaf = leaf.Childs[0];
                // Every node passed adds its line drop, including the node where the walk stops.
                // The stopping node's TotalPressureDrop is not added.
                totalDrop = totalDrop + leaf.TotalLineDrop;

                // Example: under e, child a is balanced with line drop 1 and pressure drop 2, and
                // its child b is not balanced with line drop 0.5. The result is (b.Id, 3.5).
                if( leaf.Balanced == false)
                    return new GetSectionResult( leaf.Id, totalDrop);

                totalDrop = totalDrop + leaf.TotalPressureDrop;
            }

            // A leaf is only reached by passing through balanced nodes. From there the walk
            // crosses into the other tree's leaf with the same element Id and climbs its Parent
            // chain. That Id must be a key of the opposite leaf dictionary, or the indexer throws.
            // The crossed leaf is the same element on the other side: it adds its drop there, but
            // not its valve, which is set here or was counted on the way down.
            if( direction.WalkDirection == TreeWalkDirection.Direction.Supply)
                leaf = leavesReturn[leaf.Id];
            else
                leaf = leavesSupply[leaf.Id];

            // The crossed leaf adds its own PressureDrop here, but not its TotalPressureDrop.
            totalDrop = totalDrop + leaf.TotalLineDrop + leaf.PressureDrop;

            // The climb on the other side starts at the crossed leaf's parent, so the leaf is not
            // counted twice.
            leaf = leaf.Parent;

            // If every node up to the root is balanced, the section ends at the topmost node
            // reached.
            SystemTreeElement  sectionID    = leaf;

            for( ; leaf != null; leaf = leaf.Parent)
            {
                totalDrop = totalDrop + leaf.TotalLineDrop;

                if( leaf.Balanced == false)
                    return new GetSectionResult( leaf.Id, totalDrop);

                totalDrop = totalDrop + leaf.TotalPressureDrop;
                sectionID = leaf;
            }

            return new GetSectionResult( sectionID.Id, totalDrop);
        }


        /// <summary>
        /// Splices out every node without the PressureDropB parameter that has both a parent and
        /// children, and hands its children to its parent. Roots and leaves without the parameter
        /// stay in the tree. Every node without the parameter is marked balanced, so BalanceSystem
        /// does not walk into it.
        /// </summary>
        private void BuildBalancingTree( List<SystemTreeElement> elements)
        {
            //  Eliminate useless nodes: rout without real elements
            foreach( SystemTreeElement e in elements)
            {
                Parameter   p   = e.Element.get_Parameter( SystemGlobalParameters.PressureDropB_ParameterName);;

                if( p == null)
                {
                    if( e.Parent != null && e.Childs.Count != 0)
                    {
                        e.Parent.RemoveChild( e);
                        foreach( SystemTreeElement c in e.Childs)
                            e.Parent.AddChild( c);
                    }

                    e.Balanced = true;
                }
            }
        }

        /// <summary>
        /// Builds one tree depth-first from e along the flow direction in d. Each accepted node is
        /// added to elements and, at first, to leaves. The node leaves the leaves dictionary once
        /// any child is attached, so only childless nodes remain there. It returns false when e is
        /// already visited, belongs to another system direction or has no connector manager. The
        /// caller then does not attach e.
        /// </summary>
        bool BuildTree( TreeWalkDirection d, SystemTreeElement e, List<ElementId> visited,
                        List<SystemTreeElement> elements, Dictionary<ElementId, SystemTreeElement> leaves)
        {
            if( visited.Contains( e.Id) == true)
                return false;

            Parameter   paramDirection  = e.Element.get_Parameter( BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM);

            // An element with a missing or empty classification is accepted. Only a classification
            // that does not contain the direction text rejects the element.
            if( paramDirection != null)
            {
                string  s   = paramDirection.AsString();

                if( string.IsNullOrEmpty( s) == false && s.IndexOf( d.GetDirection()) < 0)
                        return false;
            }

            ConnectorManager    cm  = null;

            // The element is marked visited before its connectors are followed, so a loop back to
            // it stops at the check above.
            visited.Add( e.Id);

            if( e.Element is MEPCurve)
            {
                MEPCurve    mc  = (MEPCurve)e.Element;
                cm = mc.ConnectorManager;
            }

            if( e.Element is FamilyInstance)
            {
                FamilyInstance  cmc = (FamilyInstance)e.Element;
                cm = cmc.MEPModel.ConnectorManager;
            }


            // Only MEPCurve and FamilyInstance elements yield connectors. Anything else is
            // rejected, though it stays in the visited list.
            if( cm == null)
                return false;

            GetElementsPreasureDrop( d, e, cm);

            elements.Add( e);
            // Adding a duplicate key would throw, but the visited check keeps each Id to one entry
            // per tree.
            leaves.Add( e.Id, e);

            foreach( Connector c in cm.Connectors)
            {
                // Only physical piping connectors that flow out in this walk's direction are
                // followed. On the far side, only connectors that flow in are accepted.
                if( c.ConnectorType != ConnectorType.Reference && c.Domain == Domain.DomainPiping && c.Direction == d.GetFlowOut())
                {
                    foreach( Connector r in c.AllRefs)
                    {
                        if( r.ConnectorType != ConnectorType.Reference && r.Direction == d.GetFlowIn())
                        {
                            // The child node is built around the element that owns the connected
                            // connector.
                            SystemTreeElement   child   = new SystemTreeElement( r.Owner);

                            if( BuildTree( d, child, visited, elements, leaves) == true)
                            {
                                e.AddChild( child);
                                leaves.Remove( e.Id);
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tags one node, then its whole subtree, in pre-order. Parents are classified before their
        /// children, so a Sprinkler pipe type that a parent's JunctionCheck pushes down is still
        /// there when the child is reached.
        /// </summary>
        public static void CollectAdditionalInformationForSystemWithInvisiblePoints(ref SystemTreeElement   systemTreeElement, Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation, ref SystemTreeSpecificElements systemTreeSpecificElements)
        {
            // Nodes listed in sprinklerLeaves are skipped with their whole subtree, because the
            // method returns before the recursion.
            if (systemTreeElement.Element != null && systemTreeSpecificElements.sprinklerLeaves.Contains(systemTreeElement.Id.IntegerValue))
            {
                return;
            }
            // From here on the node always has an info object, so the branches below can write
            // into it.
            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
            {
                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
            }
            if (systemTreeElement.Element != null)
            {
                if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                {
                    if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    }
                    systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                    systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                }
                else if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                {
                    if (systemTreeElement.Element is FamilyInstance)
                    {
                        FamilyInstance familyInstance = (FamilyInstance)systemTreeElement.Element;
                        var mechanicalFitting = familyInstance.MEPModel as MechanicalFitting;
                        // Transitions, elbows and break-into fittings are treated as junctions and
                        // go to JunctionCheck.
                        if (mechanicalFitting.PartType == PartType.Transition || mechanicalFitting.PartType == PartType.Elbow || mechanicalFitting.PartType == PartType.BreaksInto)
                        {
                            JunctionCheck(ref systemTreeElement, elementsPipeFixtureInformation);
                        }

                        else if (mechanicalFitting.PartType == PartType.Tee &&
                                        systemTreeElement.Parent != null && systemTreeElement.Parent.Element != null && systemTreeElement.Parent.Element is MEPCurve &&
                                        !IsRangePipe(systemTreeElement.Parent.Element) &&
                                        systemTreeElement.Childs != null && systemTreeElement.Childs.Count == 1 &&
                                        systemTreeElement.Childs[0].Element != null && systemTreeElement.Childs[0].Element is MEPCurve &&
                                        IsRangePipe(systemTreeElement.Childs[0].Element))
                        {
                            JunctionCheck(ref systemTreeElement, elementsPipeFixtureInformation);
                        }
                        else if (mechanicalFitting.PartType == PartType.Tee &&
                                        systemTreeElement.Parent != null && systemTreeElement.Parent.Element != null && systemTreeElement.Parent.Element is MEPCurve &&
                                        IsRangePipe(systemTreeElement.Parent.Element) &&
                                        systemTreeElement.Childs != null && systemTreeElement.Childs.Count == 1 &&
                                        systemTreeElement.Childs[0].Element != null && systemTreeElement.Childs[0].Element is MEPCurve &&
                                        IsRangePipe(systemTreeElement.Childs[0].Element))
                        {
                            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                            }
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.OnRange;
                        }
                        else if (mechanicalFitting.PartType == PartType.Cross &&
                            systemTreeElement.Parent != null && systemTreeElement.Parent.Element != null && systemTreeElement.Parent.Element is MEPCurve &&
                            IsRangePipe(systemTreeElement.Parent.Element))
                        {
                            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                            }
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.OnRange;
                        }
                    }
                }
                else if (systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    if (IsRangePipe(systemTreeElement.Element))
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Range;
                        // Each range pipe Id is recorded only once, even if the walk reaches the
                        // pipe again.
                        if (!systemTreeSpecificElements.rangePipes.Contains(systemTreeElement.Id.IntegerValue))
                        {
                            systemTreeSpecificElements.rangePipes.Add(systemTreeElement.Id.IntegerValue);
                        }
                    }
                    else if ((systemTreeElement.SystemTreeElementAdditionalInfo != null && systemTreeElement.SystemTreeElementAdditionalInfo != null && systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Sprinkler)
                         || systemTreeElement.SystemTreeElementAdditionalInfo == null)
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Distribution;
                    }
                }
            }
            else if (systemTreeElement.InvisiblePoint)
            {
                JunctionCheck(ref systemTreeElement, elementsPipeFixtureInformation);
            }

            if (systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    // The child goes through a local variable because the parameter is ref. A
                    // reassignment inside the call would change only this local, not the Childs
                    // list.
                    SystemTreeElement     mainElement =   child;
                    CollectAdditionalInformationForSystemWithInvisiblePoints(ref mainElement, elementsPipeFixtureInformation,
                                          ref systemTreeSpecificElements);
                }
            }
        }

        /// <summary>
        /// Decides whether a junction node with children is a range connection, a sprinkler fitting
        /// or neither, using facts gathered about its parent and its direct children. When the node
        /// is a range connection, it also sets the connection type and the sprinkler count. Nodes
        /// without children are left unchanged. Any exception is swallowed at several levels, which
        /// leaves whatever fields were already written.
        /// </summary>
        private static void JunctionCheck(ref SystemTreeElement systemTreeElement, Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation)
        {
            try
            {
                if (systemTreeElement != null && systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
                {
                    if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                    {
                        systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    }

                    int childHid = 0;
                    int childHOID = 0;

                    bool relatedToSprinkler = false;
                    bool isRangePipeOnParentId = false;

                    // The parent check fills isRangePipeOnParentId and both counters.
                    // CheckChildsForRange below then updates the same counters.
                    if (systemTreeElement.Parent != null)
                    {
                        CheckIfParentIsRangePipe(systemTreeElement.Parent, ref isRangePipeOnParentId, ref childHid, ref childHOID);
                    }

                    bool isOnrange = false;
                    bool shouldBeRange = true;

                    int connectWithSprinklerPipes = 0;
                    if (systemTreeElement.Childs != null)
                    {
                        bool childContainsHPipes = false;
                        CheckChildsForRange(systemTreeElement, ref childContainsHPipes, ref connectWithSprinklerPipes, ref childHid, ref childHOID);
                        if (connectWithSprinklerPipes > 0)
                        {
                            isOnrange = true;
                        }
                        // When the feeding pipe is a range pipe and every child leads to sprinkler
                        // pipes, the node is not a range connection. The last block then marks it
                        // Sprinkler. Example: two children, both counted, with a range parent.
                        if (isOnrange && isRangePipeOnParentId)
                        {
                            if (connectWithSprinklerPipes == systemTreeElement.Childs.Count)
                            {
                                relatedToSprinkler = false;
                                shouldBeRange = false;
                            }
                        }//if (isOnrange && isRangePipeOnParentId)
                    }//if (systemTreeElement.Childs != null)
                    if (shouldBeRange)
                    {
                        // Otherwise, having either sprinkler-pipe children or a range parent is
                        // enough to start as range-related. The checks below may clear this again.
                        if (isOnrange || isRangePipeOnParentId)
                        {
                            relatedToSprinkler = true;
                        }
                    }

                    bool childContainsSprinkler = false;
                    if (isRangePipeOnParentId)
                    {
                        if (systemTreeElement.Childs != null && connectWithSprinklerPipes >= 1)
                        {
                            // These counter patterns are the same ones that give Sided or Centerd
                            // below. Only for them is the subtree searched for a Range junction
                            // further down. Any other pattern clears relatedToSprinkler.
                            if ((childHid == 1 && childHOID == 2)
                            || (childHid == 1 && childHOID == 1)
                            || (childHid == 2 && childHOID == 1)
                            || (childHid > 1 && childHid == childHOID))
                            {
                                CheckChildsForDistributionFittings(systemTreeElement, ref childContainsSprinkler);
                            }
                            if (!childContainsSprinkler)
                            {
                                relatedToSprinkler = false;
                            }
                        }
                        else if (isRangePipeOnParentId && systemTreeElement.Childs != null && connectWithSprinklerPipes == 0)
                        {
                            if ((childHOID == 1 && childHid == 2)
                           || (childHOID == 1 && childHid == 1)
                           || (childHOID == 2 && childHid == 1)
                           || (childHOID > 1 && childHOID == childHid))
                            {
                                CheckChildsForDistributionFittings(systemTreeElement, ref childContainsSprinkler);
                            }
                            if (!childContainsSprinkler)
                            {
                                relatedToSprinkler = false;
                                if (systemTreeElement.SystemTreeElementAdditionalInfo == null)   
                                {
                                    systemTreeElement.SystemTreeElementAdditionalInfo = 
                                        new SystemTreeElementAdditionalInfo();
                                }
                                // With no Range junction below, the node itself becomes a
                                // sprinkler fitting, and each child branch that reaches a
                                // sprinkler is tagged as sprinkler pipe.
                                systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                                 SetChildsForSprinklerPipes(systemTreeElement);
                            }
                            
                        }
                    }//if (isRangePipeOnParentId)

                    if (relatedToSprinkler)
                    {
                        try
                        {
                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Range;
                            
                            // The counters choose the connection type. For example, (1,2) or (1,1)
                            // gives Sided, (2,1) or (3,3) gives Centerd, and (2,3) gives Unknown.
                            if ((childHid == 1 && childHOID == 2)
                                || (childHid == 1 && childHOID == 1))
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Sided;
                            }
                            else if ((childHid == 2 && childHOID == 1)
                                || (childHid > 1 && childHid == childHOID))
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Centerd;
                            }
                            else
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo.RangeConnectionType = RangeConnectionType.Unknown;
                            }

                            try
                            {
                                if (isRangePipeOnParentId)
                                {
                                    // Fed by a range pipe, the count is read from the parent's
                                    // fixture information.
                                    systemTreeElement.SystemTreeElementAdditionalInfo.RangeSprinklerCount = systemTreeElement.Parent.PipeFixtureInformation.SK;
                                }
                                else
                                {
                                    // Otherwise the count is summed over the direct children.
                                    // Fitting children are passed to CountDistributionRange.
                                    // Non-range pipes add only to the without-sprinkler count.
                                    // Range pipes add their SK from the dictionary, keyed by the
                                    // Id's integer as a string, and add one to the with-sprinkler
                                    // count.
                                    int rangeSprinklerCount = 0;
                                    int rangeWithSprinklerPipesCount = 0;
                                    int rangeWIthoutSprinklerPipesCount = 0;

                                    if (systemTreeElement.Childs != null)
                                    {
                                        foreach (SystemTreeElement child in systemTreeElement.Childs)
                                        {
                                            if (child.Element != null)
                                            {
                                                if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting) // if FITTING
                                                {
                                                    bool onlyRangeFitting = false;
                                                    CountDistributionRange(ref onlyRangeFitting, child,
                                                        ref rangeWIthoutSprinklerPipesCount,
                                                        ref rangeWithSprinklerPipesCount,
                                                        ref rangeSprinklerCount,
                                                        ref elementsPipeFixtureInformation);
                                                }
                                                else if (!IsRangePipe(child.Element))
                                                {
                                                    rangeWIthoutSprinklerPipesCount = rangeWIthoutSprinklerPipesCount + 1;
                                                }
                                                else
                                                {
                                                    if (elementsPipeFixtureInformation != null)
                                                    {
                                                        if (elementsPipeFixtureInformation.ContainsKey(child.Element.Id.IntegerValue.ToString()))
                                                        {
                                                            rangeSprinklerCount = rangeSprinklerCount +
                                                                elementsPipeFixtureInformation[child.Element.Id.IntegerValue.ToString()].SK;
                                                        }
                                                    }
                                                    rangeWithSprinklerPipesCount = rangeWithSprinklerPipesCount + 1;
                                                }
                                            }

                                            if (child.Element != null && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting && child.Childs != null)
                                            {
                                                // A fitting child with exactly one child is checked
                                                // for a range pipe further down its single-child
                                                // chain, which may tag it OnRange.
                                                if (child.Childs.Count == 1)
                                                {
                                                    CheckFittingIfIsOfTypeOnRange(child, child);
                                                }
                                            }
                                        }
                                    }
                                    // Only the summed count is stored. The two pipe counters are
                                    // not written to the node.
                                    systemTreeElement.SystemTreeElementAdditionalInfo.RangeSprinklerCount = rangeSprinklerCount;
                                }
                            }
                            catch { }
                        }
                        catch { }
                    }//if (relatedToSprinkler)
                    try
                    {
                        // This catches junctions that feed sprinkler pipes from a range pipe but
                        // did not end up as Range. The node becomes a sprinkler fitting, and its
                        // fitting children and non-range pipe children are tagged as sprinkler
                        // pipes together with everything below them.
                        if (systemTreeElement.SystemTreeElementAdditionalInfo.FittingType != FittingType.Range
                            && isOnrange
                            && connectWithSprinklerPipes > 0
                            && isRangePipeOnParentId)
                        {
                            if (systemTreeElement.SystemTreeElementAdditionalInfo == null)
                            {
                                systemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                            }

                            systemTreeElement.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                            foreach (SystemTreeElement child in systemTreeElement.Childs)
                            {
                                if (child.Element != null && (
                                                                (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting) ||
                                                                (child.Element is MEPCurve && !IsRangePipe(child.Element))
                                                            ))
                                {
                                    if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting && child.Childs.Count == 1
                                        && child.Childs[0].Element != null && child.Childs[0].Element is MEPCurve &&
                                        !IsRangePipe(child.Childs[0].Element))
                                    {
                                        if (child.SystemTreeElementAdditionalInfo == null)
                                        {
                                            child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                        }
                                        child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                                        SetAsSprinklerTypeAllLeaveas(child);
                                    }
                                    else
                                    {
                                        if (child.SystemTreeElementAdditionalInfo == null)
                                        {
                                            child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                        }

                                        child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                                        SetAsSprinklerTypeAllLeaveas(child);
                                    }
                                    // Fitting children also receive the Sprinkler fitting type, in
                                    // addition to the pipe type set just above.
                                    if (child.Element != null && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                                    {
                                        if (child.SystemTreeElementAdditionalInfo == null)
                                        {
                                            child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                        }
                                        child.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                                    }
                                }
                            }//foreach (SystemTreeElement child in SystemTreeElement.Childs)
                        }//if (SystemTreeElement.SystemTreeElementAdditionalInfo.FittingType != FittingType.Range)
                    }
                    catch { }
                }
            }
            catch { }

        }

        /// <summary>
        /// Follows a chain of single children from child downward. It tags parent OnRange at the
        /// first node that is a range pipe, or a fitting whose first child is a range pipe. parent
        /// stays the same through the recursion. In the call made from JunctionCheck, parent and
        /// child are the same node, which that caller has already checked for exactly one child.
        /// </summary>
        private static void CheckFittingIfIsOfTypeOnRange(SystemTreeElement parent, SystemTreeElement child)
        {
            if (child.Element != null)
            {
                // && binds tighter than ||. The test is either a fitting whose first child is a
                // range pipe, or the element itself being a range pipe. parent.Childs must hold one
                // child, and child.Childs at least one.
                if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting && child.Childs != null && child.Childs.Count > 0 && parent.Childs.Count == 1 &&
                    child.Childs[0].Element != null && child.Childs[0].Element is MEPCurve &&
                    IsRangePipe(child.Childs[0].Element) ||
                    child.Element is MEPCurve && IsRangePipe(child.Element))
                {
                    if (parent.SystemTreeElementAdditionalInfo == null)
                    {
                        parent.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    }
                    parent.SystemTreeElementAdditionalInfo.FittingType = FittingType.OnRange;
                    return;
                }
            }

            // The search stops where the chain branches or ends, and parent is then left untagged.
            if (child.Childs != null && child.Childs.Count == 1)
            {
                CheckFittingIfIsOfTypeOnRange(parent, child.Childs[0]);
            }
        }

        /// <summary>
        /// Tags as sprinkler pipes those direct children whose subtree contains a sprinkler,
        /// together with all their descendants. Returns true if at least one child was tagged.
        /// Branches with no sprinkler below keep their tags.
        /// </summary>
        private static bool SetChildsForSprinklerPipes(SystemTreeElement systemTreeElement)
        {
            bool result = false;
            try
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    // The flag is reset for each child, because the search does nothing when it is
                    // called with the flag already true.
                    bool childContainsSprinkler = false;
                    CheckIfSystemtTreeElemetnGoesToSprinkler(child, ref childContainsSprinkler);
                    if (childContainsSprinkler)
                    {
                        if (child.SystemTreeElementAdditionalInfo == null)
                        {
                            child.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                        }
                        child.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                        SetAsSprinklerTypeAllLeaveas(child);
                        result = true;
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Depth-first search that stops at the first element of category OST_Sprinklers. The ref flag
        /// ends the search in the callers as well.
        /// </summary>
        private static void CheckIfSystemtTreeElemetnGoesToSprinkler
            (SystemTreeElement systemTreeElement,
            ref bool sprinklerFound)
        {
            if (!sprinklerFound)
            {
                if (systemTreeElement.Element != null && systemTreeElement.Element.Category != null &&
                    systemTreeElement.Element.Category.Id != null && systemTreeElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                {
                    sprinklerFound = true;
                }
                if (!sprinklerFound && systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
                {

                    foreach (SystemTreeElement child in systemTreeElement.Childs)
                    {
                        CheckIfSystemtTreeElemetnGoesToSprinkler(child, ref sprinklerFound);
                        if (sprinklerFound)
                        {
                            break;
                        }
                    }//foreach (SystemTreeElement child in tree.Childs)
                }//if (!sprinklerFound && tree.Childs != null && tree.Childs.Count > 0)
            }
        }

        /// <summary>
        /// Searches the subtree for a junction that JunctionCheck would classify as Range, and sets
        /// the ref flag when one is found. Range pipes and everything beneath them are not
        /// searched. The flag is never cleared, and a call with it already true returns at once.
        /// </summary>
        private static void CheckChildsForDistributionFittings(SystemTreeElement systemTreeElement,
            ref bool childContainsDistributionFitting)
        {
            try
            {
                if (childContainsDistributionFitting)
                {
                    return;
                }
                if (systemTreeElement.Childs != null)
                {
                    foreach (SystemTreeElement child in systemTreeElement.Childs)
                    {
                        if (child.Element == null || !(child.Element is MEPCurve && IsRangePipe(child.Element)))
                        {

                            if (child.InvisiblePoint || (child.Element != null && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting))
                            {
                                SystemTreeElement localSystemTreeElement = child;
                                if (child.Element is FamilyInstance)
                                {
                                    FamilyInstance familyInstance = (FamilyInstance)child.Element;
                                    var mechanicalFitting = familyInstance.MEPModel as MechanicalFitting;

                                    if (mechanicalFitting.PartType == PartType.Transition
                                        || mechanicalFitting.PartType == PartType.Elbow
                                        || mechanicalFitting.PartType == PartType.BreaksInto)
                                    {
                                        // The trial classification is given an empty dictionary,
                                        // so range-pipe SK lookups inside it add nothing.
                                        JunctionCheck(ref localSystemTreeElement, new Dictionary<string, PipeFixtureInformation>());

                                    }
                                }
                                else if (child.InvisiblePoint)
                                {
                                    JunctionCheck(ref localSystemTreeElement, new Dictionary<string, PipeFixtureInformation>());
                                }

                                if (localSystemTreeElement.SystemTreeElementAdditionalInfo != null
                                    && localSystemTreeElement.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                                {
                                    childContainsDistributionFitting = true;
                                }
                                // Each fitting or invisible point examined here gets a fresh info
                                // object afterwards, whether or not JunctionCheck ran. This drops
                                // the trial's tags and any tags the node had before.
                                localSystemTreeElement.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                                if (childContainsDistributionFitting)
                                {
                                    return;
                                }
                            }
                            // After a fitting or invisible point that is not Range, and after any
                            // other non-range child, the search continues into that child's own
                            // children.
                            if (!childContainsDistributionFitting && child.Childs != null && child.Childs.Count > 0)
                            {
                                CheckChildsForDistributionFittings(child, ref childContainsDistributionFitting);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Tags every descendant of child, but not child itself, as a sprinkler pipe. Fittings and
        /// invisible points among them also become Sprinkler fittings. The callers tag child
        /// themselves before calling, and any exception stops the walk where it occurred.
        /// </summary>
        private static void SetAsSprinklerTypeAllLeaveas(SystemTreeElement child)
        {
            try
            {
                foreach (SystemTreeElement childChanged in child.Childs)
                {
                    if (childChanged.SystemTreeElementAdditionalInfo == null)
                    {
                        childChanged.SystemTreeElementAdditionalInfo = new SystemTreeElementAdditionalInfo();
                    }
                    childChanged.SystemTreeElementAdditionalInfo.PipeAssignedType = PipeAssignedType.Sprinkler;
                    if (childChanged.InvisiblePoint || (childChanged.Element != null && childChanged.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting))
                    {
                        childChanged.SystemTreeElementAdditionalInfo.FittingType = FittingType.Sprinkler;
                    }
                    if (childChanged.Childs != null && childChanged.Childs.Count > 0)
                    {
                        SetAsSprinklerTypeAllLeaveas(childChanged);
                    }
                }
            }
            catch { }
        }

    }//public class SystemManager
}
