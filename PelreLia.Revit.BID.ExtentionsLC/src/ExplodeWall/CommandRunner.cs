/*
 * Splits compound walls into separate walls, one per entry in each wall's list of new wall types,
 * laid side by side across the original thickness. Explode and ExplodeTransaction run the same
 * pipeline. It gathers eligible walls as WallInformation, records joins between them as
 * WallsToConnect through InvestigateWallsConnections, computes one offset curve per new type,
 * trims those curves at the joins, deletes the originals, then creates the new walls and restores
 * parameters and hosted family instances. A dictionary keyed by original wall id carries each
 * wall's NewWallInformation list, and the trimming passes change those curves before the creation
 * loop reads them. GetNewWallType supplies the one-layer types through a name cache.
 * Sub-transactions wrap model edits, so callers must already have a Transaction open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB.Structure;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins;
using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using System.Collections;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using WallJoins = PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
    /// <summary>
    /// Holds the command context, the active document and a wall-type cache for one run. The runner
    /// passes itself as `this` into the WallInformation and NewWallInformation constructors, so
    /// those objects are tied to this instance and its document.
    /// </summary>
    public class CommandRunner
    {
        /// <summary>
        /// Cache of wall types by name. Only GetNewWallType fills it, and it lasts as long as this
        /// runner, so a second Explode call on the same instance reuses the types found or created
        /// by the first.
        /// </summary>
        private Dictionary<string, WallType> wallTypes;
        private ExternalCommandData commandData;
        public ExternalCommandData CommandData
        {
            get
            {
                return commandData;
            }
        }
        private Document document;
        public Document Document
        {
            get
            {
                return document;
            }
        }
        /// <summary>
        /// Reads the active document once, and all element creation and deletion below goes to it.
        /// Sub-transactions read ActiveUIDocument.Document again, so the active document must not
        /// change during a run. If no document is active, ActiveUIDocument is null and this
        /// constructor throws.
        /// </summary>
        public CommandRunner(ExternalCommandData commandData)
        {
            this.commandData = commandData;
            this.document = commandData.Application.ActiveUIDocument.Document;
            this.wallTypes = new Dictionary<string, WallType>();
        }

        /// <summary>
        /// When true, ConnectWallTType and ConnectWallTType2 move a trimmed original wall by 0.0001
        /// internal units (feet) along its own line direction, right after its location curve has
        /// been replaced.
        /// </summary>
        public bool useMove;

        public bool enableJoinOnRuntime = true;

        /// <summary>
        /// Steps run in a fixed order: collect walls, record their joins, compute offset curves,
        /// trim the curves at corners, trim them at T-junctions, delete the originals, then create
        /// the new walls. The joins are read before anything is deleted, because
        /// LocationCurve.get_ElementsAtJoin only reports walls that still exist. In this entry
        /// point the corner pass also runs when one side is a one-layer wall.
        /// </summary>
        public void Explode(IList<Element> elements)
        {
            List<WallInformation> listExplodeWalls = new List<WallInformation>();
            List<WallsToConnect> listWallsToConnect = new List<WallsToConnect>();
            // Maps each original wall's integer id to its new layer walls, in the order of
            // NewWallTypeList. Every later pass reaches layers only through this map, so both ids
            // of each WallsToConnect must be keys here. That holds because joins are recorded only
            // between walls in listExplodeWalls.
            Dictionary<int, List<NewWallInformation>> dictNewWalls = new Dictionary<int, List<NewWallInformation>>();
            //retrieveing relevant walls
            FormProgressThread.Start("Explode wall");
            FormProgressThread.ProgressStatus("Collecting walls");
            FormProgressThread.ProgressMargue();
            // Only a Wall with a compound structure, a non-null layer list, a straight or arc
            // location curve, and a type list that WallInformation reports as found is kept. Any
            // other element, including curtain or stacked walls without a compound structure, is
            // skipped and left untouched in the model.
            foreach (Element element in elements)
            {
                Wall wall = element as Wall;
                if (wall != null)
                {
                    CompoundStructure cs = wall.WallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            WallInformation wi = new WallInformation(this, wall);
                            if (wi.IsArc || wi.IsLine)
                            {
                                if (wi.NewWallTypeFound)
                                {
                                    listExplodeWalls.Add(wi);

                                }
                            }
                        }
                    }
                }
            }
            //retrieving and  storing connections information
            foreach (WallInformation wi in listExplodeWalls)
            {
                InvestigateWallsConnections(listWallsToConnect, wi.Wall, listExplodeWalls);
            }
            //calculting decomposed walls
            FormProgressThread.ProgressComment("");
            FormProgressThread.ProgressStatus("Calculating new walls");
            FormProgressThread.ProgressMargue();
            foreach (WallInformation wi in listExplodeWalls)
            {
                List<NewWallInformation> listNewWalls = new List<NewWallInformation>();
                // Dictionary.Add throws ArgumentException if the same wall appears twice in the
                // input list, because its WallId is already a key.
                dictNewWalls.Add(wi.WallId, listNewWalls);
                // Running sum of the widths of the layers already placed. It moves each next
                // layer's centerline further across the original thickness.
                double totalLayersWidth = 0;
                foreach (WallType wt in wi.NewWallTypeList)
                {
                    CompoundStructure cs = wt.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            // Only layers[0] of each new type is read, so the code treats every
                            // new type as a one-layer type, which is what GetNewWallType builds.
                            // An empty layer list would throw ArgumentOutOfRangeException here.
                            double wtWidth = layers[0].Width;


                            // Signed distance from the original location line to this layer's
                            // centerline, measured along Orientation. Example: TotalThickness 0.9
                            // and layer widths 0.2, 0.5, 0.2 give offsets 0.45-0.1-0=0.35, then
                            // 0.45-0.25-0.2=0, then 0.45-0.1-0.7=-0.35. The first type sits on the
                            // side Orientation points to, and the layers only fill the thickness
                            // exactly when their widths add up to TotalThickness.
                            double offset
                                = -0.5 * wtWidth - totalLayersWidth + wi.TotalThickness / 2;

                            Curve newCurve = null;
                           
                            if(wi.IsArc)
                            {
                                // Evaluate with normalized parameter 0.5 gives the arc's midpoint.
                                // It serves as the third point when the offset arc is rebuilt
                                // below.
                                XYZ middleArc = (wi.Curve as Arc).Evaluate(0.5, true);
                                XYZ center = (wi.Curve as Arc).Center;
                                double radius = (wi.Curve as Arc).Radius;

                                XYZ endOffsetVector0;
                                XYZ endOffsetVector1;
                                XYZ middleOffsetVector;
                                // Checks whether Orientation points away from the center: one step
                                // from the start point along Orientation ends outside the radius.
                                // (center - p).Normalize() points inward, so multiplying by
                                // -offset moves a positive offset outward, in the same direction
                                // Orientation would move a straight wall. In the other case the
                                // sign is kept so that a positive offset still follows
                                // Orientation, which then points inward.
                                if ((wi.Curve.GetEndPoint(0) + wi.Orientation).DistanceTo(center) > radius)
                                {
                                    endOffsetVector0 = (center - wi.Curve.GetEndPoint(0)).Normalize() * -offset;
                                    endOffsetVector1 = (center - wi.Curve.GetEndPoint(1)).Normalize() * -offset;
                                    middleOffsetVector = (center - middleArc).Normalize() * -offset;
                                }
                                else
                                {
                                    endOffsetVector0 = (center - wi.Curve.GetEndPoint(0)).Normalize() * offset;
                                    endOffsetVector1 = (center - wi.Curve.GetEndPoint(1)).Normalize() * offset;
                                    middleOffsetVector = (center - middleArc).Normalize() * offset;
                                }

                                // Three-point arc through both offset ends and the offset
                                // midpoint. It is concentric with the original, with the radius
                                // changed by the offset. If an inward offset reached or passed the
                                // center, the points would collapse and NewArc would fail.
                                newCurve = commandData.Application.Application.Create.NewArc(wi.Curve.GetEndPoint(0) + endOffsetVector0, wi.Curve.GetEndPoint(1) + endOffsetVector1, middleArc + middleOffsetVector);
                            }
                            if(wi.IsLine)
                            {
                                // A straight wall is shifted as a whole: both ends move by the
                                // same vector, Orientation times the signed offset.
                                XYZ newCurveVector = wi.Orientation * offset;
                                newCurve = commandData.Application.Application.Create.NewLineBound(wi.Curve.GetEndPoint(0) + newCurveVector, wi.Curve.GetEndPoint(1) + newCurveVector);
                            }

                            listNewWalls.Add(new NewWallInformation(wt, wi, newCurve, this));
                            // Added after the curve is built, so the current layer's own width
                            // only enters the offset of the layers that follow it.
                            totalLayersWidth += wtWidth;
                        }
                    }
                }
            }
            //connecting decompsed walls
            foreach (WallsToConnect wallsToConnect in listWallsToConnect)
            {
                // This pass handles corner and end joins only. T-junctions are handled in the pass
                // that follows, before the originals are deleted.
                if(wallsToConnect.WallConenctionType!=WallConnectionType.TType)
                {
                    List<NewWallInformation> wi0s = dictNewWalls[wallsToConnect.Wall0Id];
                    List<NewWallInformation> wi1s = dictNewWalls[wallsToConnect.Wall1Id];
                    // Resets WasConnected so that in ConnectWall the first trim of each layer at
                    // this join always replaces its curve. Later trims of the same layer within
                    // this join then only replace it with a longer result.
                    ClearWasConnected(wi0s);
                    ClearWasConnected(wi1s);
                    // Copies the lists, so the Reverse and the null padding below change only the
                    // copies. The copies share the same NewWallInformation objects, so curve
                    // changes still reach dictNewWalls, and the stored lists never hold the
                    // padding nulls that ClearWasConnected would fail on.
                    wi0s = wi0s.ToList();
                    wi1s = wi1s.ToList();

                    double vectorAngle = wallsToConnect.Orientation0.AngleTo(wallsToConnect.Orientation1);
                    // IsWrapped is true when the two walls' Orientation vectors do not sit on the
                    // same side of the corner's bisector. Reversing wi0s then pairs wall0's layer
                    // j with the layer on the matching face of wall1 rather than the opposite
                    // face.
                    if (wallsToConnect.IsLine0 && wallsToConnect.IsLine1 && IsWrapped(wallsToConnect))
                    {
                        wi0s.Reverse();
                    }
                    // When Different is false, layers are paired index by index. This needs wi1s
                    // to have at least as many entries as wi0s, or wi1s[j] throws
                    // ArgumentOutOfRangeException.
                    if (!wallsToConnect.Different)
                    {
                        for (int j = 0; j < wi0s.Count; j++)
                        {
                            ConnectWall(wi0s[j], wi1s[j], wallsToConnect.OriginalPoint);
                        }
                    }
                    else
                    {
                        // The longer list always becomes wi0s, and the shorter one is padded with
                        // nulls to the same length. This way every layer of the wall with more
                        // layers has a slot in the candidate arrays below.
                        if (wi0s.Count < wi1s.Count)
                        {
                            List<NewWallInformation> temp = wi0s;
                            wi0s = wi1s;
                            wi1s = temp;
                        }
                        if (wi0s.Count > wi1s.Count)
                        {
                            int total = wi0s.Count - wi1s.Count;
                            for (int j = 0; j < total; j++)
                            {
                                wi1s.Add(null);
                            }
                        }

                        NewWallInformation[] ws0 = wi0s.ToArray();
                        NewWallInformation[] ws1 = wi1s.ToArray();

                        List<NewWallInformation[]> combinationsList = new List<NewWallInformation[]>();
                        // Fills combinationsList with candidate arrays built from ws1, nulls
                        // included. ValuateCombination and the loop below index each candidate up
                        // to ws0.Length, so every candidate must be at least that long.
                        CombinationGenerator<NewWallInformation>.Generate(combinationsList, ws1, ws1.Length - 1);

                        // max starts at -1, so the first candidate wins even with a score of 0,
                        // and a later tie never replaces an earlier winner. If the generator
                        // produced no candidates, max_wis stays null and max_wis[j] below throws.
                        int max = -1;
                        NewWallInformation[] max_wis = null;
                        foreach (NewWallInformation[] wis in combinationsList)
                        {
                            int val = ValuateCombination(ws0, wis);

                            if (val > max)
                            {
                                max = val;
                                max_wis = wis;
                            }
                        }

                        // ws0w carries over between iterations. A null slot reuses the last
                        // non-null partner, and leading nulls take the first non-null found ahead.
                        // Example: max_wis [null, B, null] gives j=0 → B (found ahead), j=1 → B,
                        // j=2 → B, so all three layers of the longer wall join B, and
                        // ConnectWall's keep-longer rule decides B's final curve.
                        NewWallInformation ws0w = null;

                        for (int j = 0; j < ws0.Length; j++)
                        {
                            if (max_wis[j] != null)
                            {
                                ws0w = max_wis[j];
                            }
                            if (ws0w == null)
                            {
                                for (int k = j; k < max_wis.Length; k++)
                                {
                                    if (max_wis[k] != null)
                                    {
                                        ws0w = max_wis[k];
                                        break;
                                    }
                                }
                            }
                            if (ws0w != null)
                            {
                                ConnectWall(ws0[j], ws0w, wallsToConnect.OriginalPoint);
                            }
                        }
                    }
                }
                

            }
            // T-junctions are handled before the originals are deleted, while those walls still
            // exist. Everything in this pass goes into one sub-transaction, committed in finally.
            SubTransaction _subTransaction2 = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
            _subTransaction2.Start();
            try
            {
                foreach (WallsToConnect wc in listWallsToConnect)
                {
                    if (wc.WallConenctionType == WallConnectionType.TType)
                    {
                        List<NewWallInformation> wi0s = dictNewWalls[wc.Wall0Id];
                        List<NewWallInformation> wi1s = dictNewWalls[wc.Wall1Id];
                        try
                        {
                            // Two one-layer walls are left as they are. The empty catch also lets
                            // an empty layer list pass this check, but the wi0s[0] or wi1s[0]
                            // reads further down would then throw.
                            if (wi0s[0].OriginalWall.OneLayerWall && wi1s[0].OriginalWall.OneLayerWall)
                            {
                                continue;
                            }
                        }
                        catch { }
                        ClearWasConnected(wi0s);
                        ClearWasConnected(wi1s);
                        wi0s = wi0s.ToList();
                        wi1s = wi1s.ToList();

                        NewWallInformation connections_with = null;
                        double minDistance = double.MaxValue;

                        XYZ intersectionPoint = null;

                        // connectorId names the wall whose end meets the other wall. Only that
                        // wall's layers are trimmed, all against the same layer of the other wall.
                        // If connectorId matches neither id, this pair is skipped.
                        if (wc.connectorId == wc.Wall0Id)
                        {
                            foreach (NewWallInformation niw1 in wi1s)
                            {
                                XYZ ipoint = null;
                                // Both end points of the connector's first layer are given the
                                // candidate layer's height, so the distances below are not skewed
                                // by a difference in base elevation.
                                XYZ niw1Vector00 = wi0s[0].Curve.GetEndPoint(0);
                                niw1Vector00 = new XYZ(niw1Vector00.X, niw1Vector00.Y, niw1.Curve.GetEndPoint(0).Z);

                                XYZ niw1Vector01 = wi0s[0].Curve.GetEndPoint(1);
                                niw1Vector01 = new XYZ(niw1Vector01.X, niw1Vector01.Y, niw1.Curve.GetEndPoint(0).Z);
                                // Keeps the farther of the two end points, which is the
                                // connector's far end. The candidate whose curve lies closest to
                                // that far end wins, so the through-wall layer nearest to the
                                // connector's side is chosen.
                                if (niw1.Curve.Distance(niw1Vector00) > niw1.Curve.Distance(niw1Vector01))
                                {
                                    ipoint = niw1Vector00;
                                }
                                else
                                {
                                    ipoint = niw1Vector01;
                                }

                                if (niw1.Curve.Distance(ipoint) < minDistance)
                                {
                                    minDistance = niw1.Curve.Distance(ipoint);
                                    connections_with = niw1;
                                    // For an arc connector the point is switched to the other end
                                    // point after selection, so the projection below starts from
                                    // the end being joined.
                                    if (wi0s[0].IsArc)
                                    {
                                        if (ipoint.IsAlmostEqualTo(niw1Vector00))
                                        {
                                            ipoint = niw1Vector01;
                                        }
                                        else if (ipoint.IsAlmostEqualTo(niw1Vector01))
                                        {
                                            ipoint = niw1Vector00;
                                        }
                                    }
                                    // The point is passed with the chosen layer's curve to
                                    // MyGeometry.GetPointProjected. The result reaches
                                    // ConnectWallTType as originalPoint, where it is used only to
                                    // pick between two hits on a circle.
                                    intersectionPoint = MyGeometry.GetPointProjected(connections_with.Curve, ipoint);
                                }
                            }
                            for (int j = 0; j < wi0s.Count; j++)
                            {
                                ConnectWallTType(wi0s[j], connections_with, intersectionPoint);
                            }
                        }
                        else if (wc.connectorId == wc.Wall1Id)
                        {
                            // The same selection with the roles of the two walls swapped, except
                            // that the end-point switch for arcs is not applied in this branch.
                            foreach (NewWallInformation niw0 in wi0s)
                            {
                                XYZ ipoint = null;
                                XYZ niw1Vector00 = wi1s[0].Curve.GetEndPoint(0);
                                niw1Vector00 = new XYZ(niw1Vector00.X, niw1Vector00.Y, niw0.Curve.GetEndPoint(0).Z);

                                XYZ niw1Vector01 = wi1s[0].Curve.GetEndPoint(1);
                                niw1Vector01 = new XYZ(niw1Vector01.X, niw1Vector01.Y, niw0.Curve.GetEndPoint(0).Z);

                                if (niw0.Curve.Distance(niw1Vector00) > niw0.Curve.Distance(niw1Vector01))
                                {
                                    ipoint = niw1Vector00;
                                }
                                else
                                {
                                    ipoint = niw1Vector01;
                                }
                                if (niw0.Curve.Distance(ipoint) < minDistance)
                                {
                                    minDistance = niw0.Curve.Distance(ipoint);
                                    connections_with = niw0;
                                    intersectionPoint = MyGeometry.GetPointProjected(connections_with.Curve, ipoint);
                                }
                            }
                            for (int j = 0; j < wi1s.Count; j++)
                            {
                                ConnectWallTType(wi1s[j], connections_with, intersectionPoint);
                            }
                        }
                    }
                }
            }
            finally
            {
                _subTransaction2.Commit();
            }

            //deleting original  walls
            FormProgressThread.ProgressStatus("Deleting walls");
            // Original walls are deleted only after all joins have been read and both trimming
            // passes have run. ConnectWallTType also writes trimmed curves onto the original
            // walls, so those walls must still exist while it runs.
            FormProgressThread.ProgressInit(listExplodeWalls.Count);
            int wallNumber = 0;
            foreach (WallInformation wi in listExplodeWalls)
            {
                // One-layer walls are kept in the model rather than replaced. Their
                // NewWallInformation entries are skipped by the creation loop below.
                if (!wi.OneLayerWall)
                {
                    ElementInfoCS.DeleteElement(document, wi.Wall);
                }
                FormProgressThread.ProgressNext();
                FormProgressThread.ProgressComment("Deleting wall " + ++wallNumber + " out of " + listExplodeWalls.Count);
            }

            //creating new walls
            FormProgressThread.ProgressStatus("Creating walls");
            FormProgressThread.ProgressInit(dictNewWalls.Values.Count);
            int num = 0;
            // Read once per run and passed to AllowAddOpeningToLayerByConfiguration for every new
            // layer.
            DecomposeWallsConfiguration dwc = DecomposeWallsConfiguration.GetConfiguration();

            // Progress counts original walls, not new layers. The order follows the dictionary's
            // enumeration order, not the input order.
            foreach (List<NewWallInformation> nwil in dictNewWalls.Values)
            {
                // Makes sure the hosted family instances of one original wall are recreated only
                // once, on the first accepted layer. The flag is set only when at least one
                // instance was created.
                bool added = false;
               
                    foreach (NewWallInformation nwi in nwil)
                    {
                        if (nwi != null && !nwi.OriginalWall.OneLayerWall)
                        {
                            SubTransaction _subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            _subTransaction.Start();

                            //Create new wall
                            WallInformation originalWall = nwi.OriginalWall;
                            Wall newWall = null;
                            // A wall that is not a closed curve is created from a profile, with
                            // the original Orientation as the profile normal. A closed curve, such
                            // as a full circle, uses the curve overload with the original height.
                            // The sub-transaction started above covers this creation and any
                            // reorientation.
                            if (!nwi.Curve.IsCyclic)
                            {
                                newWall = document.Create.NewWall(nwi.Profile, nwi.NewWallType, originalWall.Level, false, originalWall.Orientation);
                            }
                            else
                            {
                                newWall = document.Create.NewWall(nwi.Curve, nwi.NewWallType, originalWall.Level, originalWall.Height, 1.0, false, false);
                            }

                            // Joins are switched off at both ends while the computed curve is
                            // assigned, so join cleanup does not reshape the ends at that moment.
                            // They are switched on again afterwards, so that the new wall can join
                            // its neighbours.
                            WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                            WallUtils.DisallowWallJoinAtEnd(newWall, 1);

                            (newWall.Location as LocationCurve).Curve = nwi.Curve;

                            WallUtils.AllowWallJoinAtEnd(newWall, 0);
                            WallUtils.AllowWallJoinAtEnd(newWall, 1);

                            ElementTransformUtilities.MoveElement(newWall, XYZ.Zero, true);

                            //Restore original orientation
                            XYZ orientation = originalWall.Orientation;
                            try
                            {
                                // A profile wall whose Orientation differs from the original's is
                                // deleted and recreated with the negated normal. If it still
                                // differs after that, flip() turns it, and the curve is assigned
                                // again the same way as above. Cyclic curves are never checked
                                // here.
                                if (newWall.Orientation != null && !(newWall.Orientation.IsAlmostEqualTo(orientation)) && !nwi.Curve.IsCyclic)
                                {
                                    ElementInfoCS.DeleteElement(document, newWall);

                                    if (!nwi.Curve.IsCyclic)
                                    {
                                        newWall = document.Create.NewWall(nwi.Profile, nwi.NewWallType, originalWall.Level, false, originalWall.Orientation.Negate());
                                    }
                                    else
                                    {
                                        newWall = document.Create.NewWall(nwi.Curve, nwi.NewWallType, originalWall.Level, originalWall.Height, 1.0, true, false);
                                    }

                                    ElementTransformUtilities.MoveElement(newWall, XYZ.Zero, true);

                                    if (!newWall.Orientation.IsAlmostEqualTo(orientation))
                                    {
                                        newWall.flip();
                                    }

                                    WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                                    WallUtils.DisallowWallJoinAtEnd(newWall, 1);

                                    (newWall.Location as LocationCurve).Curve = nwi.Curve;

                                    WallUtils.AllowWallJoinAtEnd(newWall, 0);
                                    WallUtils.AllowWallJoinAtEnd(newWall, 1);

                                    ElementTransformUtilities.MoveElement(newWall, XYZ.Zero, true);
                                }
                            }
                            catch (Exception ex)
                            {
                            }

                            // Commits the creation, then starts the same sub-transaction again for
                            // the parameter copy. A failure inside RestoreParameters is committed
                            // as well, so whatever parameters were set before the failure stay in
                            // place.
                            _subTransaction.Commit();
                            _subTransaction.Start();

                            //Restore wall parameters
                            try
                            {
                                nwi.RestoreParameters(newWall);
                                _subTransaction.Commit();
                            }
                            catch
                            {
                                _subTransaction.Commit();
                            }
                            //Restore Family Instances
                            CompoundStructure cs = nwi.NewWallType.GetCompoundStructure();
                            if (cs != null)
                            {
                                IList<CompoundStructureLayer> layers = cs.GetLayers();
                                if (layers != null && this.AllowAddOpeningToLayerByConfiguration(layers[0], dwc, nwi, nwil))

                                {
                                    if (!added)
                                    {
                                        foreach (FamilyInstanceInformation fii in nwi.OriginalWall.FamilyInstances)
                                        {
                                            // Runs after the sub-transaction has been committed,
                                            // so this creation happens in the caller's
                                            // transaction. Each instance is recreated at its
                                            // stored location, hosted on the new wall, and flipped
                                            // again when the stored flags say so.
                                            FamilyInstance fi = document.Create.NewFamilyInstance(fii.Location, fii.familySymbol, newWall, newWall.Level, StructuralType.NonStructural);

                                            if (fii.FacingFlipped)
                                            {
                                                fi.flipFacing();
                                            }
                                            if (fii.HandFlipped)
                                            {
                                                fi.flipHand();
                                            }
                                            added = true;
                                            fii.RestoreParameters(fi);
                                        }
                                    }
                                }
                            }


                        }
                    }


                FormProgressThread.ProgressNext();
                // The counter counts original walls, matching the ProgressInit total above.
                FormProgressThread.ProgressComment("Creating wall " + ++num + " out of " + dictNewWalls.Values.Count);
            }
            
            

            FormProgressThread.Finish();


        }

        /// <summary>
        /// Picks, from wi1s, the layer nearest to the far end of wi0s[0], using the same rule as
        /// the inline loop in Explode. It returns that layer and the projected join point. If no
        /// candidate is closer than minDistance, it returns wi1s[0] with intersectPoint left null.
        /// An empty wi0s or wi1s throws. minDistance is passed by value, so the caller's variable
        /// is not changed.
        /// </summary>
        private static NewWallInformation GetNearestWall(List<NewWallInformation> wi0s, double minDistance, List<NewWallInformation> wi1s, out XYZ intersectPoint)
        {
            intersectPoint = null;
            NewWallInformation connections_with = wi1s[0];
            foreach (NewWallInformation niw1 in wi1s)
            {
                XYZ ipoint = null;
                XYZ niw1Vector00 = wi0s[0].Curve.GetEndPoint(0);
                niw1Vector00 = new XYZ(niw1Vector00.X, niw1Vector00.Y, niw1.Curve.GetEndPoint(0).Z);

                XYZ niw1Vector01 = wi0s[0].Curve.GetEndPoint(1);
                niw1Vector01 = new XYZ(niw1Vector01.X, niw1Vector01.Y, niw1.Curve.GetEndPoint(0).Z);
                if (niw1.Curve.Distance(niw1Vector00) > niw1.Curve.Distance(niw1Vector01))
                {
                    ipoint = niw1Vector00;
                }
                else
                {
                    ipoint = niw1Vector01;
                }

                if (niw1.Curve.Distance(ipoint) < minDistance)
                {
                    minDistance = niw1.Curve.Distance(ipoint);
                    connections_with = niw1;
                    if (wi0s[0].IsArc)
                    {
                        if (ipoint.IsAlmostEqualTo(niw1Vector00))
                        {
                            ipoint = niw1Vector01;
                        }
                        else if (ipoint.IsAlmostEqualTo(niw1Vector01))
                        {
                            ipoint = niw1Vector00;
                        }
                    }
                    intersectPoint = MyGeometry.GetPointProjected(connections_with.Curve, ipoint);
                }
            }

            return connections_with;
        }

        /// <summary>
        /// Same collection and offset steps as Explode. The differences: the first pass handles
        /// joins only where neither wall is one-layer, T-junctions included. After each wall is
        /// created, AutoJoinElements is called. A final pass, run after the originals are deleted,
        /// trims the one-layer walls left in the model against their exploded neighbours with
        /// ConnectWallTType2.
        /// </summary>
        public void ExplodeTransaction(IList<Element> elements)
        {
            List<WallInformation> listExplodeWalls = new List<WallInformation>();
            List<WallsToConnect> listWallsToConnect = new List<WallsToConnect>();
            Dictionary<int, List<NewWallInformation>> dictNewWalls = new Dictionary<int, List<NewWallInformation>>();
            //retrieveing relevant walls
            FormProgressThread.Start(Localization.GetString("menuItemExplodeWall"));
            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionCollectingWalls"));
            FormProgressThread.ProgressMargue();
            foreach (Element element in elements)
            {
                Wall wall = element as Wall;
                if (wall != null)
                {
                    CompoundStructure cs = wall.WallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            WallInformation wi = new WallInformation(this, wall);
                            if (wi.IsArc || wi.IsLine)
                            {
                                if (wi.NewWallTypeFound)
                                {
                                    listExplodeWalls.Add(wi);

                                }
                            }
                        }
                    }
                }
            }
            //retrieving and  storing connections information
            foreach (WallInformation wi in listExplodeWalls)
            {
                InvestigateWallsConnections(listWallsToConnect, wi.Wall, listExplodeWalls);
            }
            //calculting decomposed walls
            FormProgressThread.ProgressComment("");
            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionCalculatingWalls"));
            FormProgressThread.ProgressMargue();
            foreach (WallInformation wi in listExplodeWalls)
            {
                List<NewWallInformation> listNewWalls = new List<NewWallInformation>();
                dictNewWalls.Add(wi.WallId, listNewWalls);
                double totalLayersWidth = 0;
                foreach (WallType wt in wi.NewWallTypeList)
                {
                    CompoundStructure cs = wt.GetCompoundStructure();
                    if (cs != null)
                    {
                        IList<CompoundStructureLayer> layers = cs.GetLayers();
                        if (layers != null)
                        {
                            double wtWidth = layers[0].Width;


                            double offset
                                = -0.5 * wtWidth - totalLayersWidth + wi.TotalThickness / 2;

                            Curve newCurve = null;

                            if (wi.IsArc)
                            {
                                XYZ middleArc = (wi.Curve as Arc).Evaluate(0.5, true);
                                XYZ center = (wi.Curve as Arc).Center;
                                double radius = (wi.Curve as Arc).Radius;

                                XYZ endOffsetVector0;
                                XYZ endOffsetVector1;
                                XYZ middleOffsetVector;
                                if ((wi.Curve.GetEndPoint(0) + wi.Orientation).DistanceTo(center) > radius)
                                {
                                    endOffsetVector0 = (center - wi.Curve.GetEndPoint(0)).Normalize() * -offset;
                                    endOffsetVector1 = (center - wi.Curve.GetEndPoint(1)).Normalize() * -offset;
                                    middleOffsetVector = (center - middleArc).Normalize() * -offset;
                                }
                                else
                                {
                                    endOffsetVector0 = (center - wi.Curve.GetEndPoint(0)).Normalize() * offset;
                                    endOffsetVector1 = (center - wi.Curve.GetEndPoint(1)).Normalize() * offset;
                                    middleOffsetVector = (center - middleArc).Normalize() * offset;
                                }

                                newCurve = commandData.Application.Application.Create.NewArc(wi.Curve.GetEndPoint(0) + endOffsetVector0, wi.Curve.GetEndPoint(1) + endOffsetVector1, middleArc + middleOffsetVector);
                            }
                            if (wi.IsLine)
                            {
                                XYZ newCurveVector = wi.Orientation * offset;
                                newCurve = commandData.Application.Application.Create.NewLineBound(wi.Curve.GetEndPoint(0) + newCurveVector, wi.Curve.GetEndPoint(1) + newCurveVector);
                            }

                            listNewWalls.Add(new NewWallInformation(wt, wi, newCurve, this));
                            totalLayersWidth += wtWidth;
                        }
                    }
                }
            }
            //connecting decompsed walls
            foreach (WallsToConnect wallsToConnect in listWallsToConnect)
            {
                // T-junction and corner joins are both handled in this single pass, before
                // deletion, and only when both walls are multi-layer. Mixed pairs are left to the
                // final pass below.
                if (wallsToConnect.WallConenctionType == WallConnectionType.TType)
                {
                    List<NewWallInformation> wi0s = dictNewWalls[wallsToConnect.Wall0Id];
                    List<NewWallInformation> wi1s = dictNewWalls[wallsToConnect.Wall1Id];
                    try
                    {
                        if (wi0s[0].OriginalWall.OneLayerWall && wi1s[0].OriginalWall.OneLayerWall)
                        {
                            continue;
                        }
                    }
                    catch { }
                    // Unlike the guarded check above, this check has no try, so an empty layer
                    // list throws here.
                    if(!wi0s[0].OriginalWall.OneLayerWall && !wi1s[0].OriginalWall.OneLayerWall)
                    {
                        ClearWasConnected(wi0s);
                        ClearWasConnected(wi1s);
                        wi0s = wi0s.ToList();
                        wi1s = wi1s.ToList();

                        NewWallInformation connections_with = null;
                        double minDistance = double.MaxValue;

                        XYZ intersectionPoint = null;

                        if (wallsToConnect.connectorId == wallsToConnect.Wall0Id)
                        {
                            // minDistance is still double.MaxValue, so GetNearestWall compares
                            // every candidate layer.
                            connections_with = GetNearestWall(wi0s, minDistance, wi1s, out intersectionPoint);
                            for (int j = 0; j < wi0s.Count; j++)
                            {
                                ConnectWallTType(wi0s[j], connections_with, intersectionPoint);
                            }
                        }
                        else if (wallsToConnect.connectorId == wallsToConnect.Wall1Id)
                        {
                            connections_with = GetNearestWall(wi1s, minDistance, wi0s, out intersectionPoint);
                            for (int j = 0; j < wi1s.Count; j++)
                            {
                                ConnectWallTType(wi1s[j], connections_with, intersectionPoint);
                            }
                        }
                    }
                }
                else
                {
                    // Corner or end join. WasConnected is reset and the lists are copied for every
                    // pair, including mixed pairs that the check below then skips.
                    List<NewWallInformation> wi0s = dictNewWalls[wallsToConnect.Wall0Id];
                    List<NewWallInformation> wi1s = dictNewWalls[wallsToConnect.Wall1Id];

                    ClearWasConnected(wi0s);
                    ClearWasConnected(wi1s);
                    wi0s = wi0s.ToList();
                    wi1s = wi1s.ToList();
                    // The layer pairing from here on follows the same steps as Explode, limited to
                    // pairs where neither wall is one-layer.
                    if (!wi0s[0].OriginalWall.OneLayerWall && !wi1s[0].OriginalWall.OneLayerWall)
                    {
                        if (wallsToConnect.IsLine0 && wallsToConnect.IsLine1 && IsWrapped(wallsToConnect))
                        {
                            wi0s.Reverse();
                        }
                        if (!wallsToConnect.Different)
                        {
                            for (int j = 0; j < wi0s.Count; j++)
                            {
                                ConnectWall(wi0s[j], wi1s[j], wallsToConnect.OriginalPoint);
                            }
                        }
                        else
                        {
                            if (wi0s.Count < wi1s.Count)
                            {
                                List<NewWallInformation> temp = wi0s;
                                wi0s = wi1s;
                                wi1s = temp;
                            }
                            if (wi0s.Count > wi1s.Count)
                            {
                                int total = wi0s.Count - wi1s.Count;
                                for (int j = 0; j < total; j++)
                                {
                                    wi1s.Add(null);
                                }
                            }

                            NewWallInformation[] ws0 = wi0s.ToArray();
                            NewWallInformation[] ws1 = wi1s.ToArray();

                            List<NewWallInformation[]> combinationsList = new List<NewWallInformation[]>();
                            CombinationGenerator<NewWallInformation>.Generate(combinationsList, ws1, ws1.Length - 1);

                            int max = -1;
                            NewWallInformation[] max_wis = null;
                            foreach (NewWallInformation[] wis in combinationsList)
                            {
                                int val = ValuateCombination(ws0, wis);

                                if (val > max)
                                {
                                    max = val;
                                    max_wis = wis;
                                }
                            }

                            NewWallInformation ws0w = null;

                            for (int j = 0; j < ws0.Length; j++)
                            {
                                if (max_wis[j] != null)
                                {
                                    ws0w = max_wis[j];
                                }
                                if (ws0w == null)
                                {
                                    for (int k = j; k < max_wis.Length; k++)
                                    {
                                        if (max_wis[k] != null)
                                        {
                                            ws0w = max_wis[k];
                                            break;
                                        }
                                    }
                                }
                                if (ws0w != null)
                                {
                                    ConnectWall(ws0[j], ws0w, wallsToConnect.OriginalPoint);
                                }
                            }
                        }
                    }
                }


            }
            //deleting original  walls
            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionDeletingWalls"));
            FormProgressThread.ProgressInit(listExplodeWalls.Count);
            int wallNumber = 0;
            foreach (WallInformation wi in listExplodeWalls)
            {
                if (!wi.OneLayerWall)
                {
                    // As in Explode, one-layer walls are kept. The final pass edits their location
                    // curves, which needs them to still exist.
                    ElementInfoCS.DeleteElement(document, wi.Wall);
                }
                FormProgressThread.ProgressNext();

                FormProgressThread.ProgressComment(Localization.GetString("globalCaptionDeletingWallsOf", ++wallNumber, listExplodeWalls.Count));
            }

            //creating new walls
            FormProgressThread.ProgressStatus(Localization.GetString("globalCaptionCreatingWalls"));
            FormProgressThread.ProgressInit(dictNewWalls.Values.Count);
            int num = 0;
            DecomposeWallsConfiguration dwc = DecomposeWallsConfiguration.GetConfiguration();

            foreach (List<NewWallInformation> nwil in dictNewWalls.Values)
            {
                bool added = false;
                foreach (NewWallInformation nwi in nwil)
                {
                    if (nwi != null && !nwi.OriginalWall.OneLayerWall)
                    {
                        SubTransaction _subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                        _subTransaction.Start();

                        //Create new wall
                        WallInformation originalWall = nwi.OriginalWall;
                        Wall newWall = null;
                        if (!nwi.Curve.IsCyclic)
                        {
                            newWall = document.Create.NewWall(nwi.Profile, nwi.NewWallType, originalWall.Level, false, originalWall.Orientation);
                        }
                        else
                        {
                            newWall = document.Create.NewWall(nwi.Curve, nwi.NewWallType, originalWall.Level, originalWall.Height, 1.0, false, false);
                        }

                        WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                        WallUtils.DisallowWallJoinAtEnd(newWall, 1);

                        (newWall.Location as LocationCurve).Curve = nwi.Curve;

                        WallUtils.AllowWallJoinAtEnd(newWall, 0);
                        WallUtils.AllowWallJoinAtEnd(newWall, 1);

                        ElementTransformUtilities.MoveElement(newWall, XYZ.Zero, true);
                        // Document.AutoJoinElements asks Revit to join elements to their
                        // neighbours where it sees fit. Because it runs after each wall is
                        // created, every new layer can join the layers created before it.
                        document.AutoJoinElements();

                        //Restore original orientation
                        XYZ orientation = originalWall.Orientation;
                        try
                        {
                            if (newWall.Orientation != null && !(newWall.Orientation.IsAlmostEqualTo(orientation)) && !nwi.Curve.IsCyclic)
                            {
                                ElementInfoCS.DeleteElement(document, newWall);

                                if (!nwi.Curve.IsCyclic)
                                {
                                    newWall = document.Create.NewWall(nwi.Profile, nwi.NewWallType, originalWall.Level, false, originalWall.Orientation.Negate());
                                }
                                else
                                {
                                    newWall = document.Create.NewWall(nwi.Curve, nwi.NewWallType, originalWall.Level, originalWall.Height, 1.0, true, false);
                                }

                                ElementTransformUtilities.MoveElement(newWall, XYZ.Zero, true);

                                if (!newWall.Orientation.IsAlmostEqualTo(orientation))
                                {
                                    newWall.flip();
                                }

                                WallUtils.DisallowWallJoinAtEnd(newWall, 0);
                                WallUtils.DisallowWallJoinAtEnd(newWall, 1);

                                (newWall.Location as LocationCurve).Curve = nwi.Curve;

                                WallUtils.AllowWallJoinAtEnd(newWall, 0);
                                WallUtils.AllowWallJoinAtEnd(newWall, 1);

                                ElementTransformUtilities.MoveElement(newWall, XYZ.Zero, true);
                                // Runs again after a recreation, because the first wall was
                                // deleted together with any joins it had formed.
                                document.AutoJoinElements();
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        _subTransaction.Commit();
                        _subTransaction.Start();

                        //Restore wall parameters
                        try
                        {
                            nwi.RestoreParameters(newWall);
                            _subTransaction.Commit();
                        }
                        catch
                        {
                            _subTransaction.Commit();
                        }
                        //Restore Family Instances
                        CompoundStructure cs = nwi.NewWallType.GetCompoundStructure();
                        if (cs != null)
                        {
                            IList<CompoundStructureLayer> layers = cs.GetLayers();
                            if (layers != null && this.AllowAddOpeningToLayerByConfiguration(layers[0], dwc, nwi, nwil))

                            {
                                if (!added)
                                {
                                    foreach (FamilyInstanceInformation fii in nwi.OriginalWall.FamilyInstances)
                                    {
                                        // Zero-length moves of the host and then of the new
                                        // instance come before and after the flips. The facing
                                        // orientation is then compared with the stored one once
                                        // more below.
                                        ElementTransformUtils.MoveElement(document, newWall.Id, XYZ.Zero);
                                        FamilyInstance fi = document.Create.NewFamilyInstance(fii.Location, fii.familySymbol, newWall, newWall.Level, StructuralType.NonStructural);

                                        // NewFamilyInstance can return null. In that case the
                                        // instance is skipped and added stays false, so a later
                                        // layer of the same wall can try again.
                                        if (fi != null)
                                        {
                                            ElementTransformUtils.MoveElement(document, fi.Id, XYZ.Zero);

                                            if (fii.FacingFlipped)
                                            {
                                                fi.flipFacing();
                                            }
                                            if (fii.HandFlipped)
                                            {
                                                fi.flipHand();
                                            }

                                            ElementTransformUtils.MoveElement(document, fi.Id, XYZ.Zero);
                                            // A second check after the flags have been replayed.
                                            // If the facing direction still differs from the
                                            // stored one, the instance is flipped once more, so
                                            // the stored direction, not the flags, decides the
                                            // final result.
                                            if (!fii.FacingOrientation.IsAlmostEqualTo(fi.FacingOrientation))
                                            {
                                                fi.flipFacing();
                                            }
                                            added = true;
                                            fii.RestoreParameters(fi);
                                        }
                                    }
                                }
                            }
                        }


                    }
                }


                FormProgressThread.ProgressNext();
                FormProgressThread.ProgressComment(Localization.GetString("globalCaptionCreatingWallsOf", ++num, dictNewWalls.Values.Count));
            }

            // Final pass, run after all new walls exist. It only handles pairs where exactly one
            // wall is one-layer. Here the one-layer wall, still in the model, is trimmed against
            // the nearest layer of its exploded neighbour.
            SubTransaction _subTransaction2 = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
            _subTransaction2.Start();

            try
            {
                foreach (WallsToConnect wc in listWallsToConnect)
                {
                    if (wc.WallConenctionType == WallConnectionType.TType)
                    {
                        List<NewWallInformation> wi0s = dictNewWalls[wc.Wall0Id];
                        List<NewWallInformation> wi1s = dictNewWalls[wc.Wall1Id];
                        try
                        {
                            if (wi0s[0].OriginalWall.OneLayerWall && wi1s[0].OriginalWall.OneLayerWall)
                            {
                                continue;
                            }
                        }
                        catch { }
                        // Exactly one of the two walls is one-layer. Pairs where both or neither
                        // are one-layer were handled, or deliberately skipped, in the first pass.
                        if (wi0s[0].OriginalWall.OneLayerWall && !wi1s[0].OriginalWall.OneLayerWall ||
                        !wi0s[0].OriginalWall.OneLayerWall && wi1s[0].OriginalWall.OneLayerWall)
                        {
                            ClearWasConnected(wi0s);
                            ClearWasConnected(wi1s);
                            wi0s = wi0s.ToList();
                            wi1s = wi1s.ToList();

                            NewWallInformation connections_with = null;
                            double minDistance = double.MaxValue;

                            XYZ intersectionPoint = null;

                            if (wc.connectorId == wc.Wall0Id)
                            {
                                // Every layer of the connector is trimmed against the same nearest
                                // layer of the other wall. The connector may be either the
                                // one-layer wall or the exploded one, because connectorId is
                                // tested, not the layer count.
                                connections_with = GetNearestWall(wi0s, minDistance, wi1s, out intersectionPoint);

                                for (int j = 0; j < wi0s.Count; j++)
                                {
                                    ConnectWallTType2(wi0s[j], connections_with, intersectionPoint);
                                }
                            }
                            else if (wc.connectorId == wc.Wall1Id)
                            {
                                connections_with = GetNearestWall(wi1s, minDistance, wi0s, out intersectionPoint);
                                for (int j = 0; j < wi1s.Count; j++)
                                {
                                    ConnectWallTType2(wi1s[j], connections_with, intersectionPoint);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Corner or end join with one one-layer wall. It is handled like a
                        // T-junction: the one-layer wall's single entry is trimmed against the
                        // nearest layer of the exploded wall. Its original wall's location is
                        // updated only in the branches of ConnectWallTType2 that write it.
                        List<NewWallInformation> wi0s = dictNewWalls[wc.Wall0Id];
                        List<NewWallInformation> wi1s = dictNewWalls[wc.Wall1Id];
                        wi0s = wi0s.ToList();
                        wi1s = wi1s.ToList();
                        try
                        {
                            if (wi0s[0].OriginalWall.OneLayerWall && !wi1s[0].OriginalWall.OneLayerWall ||
                                !wi0s[0].OriginalWall.OneLayerWall && wi1s[0].OriginalWall.OneLayerWall)
                            {
                                XYZ intersectionPoint = null;
                                double minDistance = double.MaxValue;
                                if (wi0s[0].OriginalWall.OneLayerWall)
                                {
                                    NewWallInformation connections_with = GetNearestWall(wi0s, minDistance, wi1s, out intersectionPoint);
                                    ConnectWallTType2(wi0s[0], connections_with, intersectionPoint);
                                }
                                else
                                {
                                    NewWallInformation connections_with = GetNearestWall(wi1s, minDistance, wi0s, out intersectionPoint);
                                    ConnectWallTType2(wi1s[0], connections_with, intersectionPoint);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            finally 
            {
                // Finish runs inside finally and again after it, so the progress window is closed
                // even when the loop throws. The sub-transaction is committed right after it.
                FormProgressThread.Finish();
                _subTransaction2.Commit();
            }
            FormProgressThread.Finish();
        }
        /// <summary>
        /// Decides whether a new layer wall receives the original wall's hosted family instances.
        /// Structural mode accepts any layer whose function is Structure, and the caller's added
        /// flag then keeps only the first one. External mode returns true only for the entry of
        /// newWallInfoList whose curve matches index 0. A null layer, a null configuration, any
        /// other configuration type, or any exception gives false.
        /// </summary>
        public bool AllowAddOpeningToLayerByConfiguration(CompoundStructureLayer layer, DecomposeWallsConfiguration dwc, NewWallInformation newWallInfo, List<NewWallInformation> newWallInfoList)
        {
            
            if (layer != null && dwc != null)
            {
                switch (dwc.ConfigurationType)
                {
                    case DecomposeWallConfigurationType.PutOpeningsToStructuralLayer:
                        if (layer.Function == MaterialFunctionAssignment.Structure)
                        {
                            return true;
                        }
                        break;
                    case DecomposeWallConfigurationType.PutOpeningsToExternalLayer:
                        {
                            try
                            {
                                IList<CompoundStructureLayer> layers = newWallInfo.OriginalWall.WallType.GetCompoundStructure().GetLayers();
                                int index = 0;
                                // index follows the original type's layers, and a Membrane layer
                                // advances it without a comparison. Example: layers [Finish1,
                                // Structure, Finish2] with new list [A, B, C]. For A, index 0
                                // matches and the method returns true. For B or C, the match comes
                                // at index 1 or 2, so it returns false. If the first layer is
                                // Membrane, the method never returns true.
                                foreach (CompoundStructureLayer currentLayer in layers)
                                {
                                    if (currentLayer.Function == MaterialFunctionAssignment.Membrane)
                                    {
                                        index++;
                                        continue;
                                    }
                                    else
                                    {
                                        // Layers are matched by comparing both end points of their
                                        // curves, not by reference. Two entries with the same
                                        // curve would both count as a match.
                                        if (MyGeometry.GetEndPoint(newWallInfoList[index].Curve,0).IsAlmostEqualTo(MyGeometry.GetEndPoint(newWallInfo.Curve,0))
                                            && MyGeometry.GetEndPoint(newWallInfoList[index].Curve,1).IsAlmostEqualTo(MyGeometry.GetEndPoint(newWallInfo.Curve,1)))
                                            {
                                            if (index == 0)
                                            {
                                                return true;
                                            }
                                        }
                                        index++;
                                    }

                                }
                            }
                            catch
                            { }
                            break;
                        }
                }
            }
            return false;
        }
        /// <summary>
        /// Mirrors the wall across a plane that has the normal of the first interior side face. The
        /// plane passes through that face's minimum-UV corner, moved by (10, 10, 0). First() throws
        /// if the wall has no interior side face, and the call needs an open transaction.
        /// </summary>
        public void MirrorWall(Document document, Wall wall)
        {

            Reference reference = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior).First(); // inner face
            Face face = wall.GetGeometryObjectFromReference(reference) as Face;
            UV uv = face.GetBoundingBox().Min; //Left-bottom corner
            Plane plane = new Plane(face.ComputeNormal(uv), face.Evaluate(uv).Add(new XYZ(10, 10, 0)));

            ElementTransformUtils.MirrorElement(document, wall.Id, plane);
        }



        /// <summary>
        /// Turns each wall into parts and divides them by every grid in the document, using a
        /// sketch plane through the active view. elementIdsToPart keeps growing across iterations,
        /// so each CreateParts and DivideParts call receives all walls seen so far. It runs its own
        /// sub-transaction only around CreateParts.
        /// </summary>
        private void TestParts(IList<Element> elements)
        {

            Document _revitDoc = commandData.Application.ActiveUIDocument.Document;

            ICollection<ElementId> elementIdsToPart = new List<ElementId>();
            foreach (Element element in elements)
            {
                if (element is Wall)
                {
                    elementIdsToPart.Add(element.Id);

                    SubTransaction _subTransaction = new SubTransaction(_revitDoc);
                    _subTransaction.Start();

                    Autodesk.Revit.DB.PartUtils.CreateParts(_revitDoc, elementIdsToPart);

                    _subTransaction.Commit();

                    PartMaker partMaker = PartUtils.GetAssociatedPartMaker(_revitDoc, element.Id);
                    ICollection<ElementId> listOfMaterialIds = partMaker.GetDividedElementIds();
                    IList<Element> partElementIds =
                      PartUtils.GetAssociatedParts(_revitDoc, element.Id, true, true);
                    ICollection<ElementId> gridIds = getGrids();
                    IList<Curve> gridCurves = new
                      List<Curve>();
                    SketchPlane sketchPlane = CreateSketchPlane();
                    // Divide the parts:
                    PartUtils.DivideParts(_revitDoc, elementIdsToPart,
                      gridIds, gridCurves, sketchPlane.Id);
                }

            }
        }
        /// <summary>
        /// Builds a plane through the active view's origin, normal to its view direction, and
        /// creates a sketch plane on it. This needs an open transaction.
        /// </summary>
        private SketchPlane CreateSketchPlane()
        {
            View activeView = commandData.Application.ActiveUIDocument.Document.ActiveView;
            XYZ origin = activeView.Origin;
            XYZ normal = activeView.ViewDirection;
            Plane plane = commandData.Application.Application.Create.NewPlane(normal, origin);
            return commandData.Application.ActiveUIDocument.Document.Create.NewSketchPlane(plane);
        }
        /// <summary>
        /// Collects grid elements by category and keeps only those that are actually of type Grid.
        /// </summary>
        private ICollection<ElementId> getGrids()
        {
            FilteredElementCollector ourCollector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document);
            IList<Element> cols = ourCollector.OfCategory(BuiltInCategory.OST_Grids).ToElements();
            ICollection<ElementId> rst = new List<ElementId>();
            foreach (Element elem in cols)
            {
                if (elem is Grid)
                {
                    rst.Add(elem.Id);
                }
            }
            return rst;
        }

        /// <summary>
        /// Tests whether both walls' Orientation vectors lie on the same side of the corner. An
        /// unbound line through OriginalPoint along WallVector0 + WallVector1 either crosses the
        /// segment between the two Orientation tips or misses it. Example: vectors (1,0,0) and
        /// (0,1,0) with orientations (0,1,0) and (-1,0,0): the line y=x misses the segment from
        /// (0,1) to (-1,0), so the result is true. Any exception, such as a zero direction or a
        /// zero-length segment, returns false.
        /// </summary>
        private bool IsWrapped(WallsToConnect wallsToConnect)
        {
            try
            {
                XYZ dirVecotr = wallsToConnect.WallVector0 + wallsToConnect.WallVector1;
                Line f = commandData.Application.Application.Create.NewLineUnbound(wallsToConnect.OriginalPoint, dirVecotr);
                Line s = commandData.Application.Application.Create.NewLineBound(wallsToConnect.OriginalPoint + wallsToConnect.Orientation0, wallsToConnect.OriginalPoint + wallsToConnect.Orientation1);
                if (f.Intersect(s) == SetComparisonResult.Overlap)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }catch
            {
                return false;
            }

        }
        /// <summary>
        /// Scores a candidate pairing. Each position where both entries are non-null and both types
        /// have layers adds c0.Length times a weight for c0's first-layer function: Structure 6,
        /// Substrate 5, Finish1 3, Finish2 2, anything else 1. Example: c0 [Structure, Finish1,
        /// Finish2] against [X, null, Y] scores 3·6 + 0 + 3·2 = 24. Only c0's function counts, and
        /// the c0.Length factor is the same for all candidates, so it does not change the ranking.
        /// </summary>
        private int ValuateCombination(NewWallInformation[] c0, NewWallInformation[] c1)
        {
            int res = 0;
            for (int i = 0; i < c0.Length; i++)
            {
                if (c0[i] != null && c1[i] != null)
                {
                    CompoundStructure cs0 = c0[i].NewWallType.GetCompoundStructure();
                    CompoundStructure cs1 = c1[i].NewWallType.GetCompoundStructure();
                    if (cs0 != null && cs1 != null)
                    {
                        IList<CompoundStructureLayer> layers0 = cs0.GetLayers();
                        IList<CompoundStructureLayer> layers1 = cs1.GetLayers();

                        if (layers0 != null && layers1 != null)
                        {
                            MaterialFunctionAssignment mfa0 = layers0[0].Function;

                            switch (mfa0)
                            {
                                case MaterialFunctionAssignment.Structure:
                                    res += c0.Length * 6;
                                    break;
                                case MaterialFunctionAssignment.Substrate:
                                    res += c0.Length * 5;
                                    break;
                                case MaterialFunctionAssignment.Finish2:
                                    res += c0.Length * 2;
                                    break;
                                case MaterialFunctionAssignment.Finish1:
                                    res += c0.Length * 3;
                                    break;
                                default:
                                    res += c0.Length * 1;
                                    break;
                            }
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Expects a list without null entries. The padding nulls added during pairing are only
        /// ever placed on ToList copies, so they never reach the lists stored in dictNewWalls.
        /// </summary>
        private void ClearWasConnected(List<NewWallInformation> list)
        {
            foreach (NewWallInformation niw in list)
            {
                niw.WasConnected = false;
            }
        }
        /// <summary>
        /// With the default z of 0, the point is dropped onto the z=0 plane. The unbound helper
        /// lines are all built through such points, so intersections are found in plan regardless
        /// of each wall's base height. A null point is returned as null.
        /// </summary>
        public XYZ GetPointWithZ(XYZ p, double z = 0)
        {
            if (p != null)
            {
                return new XYZ(p.X, p.Y, z);
            }
            return p;
        }


        /// <summary>
        /// Extends or trims both curves of a layer pair to meet where their full, unbounded curves
        /// cross. In each curve, the end nearer the crossing is replaced, and the farther end is
        /// kept. Curves that do not cross, such as parallel lines, are left unchanged. A line
        /// paired with an arc is handled by calling this method again with the two swapped.
        /// </summary>
        private void ConnectWall(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {

            if (wall0.IsLine && wall1.IsLine)
            {
                Line l0 = wall0.Curve as Line;
                Line l1 = wall1.Curve as Line;

                Line l0u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l0.GetEndPoint(0)), l0.GetEndPoint(0) - l0.GetEndPoint(1));
                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                if (l0u.Intersect(l1u, out resultArray) == SetComparisonResult.Overlap)
                {
                    // The crossing is found in plan and then given each line's own start height.
                    // This keeps each wall at its own elevation when the two differ.
                    XYZ pt = resultArray.get_Item(0).XYZPoint;
                    pt = GetPointWithZ(pt, l0.GetEndPoint(0).Z);
                    Line l;
                    // Example: l0 from (0,0) to (10,0) and l1 from (12,1) to (12,10) cross at
                    // (12,0). The point is 12 from (0,0) and 2 from (10,0), so l0 becomes
                    // (12,0)→(0,0) with length 12. The new line starts at the crossing, so its
                    // direction can be the reverse of the old one.
                    if (pt.DistanceTo(l0.GetEndPoint(0)) > pt.DistanceTo(l0.GetEndPoint(1)))
                    {
                        l = commandData.Application.Application.Create.NewLineBound(pt, l0.GetEndPoint(0));
                    }
                    else
                    {
                        l = commandData.Application.Application.Create.NewLineBound(pt, l0.GetEndPoint(1));
                    }

                    pt = GetPointWithZ(pt, l1.GetEndPoint(0).Z);
                    Line l2;
                    if (pt.DistanceTo(l1.GetEndPoint(0)) > pt.DistanceTo(l1.GetEndPoint(1)))
                    {
                        l2 = commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(0));
                    }
                    else
                    {
                        l2 = commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(1));
                    }

                    // A layer already trimmed at this join only takes a longer result. When
                    // several layers of one wall are paired with the same partner, the partner
                    // keeps whichever extension is longest.
                    if (!wall0.WasConnected || wall0.Curve.Length < l.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = l;
                    }
                    if (!wall1.WasConnected || wall1.Curve.Length < l2.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = l2;
                    }
                }
            }
            if (wall0.IsArc && wall1.IsLine)
            {
                Arc arc0 = wall0.Curve as Arc;
                Line l1 = wall1.Curve as Line;

                XYZ p = arc0.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                // The arc is widened to its full circle, so that crossings beyond its current ends
                // are found too.
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane, arc0.Radius, 0, 2 * Math.PI);

                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                if (l1u.Intersect(arc0u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    // A line can cross a circle twice. The hit closer to the recorded join point
                    // is used, so the trim happens at the end where the walls meet.
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }

                    Arc resArc;
                    if (pt.DistanceTo(arc0.GetEndPoint(0)) > pt.DistanceTo(arc0.GetEndPoint(1)))
                    {
                        // The arc keeps its old midpoint as the third point while the end nearer
                        // the crossing is replaced. This only keeps the same side of the circle
                        // while that midpoint still lies between the new ends.
                        resArc = commandData.Application.Application.Create.NewArc(arc0.GetEndPoint(0), pt, p);
                    }
                    else
                    {
                        resArc = commandData.Application.Application.Create.NewArc(pt, arc0.GetEndPoint(1), p);
                    }

                    Line resLine;
                    if (pt.DistanceTo(l1.GetEndPoint(0)) > pt.DistanceTo(l1.GetEndPoint(1)))
                    {
                        resLine = commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(0));
                    }
                    else
                    {
                        resLine = commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(1));
                    }

                    if (!wall0.WasConnected || wall0.Curve.Length < resArc.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = resArc;
                    }
                    if (!wall1.WasConnected || wall1.Curve.Length < resLine.Length)
                    {
                        wall1.WasConnected = true;
                        wall1.Curve = resLine;
                    }
                }
            }
            if (wall0.IsArc && wall1.IsArc)
            {
                Arc arc0 = wall0.Curve as Arc;
                Arc arc1 = wall1.Curve as Arc;

                XYZ p0 = arc0.Evaluate(0.5, true);
                XYZ p1 = arc1.Evaluate(0.5, true);

                Plane plane0 = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane0, arc0.Radius, 0, 2 * Math.PI);

                Plane plane1 = commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Arc arc1u = commandData.Application.Application.Create.NewArc(plane1, arc1.Radius, 0, 2 * Math.PI);

                IntersectionResultArray resultArray;
                // Two full circles can meet at up to two points, and the one nearer the join point
                // is taken. Unlike the line cases, both arcs are overwritten with no WasConnected
                // check.
                if (arc0u.Intersect(arc1u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }

                    Arc resArc0;
                    if (pt.DistanceTo(arc0.GetEndPoint(0)) > pt.DistanceTo(arc0.GetEndPoint(1)))
                    {
                        resArc0 = commandData.Application.Application.Create.NewArc(arc0.GetEndPoint(0), pt, p0);
                    }
                    else
                    {
                        resArc0 = commandData.Application.Application.Create.NewArc(pt, arc0.GetEndPoint(1), p0);
                    }

                    Arc resArc1;
                    if (pt.DistanceTo(arc1.GetEndPoint(0)) > pt.DistanceTo(arc1.GetEndPoint(1)))
                    {
                        resArc1 = commandData.Application.Application.Create.NewArc(arc1.GetEndPoint(0), pt, p1);
                    }
                    else
                    {
                        resArc1 = commandData.Application.Application.Create.NewArc(pt, arc1.GetEndPoint(1), p1);
                    }

                    wall0.Curve = resArc0;
                    wall1.Curve = resArc1;
                }
            }
            if (wall0.IsLine && wall1.IsArc)
            {
                ConnectWall(wall1, wall0, originalPoint);
            }

        }

        /// <summary>
        /// T-junction version. Only wall0, a layer of the wall that ends at the junction, changes,
        /// and wall1 serves only as the line it is trimmed to. The line-to-line case and the
        /// line-to-arc case also write the trimmed curve onto wall0's original wall inside a
        /// sub-transaction. Arc cases update only the stored curve.
        /// </summary>
        private void ConnectWallTType(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            if(wall0.IsLine && wall1.IsLine)
            {
                Line l0 = wall0.Curve as Line;
                Line l1 = wall1.Curve as Line;

                Line l0u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l0.GetEndPoint(0)), l0.GetEndPoint(0) - l0.GetEndPoint(1));
                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                if (l0u.Intersect(l1u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt = resultArray.get_Item(0).XYZPoint;
                    pt = GetPointWithZ(pt, l0.GetEndPoint(0).Z);
                    Line l;
                    // Keeps the line's direction: the end nearer the crossing is replaced by the
                    // crossing, and the other end stays as the start or end it was.
                    if (pt.DistanceTo(l0.GetEndPoint(0)) > pt.DistanceTo(l0.GetEndPoint(1)))
                    {
                        l = commandData.Application.Application.Create.NewLineBound(l0.GetEndPoint(0), pt);
                    }
                    else
                    {
                        l = commandData.Application.Application.Create.NewLineBound(pt, l0.GetEndPoint(1));
                    }
                    
                    pt = GetPointWithZ(pt, l1.GetEndPoint(0).Z);
                    if (pt.DistanceTo(l1.GetEndPoint(0)) > pt.DistanceTo(l1.GetEndPoint(1)))
                    {
                        commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(0));
                    }
                    else
                    {
                        commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(1));
                    }
                    
                    if (!wall0.WasConnected || wall0.Curve.Length < l.Length)
                    {
                        wall0.WasConnected = true;
                        // Failures in this sub-transaction, or in the optional nudge, are
                        // discarded. wall0.Curve is still set below, so the layer curve is trimmed
                        // even if the original wall was not.
                        try
                        {
                            SubTransaction _subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            _subTransaction.Start();
                            try
                            {
                                // Writes the trimmed curve to the original wall itself, with joins
                                // off at both ends so the assigned ends are kept. Each layer of
                                // the connector runs this in turn, so the original wall's final
                                // location comes from the last layer trimmed.
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = l;

                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                _subTransaction.Commit();
                            }
                            try
                            {
                                if (useMove)
                                {
                                    wall0.OriginalWall.Wall.Location.Move((MyGeometry.GetLocationCurveCurve(wall0.OriginalWall.Wall) as Line).Direction * 0.0001);
                                }
                            }
                            catch { }


                        }
                        catch
                        {
                        }
                        wall0.Curve = l;
                    }
                }
            }
            if (wall0.IsArc && wall1.IsLine)
            {
                Arc arc0 = wall0.Curve as Arc;
                Line l1 = wall1.Curve as Line;

                XYZ p = arc0.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane, arc0.Radius, 0, 2 * Math.PI);

                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                // Arc connector meeting a straight wall: only the arc is trimmed, at the circle
                // hit nearer the join point.
                if (l1u.Intersect(arc0u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }

                    Arc resArc;
                    if (pt.DistanceTo(arc0.GetEndPoint(0)) > pt.DistanceTo(arc0.GetEndPoint(1)))
                    {
                        resArc = commandData.Application.Application.Create.NewArc(arc0.GetEndPoint(0), pt, p);
                    }
                    else
                    {
                        resArc = commandData.Application.Application.Create.NewArc(pt, arc0.GetEndPoint(1), p);
                    }
                    if (pt.DistanceTo(l1.GetEndPoint(0)) > pt.DistanceTo(l1.GetEndPoint(1)))
                    {
                        commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(0));
                    }
                    else
                    {
                        commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(1));
                    }

                    if (!wall0.WasConnected || wall0.Curve.Length < resArc.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = resArc;
                    }
                }
            }
            // Both arcs: only wall0's arc is replaced, with no WasConnected check.
            if (wall0.IsArc && wall1.IsArc)
            {
                Arc arc0 = wall0.Curve as Arc;
                Arc arc1 = wall1.Curve as Arc;

                XYZ p0 = arc0.Evaluate(0.5, true);
                XYZ p1 = arc1.Evaluate(0.5, true);

                Plane plane0 = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane0, arc0.Radius, 0, 2 * Math.PI);

                Plane plane1 = commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Arc arc1u = commandData.Application.Application.Create.NewArc(plane1, arc1.Radius, 0, 2 * Math.PI);

                IntersectionResultArray resultArray;
                if (arc0u.Intersect(arc1u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }

                    Arc resArc0;
                    if (pt.DistanceTo(arc0.GetEndPoint(0)) > pt.DistanceTo(arc0.GetEndPoint(1)))
                    {
                        resArc0 = commandData.Application.Application.Create.NewArc(arc0.GetEndPoint(0), pt, p0);
                    }
                    else
                    {
                        resArc0 = commandData.Application.Application.Create.NewArc(pt, arc0.GetEndPoint(1), p0);
                    }

                    if (pt.DistanceTo(arc1.GetEndPoint(0)) > pt.DistanceTo(arc1.GetEndPoint(1)))
                    {
                        commandData.Application.Application.Create.NewArc(arc1.GetEndPoint(0), pt, p1);
                    }
                    else
                    {
                        commandData.Application.Application.Create.NewArc(pt, arc1.GetEndPoint(1), p1);
                    }

                    wall0.Curve = resArc0;
                }
            }
            // Straight connector meeting an arc: here arc0 is wall1's arc and l1 is the
            // connector's line. Only the line is trimmed, and the trimmed line is also written to
            // the connector's original wall.
            if (wall1.IsArc && wall0.IsLine)
            {
                Arc arc0 = wall1.Curve as Arc;
                Line l1 = wall0.Curve as Line;

                XYZ p = arc0.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane, arc0.Radius, 0, 2 * Math.PI);

                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                if (l1u.Intersect(arc0u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }
                    
                    if (pt.DistanceTo(arc0.GetEndPoint(0)) > pt.DistanceTo(arc0.GetEndPoint(1)))
                    {
                        commandData.Application.Application.Create.NewArc(arc0.GetEndPoint(0), pt, p);
                    }
                    else
                    {
                        commandData.Application.Application.Create.NewArc(pt, arc0.GetEndPoint(1), p);
                    }
                    Line resLine;
                    if (pt.DistanceTo(l1.GetEndPoint(0)) > pt.DistanceTo(l1.GetEndPoint(1)))
                    {
                        resLine = commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(0));
                    }
                    else
                    {
                        resLine = commandData.Application.Application.Create.NewLineBound(pt, l1.GetEndPoint(1));
                    }

                    if (!wall0.WasConnected || wall0.Curve.Length < resLine.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = resLine;
                        
                            
                        // Unlike the line-to-line case, this sub-transaction is not wrapped in a
                        // try, so a failure here leaves the method with an exception.
                        SubTransaction _subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                        _subTransaction.Start();

                        try
                        {
                            WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                            WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = resLine;

                            WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                            WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                        }
                        finally
                        {
                            _subTransaction.Commit();
                        }
                    }

                    
                }

            }

        }
        /// <summary>
        /// Variant of ConnectWallTType used after creation. For two lines with a one-layer wall0,
        /// it trims from the location of wall0's original wall instead of from the stored layer
        /// curve, and it keeps the height of the end being replaced.
        /// </summary>
        private void ConnectWallTType2(NewWallInformation wall0, NewWallInformation wall1, XYZ originalPoint)
        {
            if (wall0.IsLine && wall1.IsLine)
            {
                // For a one-layer wall, reads the live location of the wall left in the model;
                // otherwise the original is gone and the stored layer curve is used.
                Line l0 = (wall0.OriginalWall.OneLayerWall ? (wall0.OriginalWall.Wall.Location as LocationCurve).Curve : wall0.Curve) as Line;
                Line l1 = wall1.Curve as Line;

                Line l0u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l0.GetEndPoint(0)), l0.GetEndPoint(0) - l0.GetEndPoint(1));
                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                // The crossing is found in plan, as in ConnectWallTType. For a one-layer wall0 it
                // starts from that wall's current location, so a trim written by an earlier pair
                // is the starting point for the next one.
                if (l0u.Intersect(l1u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt = resultArray.get_Item(0).XYZPoint;
                    pt = GetPointWithZ(pt, l0.GetEndPoint(0).Z);
                    Line l;
                    if (pt.DistanceTo(l0.GetEndPoint(0)) > pt.DistanceTo(l0.GetEndPoint(1)))
                    {
                        // Example: l0 from (0,0,0) to (10,0,3) meets a line at (12,0). The point
                        // is 12 from the start, so the new line runs from (0,0,0) to (12,0,3),
                        // which keeps the height of the replaced end.
                        l = commandData.Application.Application.Create.NewLineBound(l0.GetEndPoint(0), GetPointWithZ(pt, l0.GetEndPoint(1).Z));
                    }
                    else
                    {
                        l = commandData.Application.Application.Create.NewLineBound(GetPointWithZ(pt, l0.GetEndPoint(0).Z), l0.GetEndPoint(1));
                    }
                    // For a one-layer wall0, wall0.Curve can differ from the live location read
                    // above, so the length test compares the new line with the stored curve, not
                    // with the wall as it stands in the model.
                    if (!wall0.WasConnected || wall0.Curve.Length < l.Length)
                    {
                        wall0.WasConnected = true;
                        try
                        {
                            SubTransaction _subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                            _subTransaction.Start();
                            try
                            {
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                                (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = l;

                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                                WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            }
                            finally
                            {
                                _subTransaction.Commit();
                            }
                            try
                            {
                                if (useMove)
                                {
                                    wall0.OriginalWall.Wall.Location.Move((MyGeometry.GetLocationCurveCurve(wall0.OriginalWall.Wall) as Line).Direction * 0.0001);
                                }
                            }
                            catch { }
                        }
                        catch
                        {
                        }
                        wall0.Curve = l;
                    }
                }
            }
            if (wall0.IsArc && wall1.IsLine)
            {
                Arc arc0 = wall0.Curve as Arc;
                Line l1 = wall1.Curve as Line;

                XYZ p = arc0.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane, arc0.Radius, 0, 2 * Math.PI);

                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                if (l1u.Intersect(arc0u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }

                    Arc resArc;
                    if (pt.DistanceTo(arc0.GetEndPoint(0)) > pt.DistanceTo(arc0.GetEndPoint(1)))
                    {
                        // The new end takes the height of the end it replaces, not the height of
                        // the crossing, which was found in plan.
                        resArc = commandData.Application.Application.Create.NewArc(arc0.GetEndPoint(0), GetPointWithZ(pt, arc0.GetEndPoint(1).Z), p);
                    }
                    else
                    {
                        resArc = commandData.Application.Application.Create.NewArc(GetPointWithZ(pt, arc0.GetEndPoint(0).Z), arc0.GetEndPoint(1), p);
                    }

                    if (!wall0.WasConnected || wall0.Curve.Length < resArc.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = resArc;
                    }
                }
            }
            if (wall0.IsArc && wall1.IsArc)
            {
                Arc arc0 = wall0.Curve as Arc;
                Arc arc1 = wall1.Curve as Arc;

                XYZ p0 = arc0.Evaluate(0.5, true);
                XYZ p1 = arc1.Evaluate(0.5, true);

                Plane plane0 = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane0, arc0.Radius, 0, 2 * Math.PI);

                Plane plane1 = commandData.Application.Application.Create.NewPlane(arc1.Normal, arc1.Center);
                Arc arc1u = commandData.Application.Application.Create.NewArc(plane1, arc1.Radius, 0, 2 * Math.PI);

                IntersectionResultArray resultArray;
                if (arc0u.Intersect(arc1u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }

                    Arc resArc0;
                    if (pt.DistanceTo(arc0.GetEndPoint(0)) > pt.DistanceTo(arc0.GetEndPoint(1)))
                    {
                        resArc0 = commandData.Application.Application.Create.NewArc(arc0.GetEndPoint(0), pt, p0);
                    }
                    else
                    {
                        resArc0 = commandData.Application.Application.Create.NewArc(pt, arc0.GetEndPoint(1), p0);
                    }

                    if (pt.DistanceTo(arc1.GetEndPoint(0)) > pt.DistanceTo(arc1.GetEndPoint(1)))
                    {
                        commandData.Application.Application.Create.NewArc(arc1.GetEndPoint(0), pt, p1);
                    }
                    else
                    {
                        commandData.Application.Application.Create.NewArc(pt, arc1.GetEndPoint(1), p1);
                    }

                    wall0.Curve = resArc0;
                }
            }
            // Straight wall0 meeting an arc: only the line is trimmed. Its new end takes its
            // height from one of the arc's end points, and the trimmed line is also written to
            // wall0's original wall.
            if (wall1.IsArc && wall0.IsLine)
            {
                Arc arc0 = wall1.Curve as Arc;
                Line l1 = wall0.Curve as Line;

                XYZ p = arc0.Evaluate(0.5, true);
                Plane plane = commandData.Application.Application.Create.NewPlane(arc0.Normal, arc0.Center);
                Arc arc0u = commandData.Application.Application.Create.NewArc(plane, arc0.Radius, 0, 2 * Math.PI);

                Line l1u = commandData.Application.Application.Create.NewLineUnbound(GetPointWithZ(l1.GetEndPoint(0)), l1.GetEndPoint(0) - l1.GetEndPoint(1));

                IntersectionResultArray resultArray;
                if (l1u.Intersect(arc0u, out resultArray) == SetComparisonResult.Overlap)
                {
                    XYZ pt;
                    if (resultArray.Size == 2)
                    {
                        if (resultArray.get_Item(0).XYZPoint.DistanceTo(originalPoint) < resultArray.get_Item(1).XYZPoint.DistanceTo(originalPoint))
                        {
                            pt = resultArray.get_Item(0).XYZPoint;
                        }
                        else
                        {
                            pt = resultArray.get_Item(1).XYZPoint;
                        }
                    }
                    else
                    {
                        pt = resultArray.get_Item(0).XYZPoint;
                    }

                    Line resLine;
                    if (pt.DistanceTo(l1.GetEndPoint(0)) > pt.DistanceTo(l1.GetEndPoint(1)))
                    {
                        // The arc end used for the height is chosen by the index of the replaced
                        // line end (1 when the start is kept, 0 otherwise), not by distance.
                        resLine = commandData.Application.Application.Create.NewLineBound(GetPointWithZ(pt, arc0.GetEndPoint(1).Z), l1.GetEndPoint(0));
                    }
                    else
                    {
                        resLine = commandData.Application.Application.Create.NewLineBound(GetPointWithZ(pt, arc0.GetEndPoint(0).Z), l1.GetEndPoint(1));
                    }

                    if (!wall0.WasConnected || wall0.Curve.Length < resLine.Length)
                    {
                        wall0.WasConnected = true;
                        wall0.Curve = resLine;


                        SubTransaction _subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);
                        _subTransaction.Start();

                        try
                        {
                            WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                            WallUtils.DisallowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                            (wall0.OriginalWall.Wall.Location as LocationCurve).Curve = resLine;

                            WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 0);
                            WallUtils.AllowWallJoinAtEnd(wall0.OriginalWall.Wall, 1);
                        }
                        finally
                        {
                            _subTransaction.Commit();
                        }

                    }


                }

            }

        }

        /// <summary>
        /// Records each join between wallInQuestion and another wall in explodeWalls. Both ends of
        /// wallInQuestion are checked through LocationCurve.get_ElementsAtJoin. A pair already
        /// recorded in either order is skipped, so two walls that meet at both ends give only one
        /// entry, at the end reached first. The cost grows with the number of walls times the joins
        /// times both list lengths.
        /// </summary>
        private void InvestigateWallsConnections(List<WallsToConnect> listWallsToConnect, Wall wallInQuestion, List<WallInformation> explodeWalls)
        {
            LocationCurve loc = (wallInQuestion.Location as LocationCurve);
            for (int j = 0; j < 2; j++)
            {
                ElementArray eLeft = loc.get_ElementsAtJoin(j);
                foreach (Element el in eLeft)
                {
                    Wall elementInQuestion = el as Wall;
                    if (elementInQuestion != null)
                    {
                        foreach (WallInformation localWallInformation in explodeWalls)
                        {
                            if (localWallInformation.WallId == elementInQuestion.Id.IntegerValue &&
                                wallInQuestion.Id.IntegerValue != localWallInformation.WallId)
                            {
                                bool needToBeAdded = false;
                                // needToBeAdded becomes true when the pair is already in the list,
                                // in either order. The new entry is then created only while it is
                                // still false.
                                foreach (WallsToConnect wc in listWallsToConnect)
                                {
                                    if ((wc.Wall0Id == wallInQuestion.Id.IntegerValue &&
                                        wc.Wall1Id == localWallInformation.Wall.Id.IntegerValue) ||
                                        (wc.Wall1Id == wallInQuestion.Id.IntegerValue &&
                                        wc.Wall0Id == localWallInformation.Wall.Id.IntegerValue))
                                    {
                                        needToBeAdded = true;
                                    }
                                }

                                int c_x = 0;
                                int c_y = 0;
                                WallConnectionType wct;
                                Wall connector = null;
                                Wall wall0 = null;
                                if (!needToBeAdded)
                                {
                                    if (WallJoins.WallConnections.ConnectingByEnds(wallInQuestion, localWallInformation.Wall, out c_x, out c_y, out wct, out connector, out wall0))
                                    {
                                        // The join point passed in is end j of wallInQuestion,
                                        // where get_ElementsAtJoin reported the other wall.
                                        // WallConnections.ConnectingByEnds decides whether a pair
                                        // is recorded at all and of which type.
                                        WallsToConnect wallsToConnect = new WallsToConnect(wallInQuestion, localWallInformation.Wall, loc.Curve.GetEndPoint(j), wct);
                                        // For a T-junction, connectorId and connectsToId are left
                                        // unset when the connector is null. The trimming passes
                                        // skip a pair whose connectorId matches neither wall id.
                                        if (wct == WallConnectionType.TType)
                                        {
                                            if (connector != null)
                                            {
                                                wallsToConnect.connectorId = connector.Id.IntegerValue;
                                            }
                                            if (connector != null)
                                            {
                                                wallsToConnect.connectsToId = wall0.Id.IntegerValue;
                                            }
                                        }
                                        listWallsToConnect.Add(wallsToConnect);
                                    }
                                }
                            }
                        }
                    }
                }
            }            
        }
        /// <summary>
        /// Returns a one-layer wall type for a compound layer. It is looked up in this order: the
        /// cache, then an existing type with that exact name, then a duplicate of a base type given
        /// the layer's width, material and function. It returns null when the document has no
        /// compound wall type, or when the layer is a Membrane and no one-layer type exists to
        /// copy.
        /// </summary>
        public Autodesk.Revit.DB.WallType GetNewWallType(CompoundStructureLayer currentLayer, string newWallTypeName)
        {
            if (wallTypes.ContainsKey(newWallTypeName))
            {
                return wallTypes[newWallTypeName];
            }
            else
            {
                foreach (Autodesk.Revit.DB.WallType wallType in document.WallTypes)
                {
                    if (wallType.Name == newWallTypeName)
                    {

                        wallTypes.Add(newWallTypeName, wallType);
                        return wallType;
                    }
                }
                Autodesk.Revit.DB.WallType basedOnWallType = null;
                Autodesk.Revit.DB.WallType fallback = null;
                Autodesk.Revit.DB.WallType fallback_1 = null;
                // Chooses the base type. A one-layer type with the same layer function comes
                // first, then any one-layer type, and otherwise any compound type is rebuilt
                // below. Each match overwrites the previous one, so the last fitting type in
                // enumeration order wins.
                foreach (Autodesk.Revit.DB.WallType wallType in document.WallTypes)
                {
                    CompoundStructure cs = wallType.GetCompoundStructure();
                    if (cs != null)
                    {
                        fallback = wallType;
                        IList<CompoundStructureLayer> layersIn = cs.GetLayers();
                        if (layersIn != null && cs != null && layersIn.Count == 1)
                        {
                            fallback_1 = wallType;
                            if (layersIn[0].Function == currentLayer.Function)
                            {
                                basedOnWallType = wallType;
                            }
                        }
                    }
                }
                if (basedOnWallType == null)
                {
                    if (fallback_1 != null)
                    {
                        basedOnWallType = fallback_1;
                    }
                    else if (fallback == null)
                    {
                        return null;
                    }
                }


                SubTransaction _subTransaction = new SubTransaction(commandData.Application.ActiveUIDocument.Document);

                Autodesk.Revit.DB.WallType newWallType = null;

                if (basedOnWallType != null)
                {
                    _subTransaction.Start();

                    newWallType = basedOnWallType.Duplicate(newWallTypeName) as Autodesk.Revit.DB.WallType;

                    _subTransaction.Commit();
                }
                else
                {
                    // With no one-layer type to copy, the last compound type is duplicated and its
                    // structure replaced by a single layer built from currentLayer. Membrane
                    // layers return null here. Any exception is discarded, and then either null or
                    // a duplicate without the new layer is returned, and that duplicate is not
                    // cached.
                    if (currentLayer.Function != MaterialFunctionAssignment.Membrane && fallback != null)
                    {
                        try
                        {

                            _subTransaction.Start();

                            newWallType = fallback.Duplicate(newWallTypeName) as Autodesk.Revit.DB.WallType;

                            _subTransaction.Commit();
                            CompoundStructureLayer cse = new CompoundStructureLayer(currentLayer.Width, currentLayer.Function, currentLayer.MaterialId);

                            IList<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
                            layers.Add(cse);
                            // CreateSimpleCompoundStructure builds a structure from just this one
                            // layer. SetCompoundStructure runs after the sub-transaction has been
                            // committed, so it happens in the caller's transaction.
                            CompoundStructure cs = CompoundStructure.CreateSimpleCompoundStructure(layers);
                            newWallType.SetCompoundStructure(cs);
                            wallTypes.Add(newWallTypeName, newWallType);
                        }
                        catch { }
                        return newWallType;
                    }


                    return null;
                }
                _subTransaction.Start();

                if (newWallType != null)
                {
                    CompoundStructure originalWallTypeCompoundStructure = newWallType.GetCompoundStructure();
                    if (originalWallTypeCompoundStructure != null)
                    {
                        IList<CompoundStructureLayer> layers = originalWallTypeCompoundStructure.GetLayers();
                        if (layers != null)
                        {
                            // A Membrane layer returns null even though the duplicate already
                            // exists in the document under newWallTypeName. That duplicate is not
                            // cached, but a later call with the same name finds it in the name
                            // scan above and returns it with the base type's layer unchanged.
                            if (currentLayer.Function != MaterialFunctionAssignment.Membrane)
                            {
                                // Layer 0 of the duplicated one-layer base is given the source
                                // layer's width, material and function. The resulting type is then
                                // cached, so later calls with the same name skip the document
                                // scan.
                                originalWallTypeCompoundStructure.SetLayerWidth(0, currentLayer.Width);
                                originalWallTypeCompoundStructure.SetMaterialId(0, currentLayer.MaterialId);
                                originalWallTypeCompoundStructure.SetLayerFunction(0, currentLayer.Function);
                                newWallType.SetCompoundStructure(originalWallTypeCompoundStructure);
                                wallTypes.Add(newWallTypeName, newWallType);
                            }
                            else
                            {
                                newWallType = null;
                            }
                        }
                    }
                }
                _subTransaction.Commit();

                return newWallType;
            }

        }
      
    }
}
