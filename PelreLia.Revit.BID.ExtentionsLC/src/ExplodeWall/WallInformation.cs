/*
 * Gathers what is needed to rebuild one Revit wall layer by layer: a fresh copy of its location
 * line or arc, its level, height, normalized orientation, total thickness, and one matching wall
 * type for each non-membrane layer. The constructor does all the work once, and afterward every
 * property is read-only except WallType. It first collects into FamilyInstances the doors, windows
 * and generic model instances hosted by the wall. The per-layer types come from the command
 * runner's GetNewWallType, and NewWallTypeFound tells whether the list covers every such layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;


using Autodesk.Revit.DB;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.ExplodeWall
{
    public class WallInformation
    {
        #region - Properties -

        /// <summary>
        /// Set when the compound structure has exactly one layer, counting membranes; otherwise it
        /// stays false.
        /// </summary>
        public bool OneLayerWall = false;
            
        private int wallId;
        public int WallId
        {
            get { return wallId; }
        }

        private Wall wall;
        public Wall Wall
        {
            get { return wall; }
        }

        private Curve curve;
        public Curve Curve
        {
            get { return curve; }
        }


        private Level level;
        public Level Level
        {
            get { return level; }
        }


        private double height;
        public double Height
        {
            get { return height; }
            
        }

        private XYZ orientation;
        public XYZ Orientation
        {
            get { return orientation; }
        }


        private double totalThickness;
        public double TotalThickness
        {
            get { return totalThickness; }
        }

        /// <summary>
        /// Filled in layer order with one entry per non-membrane layer, so index i matches the i-th
        /// such layer; it is partial when NewWallTypeFound is false.
        /// </summary>
        private List<WallType> newWallTypeList;
        public List<WallType> NewWallTypeList
        {
            get { return newWallTypeList; }
        }

        private bool isArc = false;
        public bool IsArc
        {
            get { return isArc; }
        }

        private bool isLine = false;
        public bool IsLine
        {
            get { return isLine; }
        }

        /// <summary>
        /// True only if every non-membrane layer got a wall type; it also stays true when the type
        /// has no compound structure, which leaves the list empty.
        /// </summary>
        private bool newWallTypeFound;
        public bool NewWallTypeFound
        {
            get { return newWallTypeFound; }
        }

        private CommandRunner commandRunner;

        private List<FamilyInstanceInformation> familyInstances;
        public List<FamilyInstanceInformation> FamilyInstances
        {
            get { return familyInstances; }
        }

        private WallType wallType;
        public WallType WallType
        {
            get { return wallType; }
            set { wallType = value; }
        }



        #endregion

        #region - Constructor -

        public WallInformation(CommandRunner commandRunner, Wall wall)
        {
            this.commandRunner = commandRunner;

            this.wall = wall;
            // wall and wallId must be set before CollectFamilyInstances, which filters by the
            // wall's bounding box and compares hosts against wallId.
            this.wallId = wall.Id.IntegerValue;

            CollectFamilyInstances();

            LocationCurve lc = wall.Location as LocationCurve;
            // This local shadows the field, and only this.curve is stored. A curve that is neither
            // an Arc nor a Line leaves Curve null and both IsArc and IsLine false.
            Curve curve = lc.Curve;
            if (curve is Arc)
            {
                isArc = true;

                // Normalized parameter 0.5 gives the arc's midpoint, so the new arc passes through
                // the same start, middle and end points as the wall's arc.
                XYZ xyz = ((Arc)curve).Evaluate(.5, true);
                this.curve = commandRunner.CommandData.Application.Application.Create.NewArc(MyGeometry.GetEndPoint(curve, 0), MyGeometry.GetEndPoint(curve, 1), xyz);
            }
            if (curve is Line)
            {
                isLine = true;
                this.curve = commandRunner.CommandData.Application.Application.Create.NewLineBound(
                    MyGeometry.GetEndPoint(curve, 0),
                    MyGeometry.GetEndPoint(curve, 1));
            }

            this.level = wall.Level;
            // Read as a raw double in Revit's internal length units, with no conversion.
            this.height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            this.orientation = wall.Orientation.Normalize();

            this.wallType = wall.WallType;
            newWallTypeList = new List<WallType>();
            newWallTypeFound = true;

            string orginalTypeName = wall.WallType.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM).AsValueString();

            CompoundStructure cs = wall.WallType.GetCompoundStructure();
            if (cs != null)
            {
                IList<CompoundStructureLayer> layers = cs.GetLayers();
                if (layers != null)
                {
                    if (layers.Count == 1)
                        OneLayerWall = true;

                    // Example: widths 0.1, 0 (membrane) and 0.5 give TotalThickness 0.6 and two
                    // list entries. After a break, TotalThickness counts only the layers reached
                    // so far.
                    foreach (CompoundStructureLayer layer in layers)
                    {
                        if (layer.Function != MaterialFunctionAssignment.Membrane)
                        {
                            totalThickness += layer.Width;

                            Material material = ElementInfoCS.GetElement(wall.Document, layer.MaterialId) as Material;
                            if (material != null)
                            {
                                // The label passed to GetNewWallType is the material name, then
                                // the width as converted by MyUnit, then a literal mm suffix.
                                string thicknessString = material.Name + " " + MyUnit.CovertFromAPI(commandRunner.Document, UnitType.UT_Length, layer.Width) + " mm";

                                WallType sameWallTypeFound = commandRunner.GetNewWallType(layer, thicknessString);

                                // A missing type ends the scan at once, leaving the list short.
                                if (sameWallTypeFound == null)
                                {
                                    newWallTypeFound = false;
                                    break;
                                }
                                else
                                {
                                    newWallTypeList.Add(sameWallTypeFound);
                                }

                            }
                            else
                            {
                                // A layer without a readable material also ends the scan, after a
                                // modal message box whose caption includes the wall type name.
                                newWallTypeFound = false;

                                string message = Localization.GetString("messageExplodeWallMaterialNotFound");
                                string caption = Localization.GetString("messageBoxCaptionExplodeWallMaterialNotFound");
                                caption = string.Format(caption, wall.WallType.Name);

                                MessageBox.Show(message, caption, MessageBoxButtons.OK);
                                break;

                            }

                        }
                    }


                }
            }


        }
        #endregion


        #region - Collect -

        /// <summary>
        /// Fills FamilyInstances and never leaves it null. It keeps doors, windows and generic
        /// model instances whose bounding boxes intersect the wall's, and only when their
        /// sketch-based host id equals this wall's id.
        /// </summary>
        private void CollectFamilyInstances()
        {
            FilteredElementCollector fec1 = new FilteredElementCollector(commandRunner.Document);
            // Uses the bounding box in the active view, or the model box when the wall is not
            // shown there. Elements outside that box are never considered, even if the wall hosts
            // them.
            BoundingBoxXYZ bbx = wall.get_BoundingBox(commandRunner.Document.ActiveView) ?? wall.get_BoundingBox(null);
            if (bbx == null)
            {
                familyInstances = new List<FamilyInstanceInformation>();
                return;
            }
            Outline outlineFilter = new Outline(bbx.Min, bbx.Max);
            BoundingBoxIntersectsFilter bbFilter = new BoundingBoxIntersectsFilter(outlineFilter);
            ElementCategoryFilter windowCatFilter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            ElementCategoryFilter doorCatFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);
            ElementCategoryFilter genModelCatFilter = new ElementCategoryFilter(BuiltInCategory.OST_GenericModel);
            // Both the category OR filter and the bounding box filter are applied, so an element
            // must pass each one.
            LogicalOrFilter orCatFilter = new LogicalOrFilter(new ElementFilter[]{ windowCatFilter, doorCatFilter, genModelCatFilter});

            fec1.WherePasses(bbFilter);
            fec1.WherePasses(orCatFilter);
            

            familyInstances = new List<FamilyInstanceInformation>();

            foreach (Element element in fec1)
            {
                FamilyInstance fi = element as FamilyInstance;
                // Elements of these categories that are not FamilyInstance objects are skipped.
                if (fi == null)
                    continue;
                Parameter parameter = fi.get_Parameter(BuiltInParameter.INSTANCE_SKETCH_BASED_ID_PARAM);
                // An instance is dropped when this parameter is missing or points at another
                // element.
                if (parameter != null && parameter.AsElementId().IntegerValue == this.wallId)
                {
                    Location location = fi.Location;
                    FamilyInstanceInformation fii = new FamilyInstanceInformation(fi);
                    familyInstances.Add(fii);
                }
            }
        }
        #endregion
    }
}
