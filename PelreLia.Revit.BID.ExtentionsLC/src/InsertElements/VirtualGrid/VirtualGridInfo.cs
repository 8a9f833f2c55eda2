/*
 * Holds the layout settings of a virtual grid of placed elements in a Revit space or along a wall,
 * and drives the dialog that edits them. A wall-based constructor loads document defaults;
 * PromptUserToUpdateParameters then places a temporary planning-origin marker and builds a
 * RuleParameterSet from the current values. It shows FormExtendedRuleParameters in a loop,
 * reacting to its exit codes, until the user confirms or cancels. Edited values come back through
 * UpdateFromRuleParameters, and values computed by the manager's VirtualGrid come back through
 * UpdateFromVirtualGrid. The static document and the vgManager field are set by
 * PromptUserToUpdateParameters and read by the Apply handler, so the dialog must be opened through
 * that method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using System.Windows.Forms;
using Enums = PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
using Ac.Mui;


namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    /// <summary>
    /// Lengths here are stored in Revit internal units (feet); the Revit XYZ properties are marked
    /// XmlIgnore and mirrored by serializable fields, so an instance can round-trip through XML.
    /// </summary>
    public class VirtualGridInfo
    {
        // Backing fields.
        VirtualGridInfoDefaults _defaults = new VirtualGridInfoDefaults();
        /// <summary>
        /// Do the default virtual grid setting for the document.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
    public VirtualGridInfoDefaults Defaults {
      // Replaced by InitalizeDefaults when a wall-based constructor runs; written back to the
      // document by SaveVirtualGridDefaults.
      get { return this._defaults; }
      set { this._defaults = value; }
    }
    // true if distances will determined by engineering rule, otherwise predefined number of objects will be applied.
    bool use_Predefined_Number = true;

    /// <summary>
    /// Overwritten on each CreateRuleParameterSet call from the grid family symbol, so the initial
    /// Return value holds only until the first dialog build.
    /// </summary>
    VirtualGridType gridType = VirtualGridType.Return;
    /// <summary>
    /// The direction of the air flow (Return or Supply). 
    /// </summary>
    public VirtualGridType GridType {
      get { return this.gridType; }
      set { this.gridType = value; }
    }
    
        //Datagrid
        public string ThrowParameterName;
        /// <summary>
        /// Filled from the family symbol only when it supplies a non-blank name; otherwise any
        /// earlier value is kept.
        /// </summary>
        public string CalculatedThrowParameterName;
        double spacing = 13.1233595800399968; // 4 meters default distance
        /// <summary>
        /// Seeds DefaultDiffuser_Elevation, which is the value saved as the document default,
        /// unlike diffuser_Elevation, which belongs to this grid only.
        /// </summary>
        double defaultDiffuser_Elevation = 5.905511811018; // Default height 1.8 meters
        double diffuser_Elevation = 5.905511811018; // Default height 1.8 meters
        /// <summary>
        /// For Return grids this is kept equal to the diffuser elevation by both update methods.
        /// </summary>
        double calculation_Elevation = 5.905511811018; // Default height 1.8 meters
        double distances_Round_To = 0.1640419947505; //0.05 meters;
        double width = 39.37007874012; // 12 meters default width value
        double length = 39.37007874012; // 12 meters default length value
        int number_X = 2;
        int number_Y = 2;
        /// <summary>
        /// Reset to this same value by CreateRuleParameterSet whenever the grid type is Return, and
        /// read from the form only for Supply grids.
        /// </summary>
        public double Air_Speed_in_Space = 0.6561679790033333; // 0.2 meter per second
        /// <summary>
        /// Static so the Apply button handler, which receives only sender and event args, can reach
        /// the document; PromptUserToUpdateParameters sets it before any form is shown.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        static private Document _docStatic;
        /// <summary>
        /// Stored by PromptUserToUpdateParameters and used later by buttonApply_Click to push
        /// values and pull recalculated results.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        IVirtualGridManager vgManager;

      /// <summary>
      /// Constructor
      /// </summary>
      public VirtualGridInfo()
      {



      }

        /// <summary>
        /// A constructor. If wall == null other paremeters are useless.
        /// </summary>
        /// <param name="wall">The Wall for which default values will be applied.</param>
        /// <param name="WallBased">Should be true in hour case, if the virtual grid type is wall based.</param>
        public VirtualGridInfo(Wall wall, bool WallBased = false)
        {
            // With a null wall nothing runs: WallBased stays false, WallId stays -1 and the
            // defaults object remains a fresh VirtualGridInfoDefaults.
            if (wall != null)
            {
                // Set before InitalizeDefaults because that method chooses between the space and
                // the wall default sets based on this flag.
                this.WallBased = WallBased;
                WallId = wall.Id.IntegerValue;
                InitalizeDefaults(wall.Document);
            }
        }
        /// <summary>
        /// -1 marks that no wall has been assigned yet.
        /// </summary>
        private int _wallId = -1;
        private double distance_X = 13.1233595800399968; // 4 meters default distance between two diffusers in X direction
        private double distance_Y = 13.1233595800399968; // 4 meters default distance between two diffusers in Y direction
        
        /// <summary>
        /// Read and update default values.
        /// </summary>
        private void InitalizeDefaults(Document doc)
        {
            if(doc != null)
            {
                // Space-based and wall-based grids keep separate default sets in the document.
                if(!WallBased)
                    this._defaults = VirtualGridInfoDefaults.GetVirtualGridDefaultsSpace(doc);
                else
                     this._defaults = VirtualGridInfoDefaults.GetVirtualGridDefaultsWall(doc);
                
                // If the lookup returns null, _defaults becomes null, the fields keep their
                // initial values and SaveVirtualGridDefaults later does nothing.
                if (this._defaults != null)
                {
                    this.Distance_X = this._defaults.Distance_X;
                    this.Distance_Y = this._defaults.Distance_Y;
                    // Writes the backing fields directly; the properties only wrap them, so the
                    // effect is the same.
                    this.distances_Round_To = this._defaults.Distances_Round_To;
                    this.min_Distance_From_Wall = this._defaults.Min_Distance_From_Wall;
                    this.diffuser_Elevation = this._defaults.Diffuser_Elevation;
                    // Both the per-grid elevation and the default elevation start from the same
                    // stored default.
                    this.DefaultDiffuser_Elevation = this._defaults.Diffuser_Elevation;
                }
            }
        }
        /// <summary>
        /// Chooses wall or space defaults, the placement Z handling of Origin, and the captions and
        /// read-only state of some dialog rows.
        /// </summary>
        public bool WallBased
        {
            get;
            set;
        }

        // Xml Serializer compatible coordinate system and point representation
        public PelreLia.Revit.BID.ExtentionsLC.Serialization.XYZ origin;
        /// <summary>
        /// Must be assigned before XVec is read, because the getter converts it without a null
        /// check; RotatePlacementFs depends on it.
        /// </summary>
        public PelreLia.Revit.BID.ExtentionsLC.Serialization.XYZ xVec;
        public PelreLia.Revit.BID.ExtentionsLC.Serialization.XYZ yVec;

        /// <summary>
        /// Updates the origin of the layout based on selected elemnt.
        /// If placementType is Wall, this should be call on each wall change.
        /// </summary>
        private void RotatePlacementFs(Document doc, FamilyInstance originFi)
        {
            // A null instance (for example when placement failed) is ignored.
            if (originFi != null)
            {
                // Signed angle, measured around the vertical axis, from the instance's hand
                // direction to the grid X direction. Example: hand along global X and XVec along
                // global Y gives π/2, so the marker is turned 90° to line up with the grid.
                double angle = originFi.HandOrientation.AngleOnPlaneTo(XVec, XYZ.BasisZ);

                // An exact zero skips the rotation and its transaction work entirely.
                if (angle != 0)
                {
                    // Unbound vertical line through Origin, used as the rotation axis so the
                    // marker turns in place about the grid origin.
                    Line line = doc.Application.Create.NewLine(Origin, XYZ.BasisZ, false);

                    ElementTransformUtilities.RotateElement(doc, originFi.Id, line, angle, true);
                }
            }
        }
       
        /// <summary>
        /// Returns true only when the user confirms without having pressed Apply before; cancel is
        /// set only when the dialog closes with an exit code that the loop does not handle.
        /// </summary>
        public bool PromptUserToUpdateParameters(Document doc, IVirtualGridManager vgManager, out bool cancel, string formCaption = "")
        {
            cancel = false;

            this.vgManager = vgManager;

            // Besides building the rows, this call refreshes gridType from the grid family symbol,
            // so later Supply/Return checks use the current type.
            RuleParameterSet rps = CreateRuleParameterSet(doc, vgManager.VGrid._spatialElement, vgManager);

            if (string.IsNullOrWhiteSpace(formCaption))
                formCaption = Localization.GetString("globalCaptionManageVirtualGrid");

            // Example result: "Manage - Air Terminals, MyFamily:Type A"; the sub-component must
            // have a category and a symbol or this line throws.
            string fullFormCaption = formCaption + " - " + vgManager.VgSubComponent.Category.Name + ", " + vgManager.VgSubComponent.Symbol.Family.Name + ":" +
                                      vgManager.VgSubComponent.Symbol.Name;

            // Show origin
            _docStatic = doc;
            FamilyInstance fiOrigin = null;

            // Looks up the planning-origin marker family under either of the two symbol names;
            // without it no marker is shown and the dialog still opens.
            FamilySymbol fs = SpecialGrid.GetSpecialGridFamilySymbol(doc, new List<string> { "M_Planning_Origin", "I_Planning_Origin" } ) as FamilySymbol;

            if (fs != null)
            {
                // The marker is placed only when a level can be resolved from the grid origin.
                Level levelPlace = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);
                if (levelPlace != null)
                {
                    // Placement errors are swallowed inside the transaction, and the commit still
                    // runs, so the dialog opens even if no marker was created.
                    GlobalTransaction.StartTransaction();
                    try
                    {
                        // Wall-based grids place the marker at the full Origin with its Wall flag
                        // on; space-based grids drop it to the space level's elevation at the same
                        // X and Y.
                        if (WallBased) // By wall base VG
                        {
                            fiOrigin = PlacePlanningOrigin(doc, Origin, fs, true, levelPlace);
                        }
                        else
                        {
                            Level level = vgManager.Space.GetLevel();

                            if (level != null)
                            {
                                fiOrigin = PlacePlanningOrigin(doc, new XYZ(Origin.X, Origin.Y, (level.Elevation)), fs, false, level);
                            }

                        }

                    }
                    catch { }
                    GlobalTransaction.CommitTransaction();

                    // Regenerates so the marker is visible in the view while the modal dialog is
                    // open.
                    DocumentManager.RegenerateWithRefreshActiveView(doc);
                }
            }

            // Activation of rule frame

            Func<String, double, bool> checkRule = vgManager.CheckRule;

            // Each pass builds a new form from rps; only the return statements leave the loop, so
            // the pick and adjust-view exits reopen the dialog with refreshed values.
            while (true)
            {
                // Evoke gui
                FormExtendedRuleParameters form = new FormExtendedRuleParameters(rps, fullFormCaption, false, doc, checkRule, this.GridType, vgManager);

                // Lets Apply push values to the grid and rebuild the rows without closing the
                // dialog.
                form.buttonApply.Click += buttonApply_Click;

                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The temporary marker is removed on confirmation whether or not Apply was
                    // used.
                    if (fiOrigin != null)
                    {
                        fiOrigin.DeleteElement();
                    }

                    // buttonApply_Click sets applyPerformed after it has already pushed the
                    // values, so a confirmation after Apply returns false without applying them a
                    // second time.
                    if (!form.applyPerformed) // True if apply button has been pressed
                    {
                        form.RefreshParameterSet(); // Get actual values from the form.                       
                        RuleParameterSet rrps = form.ParameterSet;
                        UpdateFromRuleParameters(doc, rrps);
                        // Space-based grids carry the placement elevation in Origin's Z;
                        // wall-based grids keep Origin unchanged.
                        if (!WallBased)
                            Origin = new XYZ(Origin.X, Origin.Y, this.Diffuser_Elevation);

                        // Hands this object to the manager's grid as its current settings.
                        vgManager.VGrid.GridInfo = this;

                        return true;

                    }
                    else
                        return false;
                }
                else
                {
                    // A non-OK close is either a request from the form to interact with the model
                    // or a cancellation.
                    switch (form.ExitCode)
                    {
                        // The exit code is reset on the closing form, which is then dropped; the
                        // next loop pass creates a fresh one.
                        case FormExitCodes.AdjustView:
                            form.ExitCode = FormExitCodes.Undefined;
                            form.DialogResult = System.Windows.Forms.DialogResult.OK;

                            // Pick an element on its view.
                            MyElement.PickOne(new UIDocument(doc));

                            // Updating calculated now vales.
                            form.RefreshParameterSet(); // Get actual values from the form.
                            
                            // Carries the user's unsaved edits into the next form instance so they
                            // are not lost while picking.
                            rps = form.ParameterSet;
                            break;

                        case FormExitCodes.PickElement:
                            form.ExitCode = FormExitCodes.Undefined;
                            form.DialogResult = System.Windows.Forms.DialogResult.OK;

                            // Restricted to wall elements; the cast leaves pickedWall null if
                            // something else is returned.
                            Wall pickedWall = SelectionUtils.PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, new PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Localization.GetString("messageSelectWall")) as Wall;
                            if (pickedWall == null)
                            {
                                try
                                {
                                    // Fallback pick at the Z of the space's location point; any
                                    // failure leaves pickedWall null.
                                    pickedWall = VGSelectionUtilities.PickWallByPoint(new UIDocument(doc), vgManager.Space.GetLocationPointPoint().Z, "");
                                }
                                catch { }
                            }


                            // Captures the form's values before the grid is recalculated, so a new
                            // wall is combined with the user's latest edits.
                            form.RefreshParameterSet(); // Get actual values from the form.

                            UpdateFromRuleParameters(doc, form.ParameterSet);

                            // Without a picked wall the model is not touched, but the rows are
                            // still rebuilt below.
                            if (pickedWall != null)
                            {
                                GlobalTransaction.StartTransaction();

                                try
                                {
                                    if (fiOrigin != null)
                                    {
                                        try
                                        {
                                            // The old marker is deleted before the grid moves,
                                            // since it marks the previous origin.
                                            fiOrigin.DeleteElement();
                                        }
                                        catch { }
                                    }

                                    vgManager.VGrid.Wall = pickedWall;
                                    WallId = pickedWall.Id.IntegerValue;
                                    // Recomputes the grid's bounding rectangle against the new
                                    // wall using this object's values.
                                    vgManager.VGrid.CalculateBoundingRectangle(doc, this);

                                    if (!WallBased)
                                        Origin = new XYZ(Origin.X, Origin.Y, this.Diffuser_Elevation);

                                    // Pushes these settings to the grid proxy and rechecks its
                                    // binding before reading back the recalculated values.
                                    vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                                    vgManager.CheckBinding(vgManager.Binding);
                                   
                                    // Pulls back computed values such as actual counts and
                                    // distances so the rebuilt dialog shows them.
                                    UpdateFromVirtualGrid(vgManager.VGrid);

                                    if (fs != null)
                                    {
                                        // Places a fresh marker at the recalculated Origin, with
                                        // the same level lookup and failure handling as the first
                                        // placement.
                                        Level levelPlace = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);
                                        if (levelPlace != null)
                                        {
                                            GlobalTransaction.StartTransaction();
                                            try
                                            {
                                                fiOrigin = PlacePlanningOrigin(doc, Origin, fs, false, levelPlace);
                                            }
                                            catch { }
                                            GlobalTransaction.CommitTransaction();
                                        }
                                    }

                                }
                                catch { }

                                

                                // Commits even if a step above threw, because exceptions inside
                                // the block are swallowed.
                                GlobalTransaction.CommitTransaction();

                                // Uses the static document, which is the same document that was
                                // passed in.
                                new UIDocument(_docStatic).RefreshActiveView();
                            }

                            // Rebuilds the rows from the updated state so the next form shows the
                            // new wall's geometry.
                            rps = CreateRuleParameterSet(doc, vgManager.VGrid._spatialElement, vgManager);

                            break;

                        // Any other exit code is treated as cancel: the marker is removed and
                        // nothing is written back to the grid.
                        default:
                            cancel = true;
                            if (fiOrigin != null)
                            {
                                try
                                {
                                    fiOrigin.DeleteElement();
                                }
                                catch { }
                            }                          

                            return false;
                    }
                }   
            }
        }
        
        /// <summary>
        /// This function is static, because it will be called by vgManager class but it is dependant of GridInfo filed
        /// inside the class vgManager and should be migrated to IVirtualGridManager class.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="spatialElement">The space in which virtual grid is placed.</param>
        /// <returns></returns>
        public RuleParameterSet CreateRuleParameterSet(Document doc, SpatialElement spatialElement, IVirtualGridManager vgManager)
        {
            // Side effect: sets the grid type from the grid family symbol before any row is built.
            gridType =  VirtualGridTypeUtilities.GetGridType(vgManager.GridFs);
            if (gridType == VirtualGridType.Return)
                Air_Speed_in_Space = 0.6561679790033333;


            //Form element
            string spaceNbr = "   ";
            // Number of decimals the document uses to display lengths, turned into a format string
            // by GetFormat.
            int du = MyUnit.GetDispalyUnitRounding(UnitType.UT_Length, doc);
            string rounding = GetFormat(du);

            // Rows are shown in the order they are added; separator rows are read-only headings
            // that group the rows after them.
            RuleParameterSet rps = new RuleParameterSet();
            rps.CaptionWidth = 220;
            rps.ValueWidth = 90;
            rps.RuleParameters = new List<RuleParameter>();

            RuleParameter rp;

            // Distribution area

            rp = new RuleParameter();
            rp.Name = "separatorDiffuserDistributionArea";
            rp.Caption = Localization.GetString("globalCaptionDiffuserDistributionArea");
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;

            rps.RuleParameters.Add(rp);

            // Width and Length

            rps.AddRuleParameter(doc, "Length", spaceNbr + Localization.GetString("globalCaptionLengthXDirection"), UnitType.UT_Length, this.Length, rounding);
            rps.AddRuleParameter(doc, "Width", spaceNbr + Localization.GetString("globalCaptionWidthYDirection"), UnitType.UT_Length, this.Width, rounding);

            // Button row for picking the X base wall; it is marked read-only for wall-based grids.
            rp = new RuleParameter();
            rp.Name = "boundingWallPicker";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionXBaseWall");
            rp.ValueString = Localization.GetString("messagePickAWall");
            rp.SetDataType(typeof(DataGridViewButtonCell));

            if(WallBased)
                rp.ReadOnly = true;

            rps.RuleParameters.Add(rp);

            // Space information

            rp = new RuleParameter();
            rp.Name = "separatorAirSpeedInSpace";
            rp.Caption = Localization.GetString("globalCaptionRoomSpace");
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            rps.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = "spaceNameRule";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionRoomSpaceName");
            // Without a spatial element, the name, number and level rows stay without a value.
            if (spatialElement != null)
            {
                rp.ValueString = spatialElement.Name;
            }
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rps.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = "spaceNumberRule";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionRoomSpaceNumber");

            if (spatialElement != null)
            {
                rp.ValueString = spatialElement.Number;
            }

            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rps.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = "spaceLevelRule";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionRoomSpaceLevel");
            if (spatialElement != null)
            {
                Level level = spatialElement.GetLevel();
                if (level != null)
                {
                    rp.ValueString = level.Name;
                }
            }
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rps.RuleParameters.Add(rp);

            // Constraints

            if (gridType == VirtualGridType.Supply)
            {
                // Only Supply grids expose the air speed, formatted with the document's velocity
                // rounding rather than the length rounding.
                rps.AddRuleParameter(doc, "Air_Speed_in_Space", spaceNbr + Localization.GetString("globalCaptionMaximalAirSpeedInSpace"), UnitType.UT_HVAC_Velocity, this.Air_Speed_in_Space, GetFormat(MyUnit.GetDispalyUnitRounding(UnitType.UT_HVAC_Velocity, doc)));
            }

            rp = new RuleParameter();
            rp.Name = "separatorMechanicaAirFlow";
            rp.Caption = Localization.GetString("globalCaptionConstraints");
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            rps.RuleParameters.Add(rp);
            
            // Same row name in both modes so UpdateFromRuleParameters reads it the same way; only
            // the caption switches between elevation and face offset.
            if (!WallBased)
                rps.AddRuleParameter(doc, "Default_Diffuser_Elevation", spaceNbr + Localization.GetString("globalCaptionDefaultElevation"), UnitType.UT_Length, this.defaultDiffuser_Elevation, rounding);
            else
                rps.AddRuleParameter(doc, "Default_Diffuser_Elevation", spaceNbr + Localization.GetString("globalCaptionDefaultFaceOffset"), UnitType.UT_Length, this.defaultDiffuser_Elevation, rounding);

            if (!WallBased)
                rps.AddRuleParameter(doc, "Diffuser_Elevation", spaceNbr + Localization.GetString("globalCaptionElementPlacementElevation"), UnitType.UT_Length, this.Diffuser_Elevation, rounding);
            else
                rps.AddRuleParameter(doc, "Diffuser_Elevation", spaceNbr + Localization.GetString("globalCaptionElementPlacementFaceOffset"), UnitType.UT_Length, this.Diffuser_Elevation, rounding);

            try
            {
                // Find returns null if the row is missing, and the resulting exception is
                // swallowed; otherwise the row is editable only when the manager allows elevation
                // changes.
                rps.RuleParameters.Find(x => x.Name == "Diffuser_Elevation").ReadOnly = !vgManager.CanChangeElementElevation;
            }
            catch { }
            
            string diffSelector = "";
            string diffName = "";
           
            try
            {
                // The grid family symbol may name the parameter that holds the throw and its
                // display caption; a missing parameter throws and leaves both strings empty.
                diffSelector = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameter).AsString();
                diffName = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridThrowParameterDisplayName).AsString();
            }
            catch { }

            string diffUNameDefault = Localization.GetString("globalCaptionThrow");

            // A family-supplied display name replaces the localized default caption.
            if(!string.IsNullOrWhiteSpace(diffName))
            {
                diffUNameDefault = diffName;
            }

            if(!string.IsNullOrWhiteSpace(diffSelector))
            {
                ThrowParameterName = diffSelector;
            }

            // Throw and calculation elevation rows exist only for Supply grids, matching the
            // Supply-only reads in UpdateFromRuleParameters.
            if (gridType == VirtualGridType.Supply)
                rps.AddRuleParameter(doc, "Throw", spaceNbr + diffUNameDefault, UnitType.UT_Length, this.Throw, rounding);

            string diffUNameCalcDefault;
            string diffCalcName;
            string diffCalcSelector;

            if (gridType == VirtualGridType.Supply)
            {
                rps.AddRuleParameter(doc, "Calculation_Elevation", spaceNbr + Localization.GetString("globalCaptionCalculationElevation"), UnitType.UT_Length, this.Calculation_Elevation, rounding);
                diffCalcName = "";
                diffCalcSelector = "";
                try
                {
                    // Same lookup pattern as the throw parameter, for the calculated throw name
                    // and caption.
                    diffCalcSelector = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridCalculatedThrowParameter).AsString();
                    diffCalcName = vgManager.GridFs.get_Parameter(GlobalParametersVG.VirtualGridCalculatedThrowParameterDisplayName).AsString();
                }
                catch { }

                 diffUNameCalcDefault = Localization.GetString("globalCaptionCalculatedThrow");

                if (!string.IsNullOrWhiteSpace(diffCalcName))
                {
                    diffUNameCalcDefault = diffCalcName;
                }

                rps.AddRuleParameter(doc, "Calculated_Throw", spaceNbr + diffUNameCalcDefault, UnitType.UT_Length, this.Calculated_Throw, rounding, false, true);

                if(!string.IsNullOrWhiteSpace(diffCalcSelector))
                {
                    CalculatedThrowParameterName = diffCalcSelector;
                }
            }
            rp = new RuleParameter();
            rp.Name = "seperatorDiffuserDistributionPlaning";
            rp.Caption = Localization.GetString("globalCaptionDiffuserDistributionPlaning");
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            rps.RuleParameters.Add(rp);

            // Arrayed distances
            rp = new RuleParameter();
            rp.Name = "Real_Nr_Of_DiffusersRule";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionRealNumberOfDiffusers");
            // Read-only count taken from the manager's actual sub-components, not from Number_X ×
            // Number_Y.
            rp.ValueString = Convert.ToString(vgManager.RealSubComponentCount);
            rp.SetDataType(typeof(int));
            rp.ReadOnly = true;
            rps.RuleParameters.Add(rp);

            rps.AddRuleParameter(doc, "Distance_X", spaceNbr + Localization.GetString("globalCaptionDistance") + " X", UnitType.UT_Length, Distance_X, rounding);
            rps.AddRuleParameter(doc, "Distance_Y", spaceNbr + Localization.GetString("globalCaptionDistance") + " Y", UnitType.UT_Length, Distance_Y, rounding);

            // When the Calculate_Array_Distance flag is on, the X and Y distance rows are locked;
            // a missing row just skips the lock.
            if (this.Calculate_Array_Distance)
            {
                try
                {
                    rps.GetRuleParameter("Distance_X").ReadOnly = true;
                    rps.GetRuleParameter("Distance_Y").ReadOnly = true;
                }catch { }
            }

            rp = new RuleParameter();
            rp.Name = "Number_X";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionNumberInXDirection");
            rp.ValueString = Convert.ToString(Number_X);
            rp.SetDataType(typeof(int));
            rps.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = "Number_Y";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionNumberInYDirection");
            rp.ValueString = Convert.ToString(Number_Y);
            rp.SetDataType(typeof(int));
            rps.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = "Calculate_Array_Distance";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionDistributeByCalculatedThrow");
            // Booleans are stored as "True"/"False" text and read back by GetValueBoolean.
            rp.ValueString = Convert.ToString(this.Calculate_Array_Distance);
            rp.SetDataType(typeof(bool));
            rps.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = "calculateBySpacingButton";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionCalculateByThrowButton");
            rp.SetDataType(typeof(DataGridViewButtonCell));
            rp.ValueString = Localization.GetString("buttonCalculateFormula");
            rps.RuleParameters.Add(rp);


            // Placement

            rp = new RuleParameter();
            rp.Name = "seperatorPlacementParameters";
            rp.Caption = Localization.GetString("globalCaptionPlacementParameters");
            rp.ValueString = "";
            rp.SetDataType(typeof(string));
            rp.ReadOnly = true;
            rp.Separtator = true;
            rps.RuleParameters.Add(rp);

            // Offsets of the first element from the origin, followed by rounding and minimum wall
            // clearance.
            rps.AddRuleParameter(doc, "Default_X", spaceNbr + Localization.GetString("globalCaptionOffsetFromOriginInXDirection"), UnitType.UT_Length, this.Default_X, rounding);
            rps.AddRuleParameter(doc, "Default_Y", spaceNbr + Localization.GetString("globalCaptionOffsetFromOriginInYDirection"), UnitType.UT_Length, this.Default_Y, rounding);
            rps.AddRuleParameter(doc, "Distances_Round_To", spaceNbr + Localization.GetString("globalCaptionDistancesRoundTo"), UnitType.UT_Length, this.distances_Round_To, rounding);
            rps.AddRuleParameter(doc, "Min_Distance_From_Wall", spaceNbr + Localization.GetString("globalCaptionMinimumDistanceFromWall"), UnitType.UT_Length, this.Min_Distance_From_Wall, rounding);

            // These two captions are fixed English text, unlike the localized rows around them.
            RuleParameter rpp = new RuleParameter();            
            rpp.Name = "Reverse_X";
            rpp.Caption = spaceNbr + "Mirror X";
            rpp.ValueString = Convert.ToString(this.Reverse_X);
            rpp.SetDataType(typeof(bool));
            rps.RuleParameters.Add(rpp);
           
            RuleParameter rpp1 = new RuleParameter();           
            rpp1.Name = "Reverse_Y";
            rpp1.Caption = spaceNbr + "Mirror Y";
            rpp1.ValueString = Convert.ToString(this.Reverse_Y);
            rpp1.SetDataType(typeof(bool));
            rps.RuleParameters.Add(rpp1);

            // Diffuser distances;

            rp = new RuleParameter();
            rp.Name = "separatorDiffuserDistances";
            rp.Caption = Localization.GetString("globalCaptionDiffuserDistancesStartEnd");
            rp.SetDataType(typeof(string));
            rp.ValueString = "";
            rp.ReadOnly = true;
            rp.Separtator = true;
            rps.RuleParameters.Add(rp);

            // Start and end distances are values kept on this object, shown in the same format as
            // the other lengths.
            rps.AddRuleParameter(doc, "X_Start", spaceNbr + Localization.GetString("globalCaptionXDirectionStart"), UnitType.UT_Length, this.X_Start, rounding, false, true);
            rps.AddRuleParameter(doc, "Y_Start", spaceNbr + Localization.GetString("globalCaptionYDirectionStart"), UnitType.UT_Length, this.Y_Start, rounding, false, true);
            rps.AddRuleParameter(doc, "X_End", spaceNbr + Localization.GetString("globalCaptionXDirectionEnd"), UnitType.UT_Length, this.X_End, rounding, false, true);
            rps.AddRuleParameter(doc, "Y_End", spaceNbr + Localization.GetString("globalCaptionYDirectionEnd"), UnitType.UT_Length, this.Y_End, rounding, false, true);

            // Actual counts and distances, filled by UpdateFromVirtualGrid, are shown read-only.
            rp = new RuleParameter();
            rp.Name = "X_Number_True";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionX_Number_True");
            rp.ValueString = Convert.ToString(this.X_Number_True);
            rp.SetDataType(typeof(int));
            rp.ReadOnly = true;
            rps.RuleParameters.Add(rp);

            rp = new RuleParameter();
            rp.Name = "Y_Number_True";
            rp.Caption = spaceNbr + Localization.GetString("globalCaptionY_Number_True"); ;
            rp.ValueString = Convert.ToString(this.Y_Number_True);
            rp.SetDataType(typeof(int));
            rp.ReadOnly = true;
            rps.RuleParameters.Add(rp);

            rps.AddRuleParameter(doc, "Dx_True", spaceNbr + Localization.GetString("globalCaptionRealDistance") + " X", UnitType.UT_Length, this.Dx_True, rounding, false, true);
            rps.AddRuleParameter(doc, "Sy_True", spaceNbr + Localization.GetString("globalCaptionRealDistance") + " Y", UnitType.UT_Length, this.Sy_True, rounding, false, true);

            return rps;
        }

        /// <summary>
        /// Builds a composite format with p optional decimals. Example: p = 2 gives "{0:0.##}", so
        /// 3.14159 shows as "3.14" and 3.1 as "3.1"; p = 0 gives "{0:0.}".
        /// </summary>
        private string GetFormat(int p)
        {
            string format = "{0:0.";
            for (int i = 0; i < p; i++)
            {
                format += "#";
            }

            format += "}";
            return format;
        }

        /// <summary>
        /// Reads the edited rows back into the properties; each double and integer lookup is passed
        /// the current value as its default, so rows that are absent for this grid type go through
        /// the same calls.
        /// </summary>
        public void UpdateFromRuleParameters(Document doc, RuleParameterSet rezultParameters)
        {
            if (this.gridType == VirtualGridType.Supply)
                this.Throw = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Throw", this.Throw);
            // Read before Calculation_Elevation so that a Return grid copies the newly entered
            // elevation, not the old one.
            this.Diffuser_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Diffuser_Elevation", this.Diffuser_Elevation);
            if (this.gridType == VirtualGridType.Supply)
                this.Calculation_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Calculation_Elevation", this.Calculation_Elevation);
            else if (this.gridType == VirtualGridType.Return)
                this.Calculation_Elevation = this.Diffuser_Elevation;
            this.Distances_Round_To = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distances_Round_To", this.Distances_Round_To);
            this.Width = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Width", this.Width);
            this.Length = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Length", this.Length);
            this.Min_Distance_From_Wall = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Min_Distance_From_Wall", this.Min_Distance_From_Wall);
            this.Default_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_X", this.Default_X);
            this.Default_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_Y", this.Default_Y);
            this.Number_X = rezultParameters.GetValueInteger("Number_X", this.Number_X);
            this.Number_Y = rezultParameters.GetValueInteger("Number_Y", this.Number_Y);
            // Boolean lookups take no default, unlike the numeric ones.
            this.Calculate_Array_Distance = rezultParameters.GetValueBoolean("Calculate_Array_Distance");
            if (this.gridType == VirtualGridType.Supply)
                this.Air_Speed_in_Space = rezultParameters.GetValueDouble(doc, UnitType.UT_HVAC_Velocity, "Air_Speed_in_Space", this.Air_Speed_in_Space);
            this.Distance_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_X", this.Distance_X);
            this.Distance_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_Y", this.Distance_Y);
            this.Reverse_X = rezultParameters.GetValueBoolean("Reverse_X");
            this.Reverse_Y = rezultParameters.GetValueBoolean("Reverse_Y");
            // The default elevation is kept separate so SaveVirtualGridDefaults can store it
            // without overwriting this grid's own placement elevation.
            this.DefaultDiffuser_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_Diffuser_Elevation", this.DefaultDiffuser_Elevation);
        }

        /// <summary>
        /// Copies results held on the VirtualGrid back into this object, including actual counts
        /// and Use_Predefined_Number, which the form never edits.
        /// </summary>
        private void UpdateFromVirtualGrid(VirtualGrid vGrid)
        {
            if (this.gridType == VirtualGridType.Supply)
                this.Throw = vGrid.Throw;
            this.Spacing = vGrid.Spacing;
            // Assigned first so a non-Supply grid mirrors the fresh elevation into
            // Calculation_Elevation.
            this.Diffuser_Elevation = vGrid.Diffuser_Elevation;
            if (this.gridType == VirtualGridType.Supply)
                this.Calculation_Elevation = vGrid.Calculation_Elevation;
            else
                this.Calculation_Elevation = this.Diffuser_Elevation;
            this.Distances_Round_To = vGrid.Distances_Round_To;
            this.Width = vGrid.Width;
            this.Length = vGrid.Length;
            this.Min_Distance_From_Wall = vGrid.Min_Distance_From_Wall;
            this.Default_X= vGrid.Default_X;
            this.Default_Y = vGrid.Default_Y;
            this.Reverse_X = vGrid.Reverse_X;
            this.Reverse_Y = vGrid.Reverse_Y;
            this.Number_X = vGrid.Number_X;
            this.Number_Y = vGrid.Number_Y;
            this.Use_Predefined_Number = vGrid.Use_Predefined_Number;
            this.Calculate_Array_Distance = vGrid.Calculate_Array_Distance;
            if (this.gridType == VirtualGridType.Supply)
                this.Air_Speed_in_Space = vGrid.Air_Speed_in_Space;
            // Actual counts come only from the grid; the form shows them read-only.
            this.X_Number_True = vGrid.X_Number_True;
            this.Y_Number_True = vGrid.Y_Number_True;
            this.Distance_X = vGrid.Distance_X;
            this.Distance_Y = vGrid.Distance_Y;
        }

        // On form call back method. For way to add some specific preprocessing to ok button when form is closing.
        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            // The sender is the Apply button; FindForm returns its hosting dialog, and anything
            // other than a FormExtendedRuleParameters makes the handler do nothing.
            var form = (sender as Control).FindForm() as FormExtendedRuleParameters;

            if (form != null)
            {
                // Pulls the grid cell values into ParameterSet before they are read.
                form.RefreshParameterSet(); // Get actual values from the form.
                
            // Update calculated values
            UpdateFromRuleParameters(_docStatic, form.ParameterSet);
            // Errors in the update are swallowed, and the commit after the block still runs.
            GlobalTransaction.StartTransaction();
            try
            {
                // Swift x and y direction update
                double temp = this.Length;
                // Length and Width are saved before Origin changes and assigned back afterwards.
                double temp1 = this.Width;

                if (!WallBased)
                    Origin = new XYZ(Origin.X, Origin.Y, this.Diffuser_Elevation);

                Width = temp1;
                Length = temp;

                // Update if some mechanical things chanced. .

                vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                // Rechecks the proxy binding after the update so the recalculated grid state is
                // current before it is read back.
                vgManager.CheckBinding(vgManager.Binding);
                // Update calculated values
                UpdateFromVirtualGrid(vgManager.VGrid);

                // Re-Bind the grid
                form.BindData(CreateRuleParameterSet(_docStatic, vgManager.Space, vgManager));
                // Rebinding replaces the rows, so the grid look is initialized again for the new
                // rows.
                form.InitalizeGridLook();

                }
            catch { }
            GlobalTransaction.CommitTransaction();
               
            // Refreshes the view through the static document so the updated grid is shown while
            // the dialog stays open.
            new UIDocument(_docStatic).RefreshActiveView();
                // Tells the confirm path in PromptUserToUpdateParameters that the values were
                // already applied.
                form.applyPerformed = true;
           
            
            }

        }

        /// <summary>
        /// Set new virtual grid defaults of document. If there are no values, creates them.
        /// </summary>
        public void SaveVirtualGridDefaults()
        {
            // With no defaults object (lookup failed in InitalizeDefaults) nothing is saved.
            if (this._defaults != null)
            {
                this._defaults.Distance_X = this.Distance_X;
                this._defaults.Distance_Y = this.Distance_Y;
                this._defaults.Distances_Round_To = this.distances_Round_To;
                this._defaults.Min_Distance_From_Wall = this.min_Distance_From_Wall;

                // Stores the default elevation, not this grid's current Diffuser_Elevation.
                this._defaults.Diffuser_Elevation = this.DefaultDiffuser_Elevation;

                // Writes to the same space or wall default set that InitalizeDefaults read from.
                if (!WallBased)
                    VirtualGridInfoDefaults.SetVirtualGridDefaultsSpace(this._defaults);           
                else         
                    VirtualGridInfoDefaults.SetVirtualGridDefaultsWall(this._defaults);  
            }
           
        }

        /// <summary>
        /// Returns null when instance creation fails; a later failure in setting the flag or
        /// rotating still returns the created instance.
        /// </summary>
        public FamilyInstance PlacePlanningOrigin(Document doc, XYZ point, FamilySymbol fs, bool wallBasedPar, Level l)
        {
            FamilyInstance fi = null;
            try
            {
                // Level-hosted, non-structural instance placed at the given point.
                fi = doc.Create.NewFamilyInstance(point,fs, l, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

               
                    try
                    {
                        // A marker family without a "Wall" parameter is left as is; 1 marks
                        // wall-based and 0 space-based.
                        Parameter parm = fi.GetParameter("Wall");
                        if (parm != null)
                        {
                            if (wallBasedPar)
                            {
                                parm.Set(1);
                            }
                            else
                            {
                                parm.Set(0);
                            }
                        }
                    }
                    catch
                    { }
                
                // Turns the marker to match XVec about Origin, so both must be set before
                // placement.
                RotatePlacementFs(doc, fi);
            }
            catch { }
            return fi;
        }

        [System.Xml.Serialization.XmlIgnore]
        public XYZ Origin
        {
          // A new Revit XYZ is built from the serializable field on each read; origin must be set
          // first.
          get { return this.origin.GetXYZ(); }
          // Setting stores a serializable copy, so the Revit XYZ is not kept.
          set { this.origin = new PelreLia.Revit.BID.ExtentionsLC.Serialization.XYZ(value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public XYZ XVec
        {
          get { return this.xVec.GetXYZ(); }
          set { this.xVec = new PelreLia.Revit.BID.ExtentionsLC.Serialization.XYZ(value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public XYZ YVec
        {
          get { return this.yVec.GetXYZ(); }
          set { this.yVec = new PelreLia.Revit.BID.ExtentionsLC.Serialization.XYZ(value); }
        }

        /// <summary>
        /// Value offered as the document default and saved by SaveVirtualGridDefaults.
        /// </summary>
        public double DefaultDiffuser_Elevation
        {
            get { return this.defaultDiffuser_Elevation; }
            set { this.defaultDiffuser_Elevation = value; }
        }
        
        /// <summary>
        /// Elevation for this grid; for space-based grids it also becomes Origin's Z after the
        /// dialog.
        /// </summary>
        public double Diffuser_Elevation
        {
            get { return this.diffuser_Elevation; }
            set { this.diffuser_Elevation = value; }
        }

        public double Calculation_Elevation
        {
            get { return this.calculation_Elevation; }
            set { this.calculation_Elevation = value; }
        }

        public double Distances_Round_To
        {
            get { return this.distances_Round_To; }
            set { this.distances_Round_To = value; }
        }

        public double Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        public double Length
        {
            get { return this.length; }
            set { this.length = value; }
        }

        double min_Distance_From_Wall;
        
        public double Min_Distance_From_Wall
        {
            get { return this.min_Distance_From_Wall; }
            set { this.min_Distance_From_Wall = value; }
        }

        double default_X;
        public double Default_X
        {
            get { return this.default_X; }
            set { this.default_X = value; }
        }

        double default_Y;
        public double Default_Y
        {
            get { return this.default_Y; }
            set { this.default_Y = value; }
        }
       
        /// <summary>
        /// Actual X distance shown read-only in the dialog.
        /// </summary>
        public double Dx_True { get; set; }

        public int X_Number_True
        {
            get { return this.x_Number_True; }
            set { this.x_Number_True = value; }
        }

        public int Y_Number_True
        {
            get { return this.y_Number_True; }
            set { this.y_Number_True = value; }
        }
        
        /// <summary>
        /// Requested count in X; the actual count is X_Number_True.
        /// </summary>
        public int Number_X
        {
            get { return this.number_X; }
            set { this.number_X = value; }
        }

        public int Number_Y
        {
            get { return this.number_Y; }
            set { this.number_Y = value; }
        }

        private int x_Number_True;
        private int y_Number_True;

        private double x_Start;
        private double x_End;
        private double y_Start;
        private double y_End;

        public double X_Start
        {
            get { return this.x_Start; }
            set { this.x_Start = value; }
        }

        public double X_End
        {
            get { return this.x_End; }
            set { this.x_End = value; }
        }

        public double Y_Start
        {
            get { return this.y_Start; }
            set { this.y_Start = value; }
        }

        public double Y_End
        {
            get { return this.y_End; }
            set { this.y_End = value; }
        }
        /// <summary>
        /// Set only from the grid in UpdateFromVirtualGrid; the form has no row for it.
        /// </summary>
        public bool Use_Predefined_Number
        {
            get { return this.use_Predefined_Number; }
            set { this.use_Predefined_Number = value; }
        }
        bool calculate_Array_Distance = false;
        /// <summary>
        /// When true, the X and Y distance rows are read-only in the dialog.
        /// </summary>
        public bool Calculate_Array_Distance
        {
            get { return this.calculate_Array_Distance; }
            set { this.calculate_Array_Distance = value; }
        }
        bool orCU;
        // === Advanced
        public bool  OrCU
        {
            get { return this.orCU; }
            set { this.orCU = value; }
        }

        public double Spacing
        {
            get { return this.spacing; }
            set { this.spacing = value; }
        }
        private double _throw;
        /// <summary>
        /// Read from the form and from the grid only for Supply grids, so a Return grid keeps its
        /// last value.
        /// </summary>
        public double Throw
        {
            get { return this._throw; }
            set { this._throw = value; }
        }
         

        private double _offset;
        // Diffuser offset is necessary to prevent "presence of penetrating element" warning.
        public double Offset
        {
            get { return this._offset; }
            set { this._offset = value; }
        }

        private double _calculated_Throw;
        /// <summary>
        /// Shown in the dialog only for Supply grids and never read back from the form.
        /// </summary>
        public double Calculated_Throw
        {
            get { return this._calculated_Throw; }
            set { this._calculated_Throw = value; }
        }

        private bool reverse_X = false;
        private bool reverse_Y = false;
        /// <summary>
        /// Not set by either update method shown here.
        /// </summary>
        private bool middle_X = false; // Distances are equal on both sides of X span
        private bool middle_Y = false; // Distances are equal on both sides of Y span

        public bool Middle_X
        {
            get { return this.middle_X; }
            set { this.middle_X = value; }
        }

        public bool Middle_Y
        {
            get { return this.middle_Y; }
            set { this.middle_Y = value; }
        }

        public bool Reverse_Y
        {
            get { return this.reverse_Y; }
            set { this.reverse_Y = value; }
        }

        /// <summary>
        /// Shown as the "Mirror X" row in the dialog.
        /// </summary>
        public bool Reverse_X
        {
            get { return this.reverse_X; }
            set { this.reverse_X = value; }
        }

        public double Distance_Y
        {
            get { return this.distance_Y; }
            set { this.distance_Y = value; }
        }

        public double Distance_X
        {
            get { return this.distance_X; }
            set { this.distance_X = value; }
        }

        /// <summary>
        /// The Wall Identifier.
        /// </summary>
        public int WallId
        {
            get
            {
                return this._wallId;
            }
            set
            {
                this._wallId = value;
            }
        }

        /// <summary>
        /// Actual Y distance shown read-only next to Dx_True.
        /// </summary>
        public double Sy_True { get; set; }

        /// <summary>
        /// Invalid until some caller assigns a wall end.
        /// </summary>
        Enums.WallEndType wallEnd = Enums.WallEndType.Invalid;
        public Enums.WallEndType WallEnd
        {
            get { return this.wallEnd; }
            set { this.wallEnd = value; }
        }


        /// <summary>
        /// -1 when no reference plane is assigned.
        /// </summary>
        int referencePlaneId = -1;
        public int ReferencePlaneId
        {
            get { return this.referencePlaneId; }
            set { this.referencePlaneId = value; }
        }

    }


}
