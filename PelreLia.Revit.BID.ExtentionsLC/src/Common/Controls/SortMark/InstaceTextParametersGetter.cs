/*
 * Lets a Revit user pick one writable, visible instance parameter for a category or list of
 * categories from a grid dialog, or create a new shared parameter instead. Each picker method
 * collects parameters from the non-type elements of the category and dedupes them by definition
 * name into a dictionary. It turns that into a sorted DataTable with an extra "create new shared
 * parameter" row and shows it in FormShowData. Choosing an existing row returns its name. Choosing
 * the extra row opens a second dialog for a name and parameter group, binds the new shared
 * parameter through Utilities.SharedParameters and returns the name. Cancelling, or an exception
 * while handling the chosen row, yields string.Empty.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;

    using Autodesk.Revit.DB;

    using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;

    using Ac.Mui;

    /// <summary>
    /// Holds no state apart from its two public static fields, and every method is static. The
    /// picker methods mainly differ in which collector overload they call, whether they take a
    /// custom caption or size, and which parameter type a newly created shared parameter gets.
    /// </summary>
    public class InstaceTextParametersGetter
    {

        /// <summary>
        /// File name handed to Utilities.SharedParameters.CreateSharedParametersNew by both
        /// CreateNewSharedParamter overloads. Because it is public static and not readonly,
        /// changing it affects every later parameter creation in the process.
        /// </summary>
        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";

        /// <summary>
        /// Shared parameter group under which text parameters for elements are created.
        /// </summary>
        public static string GLOBAL_PARAMETER_NAME_FOR_ELEMENTS = SortMarkGlobalParameters.SortMarkSharedParameterGroup;

        /// <summary>
        /// Lists only writable, visible Text instance parameters of category and returns the chosen
        /// or newly created name, or string.Empty. formCaption replaces the localized caption only
        /// when non-empty. formWidth and formHeight apply only when greater than zero, so the
        /// default 0 keeps the form's own size.
        /// </summary>
        public static string GetTextParameter(
            Document doc, Category category, string sharedParameterGroup = "SortMark",
            string formCaption = null, int formWidth = default(int), int formHeight = default(int))
        {

            // The sharedParameterGroup argument is overwritten unconditionally here. The group
            // used when creating a parameter is therefore always the component name from
            // ConfigAppDomain, whatever the caller passed.
            sharedParameterGroup = ConfigAppDomain.GetComponentName();

            // Keyed by definition name, so a parameter present on many elements of the category
            // appears once in the list.
            var allParams = GetAllVisibleInstanceTextParameters(doc, category);

            // The table gets one row per collected name plus the localized create-new row. The
            // grid later reads the choice back from its "Parameter Name" column.
            var dt = PrepareDataTable(allParams);
            string caption = null;
            // This localized default is replaced further below by formCaption when that is
            // non-empty.
            caption = Localization.GetString("SelectParameterForm");
            var captionParameter = Localization.GetString("globalCaptionParameter");
            // The first column header is the localized name caption followed by the type in
            // brackets, ending in " [Text] " with a trailing space. The second header is the
            // localized parameter caption.
            FormShowData f = new FormShowData(dt.DefaultView, caption, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", ParameterType.Text.ToString(), "] "), captionParameter });
            // Double-clicking a cell closes the dialog with OK, so it acts like confirming with
            // the double-clicked row selected.
            f.ShowDataCellDoubleClick += FormShowData_CellDoubleClick;
            f.dataGrid.MultiSelect = false;
            f._msg.Visible = false;
            if (!string.IsNullOrEmpty(formCaption))
            {
                f.Text = formCaption;
            }
            if (formWidth > 0)
            {
                f.Width = formWidth;
            }
            if (formHeight > 0)
            {
                f.Height = formHeight;
            }
            // Any result other than OK, including closing the window, returns string.Empty without
            // changing the document.
            if (f.ShowDialog() == DialogResult.OK)
            {
                // With MultiSelect off, SelectedRows holds at most one row. The loop therefore
                // either returns on that row or, if handling it throws, falls through to
                // string.Empty below.
                var ss = f.dataGrid.SelectedRows;
                foreach (DataGridViewRow item in ss)
                {
                    // The try covers reading the cell, the second dialog and the parameter
                    // creation. Its empty catch means a failure in any of them ends in
                    // string.Empty rather than an exception reaching the caller.
                    try
                    {
                        string parm = item.Cells["Parameter Name"].Value.ToString();
                        // The create-new row is recognised by its displayed text, compared with
                        // the same localized string PrepareDataTable added. A real parameter with
                        // exactly that name would also open the create dialog.
                        if (parm == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {
                            // The group choices are the fixed set from
                            // GetArchitecturalParametersGroup, as a table of localized labels
                            // ("groupName") and enum values ("group").
                            var parmGroupNames = GetParameterGroupNames(GetArchitecturalParametersGroup());
                            FormGetValueComboBox f2 = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));
                            // Sorting the view by label orders the combo box alphabetically.
                            // ValueMember "group" makes SelectedValue the BuiltInParameterGroup
                            // value that the cast at the creation call expects.
                            parmGroupNames.DefaultView.Sort = "groupName";
                            f2.comboBoxValues.DataSource = parmGroupNames.DefaultView;
                            f2.comboBoxValues.DisplayMember = "groupName";
                            f2.comboBoxValues.ValueMember = "group";
                            // Pre-selects the text group, so accepting without touching the combo
                            // box creates the parameter under PG_TEXT.
                            f2.comboBoxValues.SelectedValue = BuiltInParameterGroup.PG_TEXT;
                            f2.Width = 250;
                            f2.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
                            f2.ForceTextNotNull = true;
                            if (f2.ShowDialog() == DialogResult.OK)
                            {
                                parm = f2.ReturnValue;
                                // This check does not depend on ForceTextNotNull: an empty
                                // ReturnValue returns string.Empty and creates nothing.
                                if (!string.IsNullOrEmpty(parm))
                                {
                                    // Binds a new Text shared parameter to category only, under
                                    // the chosen BuiltInParameterGroup and the component-name
                                    // group. If creation throws, the catch below swallows it and
                                    // the method returns string.Empty instead of the name.
                                    CreateNewSharedParamter(doc, parm, (BuiltInParameterGroup)f2.comboBoxValues.SelectedValue, sharedParameterGroup, ParameterType.Text, category);
                                    return parm;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                        else
                        {
                            return parm;
                        }
                    }
                    catch
                    {
                    }
                }
                // Reached when no row is selected or when handling the selected row threw.
                return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same flow as GetTextParameter, but it lists writable, visible instance parameters of any
        /// type and takes a caption instead of a size. An empty or whitespace sharedParameterGroup
        /// falls back to the component name. parameterType only changes the header text; a
        /// parameter created from the extra row is of type Text.
        /// </summary>
        public static string GetAllVisibleNotReadOnlyParameters(
            Document doc, Category category, string sharedParameterGroup = "",
            ParameterType parameterType = ParameterType.Text, string caption = "")
        {

            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = ConfigAppDomain.GetComponentName();
            }

            // The two-argument collector checks only the definition's read-only flag, not
            // Parameter.IsReadOnly, and applies no type filter.
            var allParams = GetAllVisibleInstanceParameters(doc, category);

            var dt = PrepareDataTable(allParams);
            string caption1 = string.Empty;
            if (string.IsNullOrWhiteSpace(caption))
            {
                // An empty or whitespace caption counts as missing and falls back to the localized
                // default.
                caption1 = Localization.GetString("SelectParameterForm");
            }
            else
            {
                caption1 = caption;
            }

            var captionParameter = Localization.GetString("globalCaptionParameter");
            FormShowData f = new FormShowData(dt.DefaultView, caption1, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType.ToString(), "]"), captionParameter });
            f.ShowDataCellDoubleClick += FormShowData_CellDoubleClick;
            f.dataGrid.MultiSelect = false;

            if (f.ShowDialog() == DialogResult.OK)
            {
                var ss = f.dataGrid.SelectedRows;
                foreach (DataGridViewRow item in ss)
                {
                    try
                    {
                        string parm = item.Cells["Parameter Name"].Value.ToString();
                        if (parm == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {

                            var parmGroupNames = GetParameterGroupNames(GetArchitecturalParametersGroup());
                            FormGetValueComboBox f2 = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));
                            parmGroupNames.DefaultView.Sort = "groupName";
                            f2.comboBoxValues.DataSource = parmGroupNames.DefaultView;
                            f2.comboBoxValues.DisplayMember = "groupName";
                            f2.comboBoxValues.ValueMember = "group";
                            f2.comboBoxValues.SelectedValue = BuiltInParameterGroup.PG_TEXT;
                            f2.Width = 250;
                            f2.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
                            // ForceTextNotNull is not set on this dialog. An empty name is still
                            // turned into string.Empty by the check that follows.
                            if (f2.ShowDialog() == DialogResult.OK)
                            {
                                parm = f2.ReturnValue;
                                if (!string.IsNullOrEmpty(parm))
                                {
                                    CreateNewSharedParamter(doc, parm, (BuiltInParameterGroup)f2.comboBoxValues.SelectedValue, sharedParameterGroup, ParameterType.Text, category);
                                    return parm;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                        else
                        {
                            return parm;
                        }
                    }
                    catch
                    {
                    }
                }
                return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Lists writable, visible instance parameters of exactly parameterType and creates new
        /// shared parameters with that same type. A blank caption uses the localized default. A
        /// non-positive width or height keeps the form's size. A blank sharedParameterGroup becomes
        /// the component name.
        /// </summary>
        public static string GetParameter(
            Document doc, Category category, string sharedParameterGroup = "",
            ParameterType parameterType = ParameterType.Text, string caption = "", int formWidth = default(int), int formHeight = default(int))
        {

            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = ConfigAppDomain.GetComponentName();
            }

            // The typed collector also rejects parameters that are read-only on the element
            // itself, not only by definition.
            var allParams = GetAllVisibleInstanceParameters(doc, category, parameterType);

            var dt = PrepareDataTable(allParams);
            string caption1 = string.Empty;
            if (string.IsNullOrWhiteSpace(caption))
            {
                caption1 = Localization.GetString("SelectParameterForm");
            }
            else
            {
                caption1 = caption;
            }

            var captionParameter = Localization.GetString("globalCaptionParameter");
            FormShowData f = new FormShowData(dt.DefaultView, caption1, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType.ToString(), "]"), captionParameter });
            f.ShowDataCellDoubleClick += FormShowData_CellDoubleClick;
            f.dataGrid.MultiSelect = false;
            // A width or height of 0, the default, leaves the form's designed size in place.
            if (formWidth > 0)
            {
                f.Width = formWidth;
            }
            if (formHeight > 0)
            {
                f.Height = formHeight;
            }
            // MultiSelect was set to false just above, so this condition always holds and _msg is
            // hidden.
            if (!f.dataGrid.MultiSelect)
            {
                f._msg.Visible = false;
            }
            if (f.ShowDialog() == DialogResult.OK)
            {
                var ss = f.dataGrid.SelectedRows;
                foreach (DataGridViewRow item in ss)
                {
                    try
                    {
                        string parm = item.Cells["Parameter Name"].Value.ToString();
                        if (parm == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {

                            var parmGroupNames = GetParameterGroupNames(GetArchitecturalParametersGroup());
                            FormGetValueComboBox f2 = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));
                            parmGroupNames.DefaultView.Sort = "groupName";
                            f2.comboBoxValues.DataSource = parmGroupNames.DefaultView;
                            f2.comboBoxValues.DisplayMember = "groupName";
                            f2.comboBoxValues.ValueMember = "group";
                            f2.comboBoxValues.SelectedValue = BuiltInParameterGroup.PG_TEXT;
                            f2.Width = 250;
                            f2.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
                            f2.ForceTextNotNull = true;
                            if (f2.ShowDialog() == DialogResult.OK)
                            {
                                parm = f2.ReturnValue;
                                if (!string.IsNullOrEmpty(parm))
                                {
                                    // The requested parameterType is passed through here. For
                                    // example, parameterType Integer yields a new Integer shared
                                    // parameter bound to category.
                                    CreateNewSharedParamter(doc, parm, (BuiltInParameterGroup)f2.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
                                    return parm;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                        else
                        {
                            return parm;
                        }
                    }
                    catch
                    {
                    }
                }
                return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Multi-category variant of GetParameter. Parameters are gathered from the instances of
        /// every entry in categorys, and a newly created shared parameter is bound to each of those
        /// categories that allows bound parameters. The list itself is not filtered by
        /// parameterType; that value labels the header and sets the new parameter's type.
        /// </summary>
        public static string GetParameter(
            Document doc, List<Category> categorys, string sharedParameterGroup = "",
            ParameterType parameterType = ParameterType.Text, string caption = "", int formWidth = default(int), int formHeight = default(int))
        {

            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = ConfigAppDomain.GetComponentName();
            }

            // A name found in several categories appears once, taken from the first element where
            // it passes the checks.
            var allParams = GetAllVisibleInstanceParameters(doc, categorys);

            var dt = PrepareDataTable(allParams);
            string caption1 = string.Empty;
            if (string.IsNullOrWhiteSpace(caption))
            {
                caption1 = Localization.GetString("SelectParameterForm");
            }
            else
            {
                caption1 = caption;
            }

            var captionParameter = Localization.GetString("globalCaptionParameter");
            FormShowData f = new FormShowData(dt.DefaultView, caption1, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType.ToString(), "]"), captionParameter });
            f.ShowDataCellDoubleClick += FormShowData_CellDoubleClick;
            f.dataGrid.MultiSelect = false;
            if (formWidth > 0)
            {
                f.Width = formWidth;
            }
            if (formHeight > 0)
            {
                f.Height = formHeight;
            }
            if (!f.dataGrid.MultiSelect)
            {
                f._msg.Visible = false;
            }
            if (f.ShowDialog() == DialogResult.OK)
            {
                var ss = f.dataGrid.SelectedRows;
                foreach (DataGridViewRow item in ss)
                {
                    try
                    {
                        string parm = item.Cells["Parameter Name"].Value.ToString();
                        if (parm == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {

                            var parmGroupNames = GetParameterGroupNames(GetArchitecturalParametersGroup());
                            FormGetValueComboBox f2 = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));
                            parmGroupNames.DefaultView.Sort = "groupName";
                            f2.comboBoxValues.DataSource = parmGroupNames.DefaultView;
                            f2.comboBoxValues.DisplayMember = "groupName";
                            f2.comboBoxValues.ValueMember = "group";
                            f2.comboBoxValues.SelectedValue = BuiltInParameterGroup.PG_TEXT;
                            f2.Width = 250;
                            f2.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
                            f2.ForceTextNotNull = true;
                            if (f2.ShowDialog() == DialogResult.OK)
                            {
                                parm = f2.ReturnValue;
                                if (!string.IsNullOrEmpty(parm))
                                {
                                    // Goes to the list overload of CreateNewSharedParamter, which
                                    // leaves out categories that are null or do not allow bound
                                    // parameters.
                                    CreateNewSharedParamter(doc, parm, (BuiltInParameterGroup)f2.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, categorys);
                                    return parm;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                        else
                        {
                            return parm;
                        }
                    }
                    catch
                    {
                    }
                }
                return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Lists only shared, writable, visible instance parameters of parameterType. The
        /// create-new row is still offered, and a parameter created from it gets parameterType and
        /// is bound to category.
        /// </summary>
        public static string GetParameterOnlyShared(
            Document doc, Category category, string sharedParameterGroup = "",
            ParameterType parameterType = ParameterType.Text, string caption = "", bool onlyShared = false)
        {

            if (string.IsNullOrWhiteSpace(sharedParameterGroup))
            {
                sharedParameterGroup = ConfigAppDomain.GetComponentName();
            }

            // The literal true turns on the shared-only filter. notEnumerated stays false, so no
            // parameter is excluded by its id.
            var allParams = GetAllVisibleInstanceParameters(doc, category, parameterType, true);

            var dt = PrepareDataTable(allParams);
            string caption1 = string.Empty;
            if (string.IsNullOrWhiteSpace(caption))
            {
                caption1 = Localization.GetString("SelectParameterForm");
            }
            else
            {
                caption1 = caption;
            }

            var captionParameter = Localization.GetString("globalCaptionParameter");
            FormShowData f = new FormShowData(dt.DefaultView, caption1, DataGridViewSelectionMode.FullRowSelect, new[] { true, false }, new[] { 300 }, new[] { string.Concat(Localization.GetString("globalCaptionParameterName"), " [", parameterType.ToString(), "]"), captionParameter });
            f.ShowDataCellDoubleClick += FormShowData_CellDoubleClick;
            f.dataGrid.MultiSelect = false;

            if (f.ShowDialog() == DialogResult.OK)
            {
                var ss = f.dataGrid.SelectedRows;
                foreach (DataGridViewRow item in ss)
                {
                    try
                    {
                        string parm = item.Cells["Parameter Name"].Value.ToString();
                        if (parm == Localization.GetString("globalCaptionCreateNewSharedParameterItem"))
                        {

                            var parmGroupNames = GetParameterGroupNames(GetArchitecturalParametersGroup());
                            FormGetValueComboBox f2 = new FormGetValueComboBox(Localization.GetString("globalCaptionCreateSharedParameter"), typeof(string));
                            parmGroupNames.DefaultView.Sort = "groupName";
                            f2.comboBoxValues.DataSource = parmGroupNames.DefaultView;
                            f2.comboBoxValues.DisplayMember = "groupName";
                            f2.comboBoxValues.ValueMember = "group";
                            f2.comboBoxValues.SelectedValue = BuiltInParameterGroup.PG_TEXT;
                            f2.Width = 250;
                            f2.labelValue.Text = string.Concat(Localization.GetString("globalCaptionSharedParameterName"), ":");
                            if (f2.ShowDialog() == DialogResult.OK)
                            {
                                parm = f2.ReturnValue;
                                if (!string.IsNullOrEmpty(parm))
                                {
                                    CreateNewSharedParamter(doc, parm, (BuiltInParameterGroup)f2.comboBoxValues.SelectedValue, sharedParameterGroup, parameterType, category);
                                    return parm;
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                        else
                        {
                            return parm;
                        }
                    }
                    catch
                    {
                    }
                }
                return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Subscribed to FormShowData.ShowDataCellDoubleClick by all four pickers. sender is used
        /// as the DataGridView, and its parent form is found through FindForm.
        /// </summary>
        public static void FormShowData_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            var d = sender as DataGridView;
            // Setting DialogResult to OK before closing makes the pending ShowDialog call return
            // OK. The picker then reads the row that the double click selected.
            d.FindForm().DialogResult = DialogResult.OK;
            d.FindForm().Close();
        }

        /// <summary>
        /// Builds the CategorySet for one new shared parameter and passes a one-entry definition
        /// map to Utilities.SharedParameters.CreateSharedParametersNew, together with the file name
        /// in tools4RevitSharedFile. With defaultCategory null, the parameter goes to every
        /// document category that allows bound parameters. Otherwise it goes only to
        /// defaultCategory, which is inserted without an AllowsBoundParameters check.
        /// </summary>
        private static void CreateNewSharedParamter(
            Document doc, string parameterName, BuiltInParameterGroup parameterGroup,
            string sharedParameterGroup = "SortMark", ParameterType parameterType = ParameterType.Text, Category defaultCategory = null)
        {
            Categories catsDoc = doc.Settings.Categories;
            CategorySet cats = new CategorySet();
            if (defaultCategory == null)
            {
                // Walks every BuiltInCategory value. Values for which get_Item returns null or
                // throws are skipped, so cats ends up holding only categories that exist in the
                // document and accept bound parameters.
                foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                {
                    try
                    {
                        Category c = catsDoc.get_Item(bic);
                        if (c != null && c.AllowsBoundParameters)
                        {
                            cats.Insert(c);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                cats.Insert(defaultCategory);
            }


            // Keyed by parameterName, the same name the Definition carries, so the map always
            // holds exactly one entry.
            var definitions =
                new Dictionary<string, Utilities.SharedParameters.Definition>
                    {
                        { parameterName, new Utilities.SharedParameters.Definition(parameterName, parameterType, cats, parameterGroup, true, false) }
                    };

            // Passes the file name, the sharedParameterGroup value and the single definition. An
            // exception from here reaches the calling picker, whose empty catch turns it into
            // string.Empty.
            Utilities.SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, definitions, false, true, false);
        }

        /// <summary>
        /// List variant. A null list binds to all suitable document categories as above. A non-null
        /// list keeps only non-null entries that allow bound parameters, so an empty list, or one
        /// with only unsuitable categories, yields an empty CategorySet.
        /// </summary>
        private static void CreateNewSharedParamter(
            Document doc, string parameterName, BuiltInParameterGroup parameterGroup,
            string sharedParameterGroup = "SortMark", ParameterType parameterType = ParameterType.Text,  List<Category> defaultCategorys = null)
        {
            Categories catsDoc = doc.Settings.Categories;
            CategorySet cats = new CategorySet();
            if (defaultCategorys == null)
            {
                foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                {
                    try
                    {
                        Category c = catsDoc.get_Item(bic);
                        if (c != null && c.AllowsBoundParameters)
                        {
                            cats.Insert(c);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                foreach (Category item in defaultCategorys)
                {
                    if (item != null && item.AllowsBoundParameters)
                    {
                        cats.Insert(item);
                    }
                }
            }


            var definitions =
                new Dictionary<string, Utilities.SharedParameters.Definition>
                    {
                        { parameterName, new Utilities.SharedParameters.Definition(parameterName, parameterType, cats, parameterGroup, true, false) }
                    };

            Utilities.SharedParameters.CreateSharedParametersNew(doc, tools4RevitSharedFile, sharedParameterGroup, definitions, false, true, false);
        }

        /// <summary>
        /// Turns a collector dictionary into the table the pickers show. Each entry's
        /// ParameterInfo.Name fills "Parameter Name", and the localized create-new row is added
        /// when addCreateShared is true. For example, Mark and Comments plus the extra row give
        /// three rows, shown in ascending text order with the extra row placed by its own text.
        /// </summary>
        public static DataTable PrepareDataTable(Dictionary<string, ParameterInfo> allParameters, bool addCreateShared = true)
        {
            var dt = new DataTable();
            dt.Columns.Add("Parameter Name", typeof(string));
            dt.Columns.Add("NewParameterName", typeof(string));


            foreach (var parameter in allParameters)
            {
                // Only the first column is given a value, so NewParameterName stays DBNull in
                // every row.
                dt.Rows.Add(parameter.Value.Name);
            }
            if (addCreateShared)
            {
                dt.Rows.Add(Localization.GetString("globalCaptionCreateNewSharedParameterItem"));
            }
            // The view is sorted, not the table. Callers bind DefaultView, so the grid shows names
            // in order while the underlying rows keep insertion order.
            dt.DefaultView.Sort = "Parameter Name";
            return dt;
        }

        /// <summary>
        /// Collects writable, visible Text instance parameters from every non-type element of
        /// category, keyed by definition name. A name is added the first time an occurrence passes
        /// all checks; nothing is recorded for rejected occurrences. An exception from one
        /// parameter skips just that parameter.
        /// </summary>
        private static Dictionary<string, ParameterInfo> GetAllVisibleInstanceTextParameters(Document doc, Category category)
        {
            var parameterNames = new Dictionary<string, ParameterInfo>();
            var elems = GetElementsByCategory(doc, category);
            foreach (var elem in elems)
            {
                if (elem != null)
                {
                    foreach (Parameter item in elem.Parameters)
                    {
                        try
                        {
                            // ContainsKey is tested first, so names already added are not checked
                            // again and Dictionary.Add never meets a duplicate key here.
                            if (!parameterNames.ContainsKey(item.Definition.Name) && !item.Definition.IsReadOnly && item.Definition.ParameterType == ParameterType.Text)
                            {
                                if (item.Definition is InternalDefinition)
                                {
                                    if (((InternalDefinition)item.Definition).Visible)
                                    {
                                        parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                    }
                                }
                                else if (item.Definition is ExternalDefinition)
                                {
                                    if (((ExternalDefinition)item.Definition).Visible)
                                    {
                                        parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                    }
                                }
                                else
                                {
                                    // Definitions that are neither InternalDefinition nor
                                    // ExternalDefinition have no Visible flag tested here and are
                                    // kept.
                                    parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                }
            }
            return parameterNames;
        }

        /// <summary>
        /// Same walk as GetAllVisibleInstanceTextParameters without the Text filter, so it returns
        /// visible parameters of every type whose definition is writable. Parameter.IsReadOnly is
        /// not checked, so a parameter that is read-only on a particular element can still be
        /// listed.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, Category category)
        {
            var parameterNames = new Dictionary<string, ParameterInfo>();
            var elems = GetElementsByCategory(doc, category);
            foreach (var elem in elems)
            {
                if (elem != null)
                {
                    foreach (Parameter item in elem.Parameters)
                    {
                        try
                        {
                            if (!parameterNames.ContainsKey(item.Definition.Name) && !item.Definition.IsReadOnly)
                            {
                                if (item.Definition is InternalDefinition)
                                {
                                    if (((InternalDefinition)item.Definition).Visible)
                                    {
                                        parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                    }
                                }
                                else if (item.Definition is ExternalDefinition)
                                {
                                    if (((ExternalDefinition)item.Definition).Visible)
                                    {
                                        parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                    }
                                }
                                else
                                {
                                    parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                }
            }
            return parameterNames;
        }

        /// <summary>
        /// Typed collector used by GetParameter and GetParameterOnlyShared. Besides visibility and
        /// the definition's read-only flag, it requires the definition type to equal parameterType
        /// and the parameter itself to be writable. onlyShared keeps only parameters with IsShared
        /// true, and notEnumerated drops parameters with negative ids.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, Category category, ParameterType parameterType, bool onlyShared = false, bool notEnumerated = false)
        {
            var parameterNames = new Dictionary<string, ParameterInfo>();
            var elems = GetElementsByCategory(doc, category);
            foreach (var elem in elems)
            {
                if (elem != null)
                {
                    foreach (Parameter item in elem.Parameters)
                    {
                        try
                        {
                            // With notEnumerated, negative-id parameters are skipped before any
                            // other test; Revit gives built-in parameters negative ids.
                            if (notEnumerated && item.Id.IntegerValue < 0)
                            {
                                continue;
                            }

                            // All four conditions must hold. For example, a Text parameter that is
                            // read-only on the first element but writable on a later one is added
                            // from the later element, because the rejected occurrence leaves no
                            // key behind.
                            if (!parameterNames.ContainsKey(item.Definition.Name) && !item.Definition.IsReadOnly && item.Definition.ParameterType == parameterType && !item.IsReadOnly)
                            {
                                if (item.Definition is InternalDefinition)
                                {
                                    if (((InternalDefinition)item.Definition).Visible)
                                    {
                                        // The same onlyShared switch is repeated in each
                                        // definition branch: when it is on, only parameters whose
                                        // IsShared is true are added.
                                        if (!onlyShared)
                                        {
                                            parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                        }
                                        else
                                        {
                                            if (item.IsShared)
                                            {
                                                parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                            }
                                        }
                                    }
                                }
                                else if (item.Definition is ExternalDefinition)
                                {
                                    if (((ExternalDefinition)item.Definition).Visible)
                                    {
                                        if (!onlyShared)
                                        {
                                            parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                        }
                                        else
                                        {
                                            if (item.IsShared)
                                            {
                                                parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (!onlyShared)
                                    {
                                        parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                    }
                                    else
                                    {
                                        if (item.IsShared)
                                        {
                                            parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                        }
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                }
            }
            return parameterNames;
        }

        /// <summary>
        /// Multi-category collector. The elements of every category are concatenated first and then
        /// scanned in that order, with the read-only, visibility, onlyShared and notEnumerated
        /// checks of the typed overload but no parameter-type test. Parameters of all types are
        /// returned.
        /// </summary>
        public static Dictionary<string, ParameterInfo> GetAllVisibleInstanceParameters(Document doc, List<Category> categorys, bool onlyShared = false, bool notEnumerated = false)
        {
            var parameterNames = new Dictionary<string, ParameterInfo>();
            var elements = new List<Element>();
            // categorys must not be null, and each entry must be non-null, since
            // GetElementsByCategory reads category.Id outside any try.
            foreach (var category in categorys)
            {
                elements.AddRange(GetElementsByCategory(doc, category));
            }

            foreach (var elem in elements)
            {
                if (elem != null)
                {
                    foreach (Parameter item in elem.Parameters)
                    {
                        try
                        {
                            if (notEnumerated && item.Id.IntegerValue < 0)
                            {
                                continue;
                            }

                            if (!parameterNames.ContainsKey(item.Definition.Name) && !item.Definition.IsReadOnly && !item.IsReadOnly)
                            {
                                if (item.Definition is InternalDefinition)
                                {
                                    if (((InternalDefinition)item.Definition).Visible)
                                    {
                                        if (!onlyShared)
                                        {
                                            parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                        }
                                        else
                                        {
                                            if (item.IsShared)
                                            {
                                                parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                            }
                                        }
                                    }
                                }
                                else if (item.Definition is ExternalDefinition)
                                {
                                    if (((ExternalDefinition)item.Definition).Visible)
                                    {
                                        if (!onlyShared)
                                        {
                                            parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                        }
                                        else
                                        {
                                            if (item.IsShared)
                                            {
                                                parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (!onlyShared)
                                    {
                                        parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                    }
                                    else
                                    {
                                        if (item.IsShared)
                                        {
                                            parameterNames.Add(item.Definition.Name, new ParameterInfo(item, true));
                                        }
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                }
            }
            return parameterNames;
        }

        /// <summary>
        /// Returns name/Parameter pairs, with the value typed as object, for visible parameters of
        /// the non-type elements in category whose storage type matches storageType. Integer and
        /// Double are accepted for each other, and there is no read-only check. With
        /// includeSearchForTypeParameters, each element's type element is also scanned, adding only
        /// names not already present.
        /// </summary>
        public static List<KeyValuePair<string, object>> GetAllVisibleInstanceParametersCalculateValue(Document doc, Category category, StorageType storageType, bool includeSearchForTypeParameters = false)
        {
            var parameterNames = new Dictionary<string, object>();
            var elems = GetElementsByCategory(doc, category);
            foreach (var elem in elems)
            {
                if (elem != null)
                {
                    foreach (Parameter item in elem.Parameters)
                    {
                        try
                        {
                            if (!parameterNames.ContainsKey(item.Definition.Name))
                            {
                                // For example, storageType Double accepts parameters stored as
                                // Double or Integer, while String and ElementId must match
                                // exactly.
                                if (item.StorageType == storageType || (storageType == StorageType.Integer && item.StorageType == StorageType.Double) || (storageType == StorageType.Double && item.StorageType == StorageType.Integer))
                                {
                                    if (item.Definition is InternalDefinition)
                                    {
                                        if (((InternalDefinition)item.Definition).Visible)
                                        {
                                            parameterNames.Add(item.Definition.Name, item);
                                        }
                                    }
                                    else if (item.Definition is ExternalDefinition)
                                    {
                                        if (((ExternalDefinition)item.Definition).Visible)
                                        {
                                            parameterNames.Add(item.Definition.Name, item);
                                        }
                                    }
                                    else
                                    {
                                        parameterNames.Add(item.Definition.Name, item);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // Runs per element, right after that element's instance parameters. A type
                    // parameter can therefore claim a name before an instance parameter of the
                    // same name on a later element; whichever is found first keeps the entry.
                    if (includeSearchForTypeParameters)
                    {
                        Element tEl = null;
                        try
                        {
                            // A null type element, null Parameters or an empty set skips the scan.
                            // Anything thrown while getting the type element is caught by the
                            // outer empty catch.
                            tEl = ElementInfoCS.GetObjectTypeAsElement(elem);
                            if (tEl != null && tEl.Parameters != null && tEl.Parameters.Size > 0)
                            {
                                foreach (Parameter item in tEl.Parameters)
                                {
                                    try
                                    {
                                        if (!parameterNames.ContainsKey(item.Definition.Name))
                                        {
                                            if (item.StorageType == storageType || (storageType == StorageType.Integer && item.StorageType == StorageType.Double) || (storageType == StorageType.Double && item.StorageType == StorageType.Integer))
                                            {
                                                if (item.Definition is InternalDefinition)
                                                {
                                                    if (((InternalDefinition)item.Definition).Visible)
                                                    {
                                                        parameterNames.Add(item.Definition.Name, item);
                                                    }
                                                }
                                                else if (item.Definition is ExternalDefinition)
                                                {
                                                    if (((ExternalDefinition)item.Definition).Visible)
                                                    {
                                                        parameterNames.Add(item.Definition.Name, item);
                                                    }
                                                }
                                                else
                                                {
                                                    parameterNames.Add(item.Definition.Name, item);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // The values in the returned pairs are the Parameter objects themselves, not their
            // stored values.
            return parameterNames.ToList();
        }

        /// <summary>
        /// Returns the elements of category that are not element types, i.e. instances rather than
        /// their types. category must not be null, since its Id is read directly.
        /// </summary>
        public static List<Element> GetElementsByCategory(Document doc, Category category)
        {
            var collector = new FilteredElementCollector(doc);
            return collector.OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;
        }

        /// <summary>
        /// Builds the two-column table for the group combo box. "groupName" holds the localized
        /// label from LabelUtils.GetLabelFor, and "group" holds the enum value, which the pickers
        /// bind as DisplayMember and ValueMember.
        /// </summary>
        public static DataTable GetParameterGroupNames(List<BuiltInParameterGroup> parameterGroups)
        {
            var dt = new DataTable();
            dt.Columns.Add("groupName", typeof(string));
            dt.Columns.Add("group", typeof(BuiltInParameterGroup));

            foreach (var parameterGroup in parameterGroups)
            {
                dt.Rows.Add(LabelUtils.GetLabelFor(parameterGroup), parameterGroup);
            }

            return dt;
        }

        /// <summary>
        /// Fixed list of the groups offered in the create-parameter dialog. The dialog's view
        /// re-sorts them by label, so this order does not affect what the user sees.
        /// </summary>
        public static List<BuiltInParameterGroup> GetArchitecturalParametersGroup()
        {
            return new List<BuiltInParameterGroup>()
                             {
                                 BuiltInParameterGroup.PG_VISIBILITY,
                                 BuiltInParameterGroup.PG_GRAPHICS,
                                 BuiltInParameterGroup.PG_TEXT,
                                 BuiltInParameterGroup.INVALID
                             };
        }
    }
}
