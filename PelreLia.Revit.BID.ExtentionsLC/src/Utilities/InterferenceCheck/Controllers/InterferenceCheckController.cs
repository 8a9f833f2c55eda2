/*
 * Defines, loads and edits a grid of interference-check rules, then answers lookups against the
 * saved rules. Each rule is one grid row with these fields: a hidden key, a name, a category, an
 * insert element type, a related category, a 3D shape, an active flag, and a hidden parameter set
 * stored as XML. SetDefaultConfiguration declares the fields and SetFieldDataSources builds the
 * combo box lists for them. SetFieldsData then fills the grid from saved data. The grid and panel
 * event handlers keep each row's shape list and parameter set in step with its insert type and
 * shape, and copy edits made in the parameter panel back into the row. The public getters read
 * saved rule values by key through GetFieldValue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Data;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.RulesConfiguration;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Enums;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities.InterferenceCheck.Controllers
{
    /// <summary>
    /// Works through members it does not declare itself, such as RulesControl, RulesConfiguration,
    /// _document and _commandData. Its overrides are the hooks through which the rule grid and its
    /// parameter panel are set up and driven.
    /// </summary>
    public class InterferenceCheckController : RuleParameterConfigurationController
    {
        public InterferenceCheckController()
        {
            // Version 4 is copied into every configuration built by SetDefaultConfiguration.
            this.RulesConfigurationFileName = "InterferenceCheck_RuleParameterConfiguration.xml";
            this.Version = 4;
        }

        /// <summary>
        /// Returns a fresh field list for the rule grid. The guid field is the key, so every rule
        /// is identified by its generated guid string. If building the list throws, the error is
        /// logged and null is returned.
        /// </summary>
        public override RuleParameterConfiguration SetDefaultConfiguration()
        {
            try
            {
                RuleParameterConfiguration res = new RuleParameterConfiguration();

                res.Fields = new RuleParameterConfigurationFields();
                res.Fields.KeyFieldName = InterferenceCheckConstants.Guid_FieldName;
                res.Fields.Fields = new List<RuleParameterConfigurationField>();

                RuleParameterConfigurationField guidField = new RuleParameterConfigurationField();
                guidField.Name = InterferenceCheckConstants.Guid_FieldName;
                guidField.Caption = InterferenceCheckConstants.Guid_FieldName;
                guidField.FieldType = RuleParameterConfigurationFieldType.Text;
                // The key is generated by RowsAdded and never typed by the user, so the column
                // stays hidden.
                guidField.Hidden = true;
                res.Fields.Fields.Add(guidField);

                RuleParameterConfigurationField ruleNameField = new RuleParameterConfigurationField();
                ruleNameField.Name = InterferenceCheckConstants.RuleName_FieldName;
                ruleNameField.Caption = "Rule Name";
                ruleNameField.FieldType = RuleParameterConfigurationFieldType.Text;
                res.Fields.Fields.Add(ruleNameField);

                RuleParameterConfigurationField relatedCategoryField = new RuleParameterConfigurationField();
                relatedCategoryField.Name = InterferenceCheckConstants.RelatedCategory_FieldName;
                relatedCategoryField.Caption = "Category";
                // Filled from the table that SetFieldDataSources names after this field.
                relatedCategoryField.FieldType = RuleParameterConfigurationFieldType.ComboBox;
                res.Fields.Fields.Add(relatedCategoryField);

                RuleParameterConfigurationField insertFamilyTypeField = new RuleParameterConfigurationField();
                insertFamilyTypeField.Name = InterferenceCheckConstants.InsertFamilyType_FieldName;
                insertFamilyTypeField.Caption = "Insert Element Type";
                insertFamilyTypeField.FieldType = RuleParameterConfigurationFieldType.ComboBox;
                res.Fields.Fields.Add(insertFamilyTypeField);

                RuleParameterConfigurationField relatedCategory1Field = new RuleParameterConfigurationField();
                relatedCategory1Field.Name = InterferenceCheckConstants.RelatedCategory1_FieldName;
                relatedCategory1Field.Caption = "Related Category";
                relatedCategory1Field.FieldType = RuleParameterConfigurationFieldType.ComboBox;
                res.Fields.Fields.Add(relatedCategory1Field);


                RuleParameterConfigurationField shapeField = new RuleParameterConfigurationField();
                shapeField.Name = InterferenceCheckConstants.Shape_FieldName;
                shapeField.Caption = "3D Shape";
                // A per-cell combo rather than a column-wide one, because SetShape gives each
                // row's shape cell its own list depending on that row's insert element type.
                shapeField.FieldType = RuleParameterConfigurationFieldType.ComboBoxCell;
                res.Fields.Fields.Add(shapeField);

                RuleParameterConfigurationField activeField = new RuleParameterConfigurationField();
                activeField.Name = InterferenceCheckConstants.Active_FieldName;
                activeField.Caption = "Active";
                activeField.FieldType = RuleParameterConfigurationFieldType.Boolean;
                res.Fields.Fields.Add(activeField);


                RuleParameterConfigurationField ruleParameterSetField = new RuleParameterConfigurationField();
                ruleParameterSetField.Name = InterferenceCheckConstants.RuleParameterSet_FieldName;
                ruleParameterSetField.Caption = InterferenceCheckConstants.RuleParameterSet_FieldName;
                ruleParameterSetField.FieldType = RuleParameterConfigurationFieldType.Text;
                ruleParameterSetField.Hidden = true;
                // Serialize marks the field whose value is a RuleParameterSet object.
                // SetFieldsData reads it back from the column named after the field plus
                // Serialize_Postfix and deserializes it from XML.
                ruleParameterSetField.Serialize = true;
                res.Fields.Fields.Add(ruleParameterSetField);

                res.Version = this.Version;
                return res;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Builds one lookup table per combo field. Each table is named after its field name, which
        /// is how a table is matched to its column.
        /// </summary>
        public override void SetFieldDataSources()
        {
            try
            {
                this.RulesConfiguration.FieldDataSources = new DataSet();

                DataTable tRelatedCategory;

                tRelatedCategory = PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration.RulesConfiguration.GetRelatedCategories();
                tRelatedCategory.TableName = InterferenceCheckConstants.RelatedCategory_FieldName;
                RulesConfiguration.FieldDataSources.Tables.Add(tRelatedCategory);

                // The related-category list copies the category list and puts an extra row with Id
                // 0 at the top. GetKeyByRelatedCategory4AllCategories looks for that Id 0 to mean
                // "any category".
                DataTable tRelatedCategory1 = tRelatedCategory.Copy();
                tRelatedCategory1.TableName =  InterferenceCheckConstants.RelatedCategory1_FieldName;
                DataRow dataRow = tRelatedCategory1.NewRow();
                dataRow["Id"] = 0;
                dataRow["Name"] = "-- All Categories";
                tRelatedCategory1.Rows.InsertAt(dataRow, 0);
                RulesConfiguration.FieldDataSources.Tables.Add(tRelatedCategory1);


                // Only the empty structure is registered here. The real shape choices depend on
                // each row's insert type and are bound per cell by SetShape.
                DataTable tShape = GetDataTableStructureInt(InterferenceCheckConstants.Shape_FieldName);
                
                RulesConfiguration.FieldDataSources.Tables.Add(tShape);

           

                // These integer Ids are cast straight to Enums.InsertFamilyType by SetShape,
                // UpdateShapeParameters and GetInsertFamilyType, so they must stay in step with
                // that enum.
                DataTable tType = GetDataTableStructureInt( InterferenceCheckConstants.InsertFamilyType_FieldName);
                tType.Rows.Add(0, "Point Based");
                tType.Rows.Add(1, "Line Based");
                RulesConfiguration.FieldDataSources.Tables.Add(tType);


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }


        /// <summary>
        /// Runs when the current cell moves. It first saves the panel's edits, then shows the panel
        /// for the newly selected row's parameter set.
        /// </summary>
        public override void SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;

                if (dgv != null)
                {
                    // The rule the panel showed keeps the value last typed into it: the panel's
                    // CellValidating comes before that value is taken into its cell.
                    if (RulesControl.ruleParameterSetControlMain._parameterSet != null)
                        RulesControl.ruleParameterSetControlMain.GetRuleParameterSet(_document);

                    // The panel is hidden first so it stays hidden when the new row is the empty
                    // new row or holds no parameter set. If CurrentCell is null, the next line
                    // throws and the exception is logged, leaving the panel hidden.
                    RulesControl.ruleParameterSetControlMain.Visible = false;
                    DataGridViewRow row = dgv.CurrentCell.OwningRow;

                    if (row.IsNewRow)
                        return;

                    RuleParameterSetControl pc = RulesControl.ruleParameterSetControlMain;

                    if (row.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value == null)
                    {
                        pc.Visible = false;
                        return;
                    }

                    RuleParameterSet rps = row.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value as RuleParameterSet;

                    pc.Visible = true;
                    // Init loads the set into the panel before SetData shows its values, so the
                    // two calls must stay in this order.
                    pc.Init(rps);
                    pc.SetData();
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Only the insert type and shape columns trigger work; edits to other columns are ignored
        /// here.
        /// </summary>
        public override void CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;

                if (dgv != null)
                {
                    if (dgv.Columns[e.ColumnIndex].Name == InterferenceCheckConstants.InsertFamilyType_FieldName)
                    {
                        // The shape list is rebuilt first because it may reset the shape to the
                        // first allowed Id. The shape parameters are then rebuilt from that
                        // possibly changed shape.
                        UpdateInsertFamilyTypeParameters(dgv, e);
                        UpdateShapeParameters(dgv, e);
                    }
                    else if (dgv.Columns[e.ColumnIndex].Name == InterferenceCheckConstants.Shape_FieldName)
                    {
                        UpdateShapeParameters(dgv, e);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        void UpdateInsertFamilyTypeParameters(DataGridView dgv, DataGridViewCellEventArgs e)
        {
            SetShape(dgv.Rows[e.RowIndex]);
        }

        /// <summary>
        /// Binds the row's shape cell to the shapes its insert type allows. Point-based rows get
        /// Ids 0 to 4; line-based rows get only Id 2. If the current shape is not in the new list,
        /// it is reset to the list's first Id. For example, a row with Prism (1) switched to
        /// line-based finds no Id 1 and becomes 2. A null insert type makes the cast throw out to
        /// the caller.
        /// </summary>
        void SetShape(DataGridViewRow row)
        {
            Enums.InsertFamilyType insertFamilyType = (Enums.InsertFamilyType)(int)row.Cells[InterferenceCheckConstants.InsertFamilyType_FieldName].Value;
            DataTable tShape = GetDataTableStructureInt(InterferenceCheckConstants.Shape_FieldName);

            switch (insertFamilyType)
            {
                case InsertFamilyType.Point:
                tShape.Rows.Add(0, "Element Solid");
                tShape.Rows.Add(1, "Prism");
                tShape.Rows.Add(2, "Cilinder");
                tShape.Rows.Add(3, "Sphere");
                tShape.Rows.Add(4, "Halfsphere");
                break;
                case InsertFamilyType.Line:
                tShape.Rows.Add(2, "Cilinder");
                break;
            }         

            DataGridViewComboBoxCell cmbCell = row.Cells[InterferenceCheckConstants.Shape_FieldName] as DataGridViewComboBoxCell;
            // The cell's value type is matched to the Id column so stored integers compare equal
            // to the list's Ids.
            cmbCell.ValueType = tShape.Columns["Id"].DataType;
            cmbCell.DataSource = tShape.DefaultView;

            cmbCell.ValueMember = "Id";
            cmbCell.DisplayMember = "Name";

            try
            {
                int id = (int)row.Cells[InterferenceCheckConstants.Shape_FieldName].Value;
                // The filter leaves only the list row whose Id equals the current shape. A count
                // of zero means that shape is not allowed for this insert type.
                DataView dv = new DataView(tShape, DataSetUtilities.GetString4RowFilter("Id", id), "", DataViewRowState.CurrentRows);
              
                if (dv.Count == 0)
                {
                    row.Cells[InterferenceCheckConstants.Shape_FieldName].Value = tShape.Rows[0]["Id"];
                }
            }
            catch { }

        }
        /// <summary>
        /// Replaces the row's parameters in the related-category group. Sprinklers and duct
        /// terminals get a string parameter named SprinklerAlgorithm with three key/value choices
        /// and a default of "K". Any other category leaves the group empty.
        /// </summary>
        void UpdateRelatedCategoryParameters(DataGridView dgv, DataGridViewCellEventArgs e)
        {
            Autodesk.Revit.DB.BuiltInCategory relatedCategory = (Autodesk.Revit.DB.BuiltInCategory)(int)dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.RelatedCategory_FieldName].Value;
            RuleParameterSet ruleParameterSet = dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value as RuleParameterSet;

            // Clearing the group first means repeated calls never stack duplicate parameters.
            ruleParameterSet.DeleteGroup(InterferenceCheckConstants.RelatedCategory_FieldName);

            switch (relatedCategory)
            {                
                case Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers:
                case Autodesk.Revit.DB.BuiltInCategory.OST_DuctTerminal:
                    {
                        RuleParameter param;

                        param = new RuleParameter();
                        param.Name = "SprinklerAlgorithm";
                        param.Caption = "Algorithm";
                        param.AddKeyValue("K", "Kosto");
                        param.AddKeyValue("1", "vz 001");
                        param.AddKeyValue("2", "vz 002");
                        param.ValueString = "K";
                        param.Group = InterferenceCheckConstants.RelatedCategory_FieldName;

                        param.SetDataType(typeof(string));
                        ruleParameterSet.RuleParameters.Add(param);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the row's shape group from the chosen shape. Prism gets width, height and
        /// depth; Cilinder gets radius, plus height only for point-based rows; Sphere and
        /// Halfsphere get radius. Element Solid and any other value leave the group empty.
        /// </summary>
        void UpdateShapeParameters(DataGridView dgv, DataGridViewCellEventArgs e)
        {
            SolidProfileShape shape = (SolidProfileShape)(int)dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.Shape_FieldName].Value;
            RuleParameterSet ruleParameterSet = dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value as RuleParameterSet;


            // The whole shape group is dropped before adding, so parameters from the previous
            // shape do not survive a shape change.
            ruleParameterSet.DeleteGroup(InterferenceCheckConstants.Shape_FieldName);
            switch (shape)
            {                
                case SolidProfileShape.Prism:
                    {                        
                        ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Width_ParameterName, "Width", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                        ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Height_ParameterName, "Height", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                        ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Depth_ParameterName, "Depth", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                        break;
                    }
                case SolidProfileShape.Cilinder:
                    {                        
                        ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Radius_ParameterName, "Radius", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                        // If the insert type cell is empty, the cast throws and the cylinder keeps
                        // only its radius.
                        try
                        {
                            Enums.InsertFamilyType insertFamilyType = (Enums.InsertFamilyType)(int)dgv.Rows[e.RowIndex].Cells[InterferenceCheckConstants.InsertFamilyType_FieldName].Value;
                            if (insertFamilyType == InsertFamilyType.Point)
                            {
                                ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Height_ParameterName, "Height", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                            }
                        }
                        catch { }
                        break;
                    }
                case SolidProfileShape.Sphere:
                case SolidProfileShape.Halfsphere:
                    {                        
                        ruleParameterSet.AddRuleParameter(_document, InterferenceCheckConstants.Radius_ParameterName, "Radius", UnitType.UT_Length, 0, true, false, InterferenceCheckConstants.Shape_FieldName);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Connects the parameter panel's validation to this controller, so panel edits reach the
        /// main grid row.
        /// </summary>
        public override void SetRulesControlExternalCellValidating()
        {
            RuleParameterSetControl c = RulesControl.ruleParameterSetControlMain;
            c.ExternalCellValidating += new DataGridViewCellValidatingEventHandler(ruleParameterSetControlMain_CellValidating);
        }

        /// <summary>
        /// Takes the set as edited in the panel and stores it in the parameter cell of the main
        /// grid's current row. That row may differ from the sender, which is the panel's own grid.
        /// </summary>
        void ruleParameterSetControlMain_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;

                if (dgv != null)
                {
                    RuleParameterSet ruleParameterSet = RulesControl.ruleParameterSetControlMain.GetRuleParameterSet(_document);
                    if (ruleParameterSet != null)
                    {
                        DataGridViewCell cell = RulesControl.dgData.CurrentCell;

                        if (cell != null)
                        {
                            cell.OwningRow.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value = ruleParameterSet;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Loads saved rules into the grid, one grid row per saved row. Each configured field is
        /// copied by name. The parameter set is rebuilt from its serialized XML column instead of
        /// the plain one. Any failure is logged and stops loading at that point.
        /// </summary>
        public override void SetFieldsData()
        {
            try
            {
                if (this.RulesConfiguration.Data != null)
                {
                    DataSet ds = this.RulesConfiguration.Data;

                    // Data_FieldName is not declared in this class; it names the saved table that
                    // holds the rule rows.
                    DataTable t = ds.Tables[ Data_FieldName];
                    int i = 0;

                    DataGridView dgv = RulesControl.dgData;

                    foreach (DataRow dr in t.Rows)
                    {
                        dgv.Rows.Add();
                        // The counter i names the row just added. It matches as long as the grid
                        // holds no data rows when loading starts.
                        DataGridViewRow row = dgv.Rows[i];

                        foreach (RuleParameterConfigurationField field in RulesConfiguration.Fields.Fields)
                        {
                            if (field.Name == InterferenceCheckConstants.RuleParameterSet_FieldName)
                            {
                                string tn = InterferenceCheckConstants.RuleParameterSet_FieldName + Serialize_Postfix;
                                string s = dr[tn].ToString();
                                row.Cells[field.Name].Value = Serializer.DeserializeXml(s, typeof(RuleParameterSet)) as RuleParameterSet;
                            }
                            else
                            {
                                row.Cells[field.Name].Value = dr[field.Name];
                                // SetShape reads the insert type cell. With the default field
                                // order, that cell is filled before the shape field, so the shape
                                // list is built from the loaded type.
                                if (field.Name == InterferenceCheckConstants.Shape_FieldName)
                                {
                                   SetShape(row);
                                }
                            }
                        }
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        public override void RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            try
            {
                DataGridView dgv = sender as DataGridView;

                if (dgv != null)
                {
                    // The row the user started, above the new row this event adds, gets a fresh
                    // key, starts inactive, and gets an empty parameter set, so later handlers can
                    // cast the parameter cell without a null check on its list. A row that already
                    // holds a rule (it has its key) is left as it is: under Mono the event also comes
                    // when the user only enters the new row below it.
                    DataGridViewRow row = dgv.Rows[e.RowIndex - 1];
                    DataGridViewCell cell = row.Cells[InterferenceCheckConstants.Guid_FieldName];
                    if (cell.Value != null)
                        return;

                    // The key is stored as a guid string, the same form
                    // GetKeyByRelatedCategory4AllCategories returns.
                    Guid guid = Guid.NewGuid();
                    cell.Value = guid.ToString();

                    // A new rule starts inactive, so lookups, which require Active to be true,
                    // ignore it until the user turns it on.
                    row.Cells[InterferenceCheckConstants.Active_FieldName].Value = false;

                    RuleParameterSet rps = new RuleParameterSet();
                    rps.RuleParameters = new List<RuleParameter>();

                    row.Cells[InterferenceCheckConstants.RuleParameterSet_FieldName].Value = rps;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Rebuilds only the parameter set field from its XML text. Every other field, and any
        /// deserialization error, gives null.
        /// </summary>
        public override object DeserializeValue(string fieldName, string value)
        {
            try
            {
                if (fieldName == InterferenceCheckConstants.RuleParameterSet_FieldName)
                {
                    return Serializer.DeserializeXml(value, typeof(RuleParameterSet)) as RuleParameterSet;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Runs a check with a separate controller that loads its own saved configuration through
        /// InitRuleParameterConfiguration. That controller is handed to an
        /// MEPSystemElementsInterferenceCheck built from the command data, which then runs
        /// RunInterferenceCheck1.
        /// </summary>
        private void vzTmpRun(object sender, EventArgs e)
        {
            try
            {
                InterferenceCheckController iCC = new InterferenceCheckController();
                iCC.InitRuleParameterConfiguration();
                MEPSystemElementsInterferenceCheck mepSystemCheck = new MEPSystemElementsInterferenceCheck(_commandData);
                mepSystemCheck.InterferenceController = iCC;
                mepSystemCheck.RunInterferenceCheck1();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }






        /// <summary>
        /// Returns the key of the first active rule whose category equals categoryId and whose
        /// related category is Id 0 ("-- All Categories"). For example, with rules A (categoryId,
        /// 0, inactive) and B (categoryId, 0, active) in that order, B's guid is returned. It gives
        /// null when there is no configuration, no match, or an error such as missing Data.
        /// </summary>
        public string GetKeyByRelatedCategory4AllCategories(int categoryId)
        {
            try
            {
                if (RulesConfiguration == null)
                    return null;

                // Only the first table of the saved data is searched.
                DataTable t = RulesConfiguration.Data.Tables[0];
                string rowFilter = DataSetUtilities.GetString4RowFilter(InterferenceCheckConstants.RelatedCategory_FieldName, categoryId) + " AND " +
                    DataSetUtilities.GetString4RowFilter(InterferenceCheckConstants.RelatedCategory1_FieldName, 0) + " AND " +
                     DataSetUtilities.GetString4RowFilter(InterferenceCheckConstants.Active_FieldName, true);

                DataView dv = new DataView(t, rowFilter, "", DataViewRowState.CurrentRows);
                if (dv.Count > 0)
                {
                    return dv[0][InterferenceCheckConstants.Guid_FieldName].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public SolidProfileShape GetShape(string key)
        {
            try
            {
                // The stored value is unboxed as int and cast. A missing key or empty value
                // throws, which is logged before falling back to ElementSolid.
                return (SolidProfileShape)(int)GetFieldValue(key, InterferenceCheckConstants.Shape_FieldName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return SolidProfileShape.ElementSolid;
        }

        public Enums.InsertFamilyType GetInsertFamilyType(string key)
        {
            try
            {
                // Falls back to Point when the rule or its value cannot be read, so callers such
                // as CheckLocation treat an unknown rule as point-based.
                return (Enums.InsertFamilyType)(int)GetFieldValue(key, InterferenceCheckConstants.InsertFamilyType_FieldName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return Enums.InsertFamilyType.Point;
        }

        public RuleParameterSet GetRuleParameterSet(string key)
        {
            try
            {
                // Returns null when the key is unknown, the value is not a RuleParameterSet, or
                // reading fails.
                return GetFieldValue(key, InterferenceCheckConstants.RuleParameterSet_FieldName) as RuleParameterSet;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Tells whether the element has the kind of location its rule's insert type needs.
        /// Point-based rules need a location point; line-based rules need a location curve that is
        /// a straight Line, so an arc fails. Any other insert type, or an error, gives false.
        /// </summary>
        public bool CheckLocation(string key, Element element)
        {
            try
            {
                Enums.InsertFamilyType insertFamilyType = GetInsertFamilyType(key);
                switch (insertFamilyType)
                {
                    case Enums.InsertFamilyType.Point:
                        {
                            XYZ xyz = MyGeometry.GetLocationPointPoint(element);
                            if (xyz != null)
                            {
                                return true;
                            }
                            break;
                        }
                    case Enums.InsertFamilyType.Line:
                        {
                            Line line = MyGeometry.GetLocationCurveCurve(element) as Line;
                            if (line != null)
                            {
                                return true;
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaaaa  ", ex, this);
            }


            return false;
        }
    }
}
