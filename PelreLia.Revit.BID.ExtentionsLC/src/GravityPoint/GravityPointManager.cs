/*
 * Computes mass-weighted centres of gravity for elements in the active Revit model and places a
 * gravity-point family instance at each result, either one for the whole selection or one per
 * selected element or composite parent. Callers load the symbol, gather the selection, may call
 * FillAllDocumentsInformation so linked centroids are transformed, and then call GetGravityPoints
 * or InsertGravityPointsByMass. Curtain walls, assemblies, groups, trusses and nested families are
 * expanded into members with solid volume. Each solid's mass comes from a face material's unit
 * weight. Elements whose mass cannot be found are listed in a modeless form that an Idling handler
 * opens and tears down.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Creation;

using Autodesk.Revit.Exceptions;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.GravityPoint
{
    /// <summary>
    /// Instances hold state for a run. The parent bookkeeping collections are created with the
    /// object and are reset only by CalculateMassForElement, so a point run made after an earlier
    /// run on the same instance still sees the parents that run marked as processed.
    /// </summary>
    public class GravityPointManager
    {
        /// <summary>
        /// Folder that is combined with the family file name when the gravity-point family is
        /// loaded. The parameterless constructor leaves it null, so Path.Combine throws there and
        /// the loader reports the error in a message box.
        /// </summary>
        private string _libraryLocation = null;
        /// <summary>
        /// Source of the active UI document for selection, insertion and linked-document lookup.
        /// CalculateMassForElement and the helpers it calls read nothing from this field, so that
        /// method also works on an instance built with the parameterless constructor.
        /// </summary>
        private ExternalCommandData _commandData = null;
        private string _menuItemName = null;
        /// <summary>
        /// True routes the calculation through InsertOneForAll, which gives one combined point.
        /// False routes it through InserForAll, which gives one point per selected element, or one
        /// per composite parent for members of a curtain wall, assembly, group, truss or nested
        /// family.
        /// </summary>
        private bool _onlyOnePoint = false;
        /// <summary>
        /// Every centroid is measured relative to this point and the offset is never added back.
        /// With the origin at zero, the weighted mean is therefore an absolute model coordinate. A
        /// nonzero origin would give offsets from that origin instead of positions.
        /// </summary>
        private XYZ _originLocation = new XYZ(0, 0, 0); // coordinates of gravity point

        private List<Element> _selectedElements = null;
        /// <summary>
        /// Maps an element id's integer value to the id of the parent it was expanded from. A plain
        /// element maps to its own id. The first registration wins because every insert is guarded
        /// by ContainsKey. The values fill the super component column of the problem report, and
        /// the count of distinct values is the expected number of points that
        /// InsertGravityPointsByMass shows.
        /// </summary>
        private Dictionary<int, ElementId> _elementIdParentIdDictionary = new Dictionary<int, ElementId>();
        /// <summary>
        /// Parents already expanded in this run. Because of this list, selecting two panels of the
        /// same curtain wall yields one point: the second panel's lookup returns null and adds
        /// nothing.
        /// </summary>
        private List<ElementId> _parentsId = new List<ElementId>();

        /// <summary>
        /// Stays null until FillAllDocumentsInformation runs. While it is null,
        /// TransformPointIfNeeded returns centroids unchanged.
        /// </summary>
        private List<LinkedDocumentInformation> _allDocumentInformationData = null;
        /// <summary>
        /// Set by CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint and passed to
        /// NewFamilyInstance. That load must therefore succeed before InsertGravityPointsByMass
        /// places any point.
        /// </summary>
        private FamilySymbol _gravityPointSymbol = null;
        /// <summary>
        /// Instances placed by the last insertion. They are selected again when the user confirms
        /// the count message and again when the problem form closes.
        /// </summary>
        private List<Element> _insertedGravityPoints = null;
        /// <summary>
        /// Distinguishes a report form that has not been shown yet from one the user has closed.
        /// Both states have Visible false, and the Idling handler acts differently on each.
        /// </summary>
        private bool CanShowForm = false;

        /// <summary>
        /// Used only to subscribe to and unsubscribe from the Idling event. It is assigned only by
        /// the full constructor.
        /// </summary>
        private UIApplication revitApp;
        /// <summary>
        /// Modeless report of elements without mass. It is set to null again when the Idling
        /// handler notices the form was closed.
        /// </summary>
        private PelreLia.Revit.BID.ExtentionsLC.Common.Forms.FormShowData _formProblematicElements;
        /// <summary>
        /// Lets a caller supply the elements directly instead of using
        /// RetrieveOrPromptToGetSelectedElements. One of the two must set the list before any point
        /// is computed, because both calculation paths iterate it.
        /// </summary>
        public List<Element> SelectedElements
        {
            get { return _selectedElements; }
            set { _selectedElements = value; }
        }

        /// <summary>
        /// Reason a solid or element could not contribute mass. It is stored as the third item of
        /// each problem tuple and mapped to a localized text in ShowFormWithProblematicElements.
        /// None means that a mass was found.
        /// </summary>
        public enum GravityPointMissinCommponent
        {
            None = 0, // has material and has density
            Material = 1, // missing material
            UnitWeight = 2, // missing mass density
            UnitWeightIsZero = 3, // has unit weight equals zero
            NoSolids = 4 // there are no solids on that element
        }


        /// <summary>
        /// Leaves the command data and the application null, so only CalculateMassForElement can be
        /// used on such an instance.
        /// </summary>
        public GravityPointManager() { }

        /// <summary>
        /// Takes the application from the command data so that the Idling subscription in ShowForm
        /// has an event source.
        /// </summary>
        public GravityPointManager(ExternalCommandData commandData, string menuItemName, bool onlyOnePoint, string libraryLocation)
        {
            _commandData = commandData;
            revitApp = _commandData.Application;
            _menuItemName = menuItemName;
            _onlyOnePoint = onlyOnePoint;
            _libraryLocation = libraryLocation;
        }
        /// <summary>
        /// Check if GenericRFA families for gravity point could be found in the current document
        /// </summary>
        public bool CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint()
        {
            // Any failure, including a null library folder, is reported in a message box and the
            // method returns false. No exception reaches the caller.
            try
            {
                // The metric file is the default. The imperial file replaces it when the
                // document's display unit system is imperial, so a document with imperial display
                // units loads the imperial gravity-point family.
                string file = "M_Gravity_Center.rfa";
                if (_commandData.Application.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.IMPERIAL) // if we have imperial units - than use the right family
                {
                    file = "I_Gravity_Center.rfa";
                }
                string rfaFullPath = System.IO.Path.Combine(_libraryLocation, file);
                FamilyLoaderUtilities.LoadFamilyResult flr = FamilyLoaderUtilities.LoadFamilyResult.Unknown;
                // Success is judged only by a non-null symbol. The outcome code written into flr
                // is not read here.
                _gravityPointSymbol = FamilyLoaderUtilities.LoadFamilySymbol(_commandData.Application, rfaFullPath, "std", true, ref flr);
                if (_gravityPointSymbol != null) // family was succesfully inserted in the project
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }


        #region SELECTED ELEMENTS
        /// <summary>
        /// Check for selected elements - if in selection no elements are found, then we will prompt the user to select some
        /// </summary>
        public bool RetrieveOrPromptToGetSelectedElements()
        {
            // A new list is created on each call, so elements from an earlier call are dropped
            // before the current Revit selection is copied in.
            _selectedElements = new List<Element>();
            FillSelectedElementsCollection();

            // The prompt runs only when the existing selection produced nothing. The check after
            // it covers a prompt that returns null or an empty list, and both cases make the
            // method return false.
            if (_selectedElements == null || (_selectedElements != null && _selectedElements.Count == 0)) // no selected elements
            {
                PromptUserToSelectElementsInProject();
            }
            if (_selectedElements != null && _selectedElements.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prompt the user to select multiple elements in the current Revit DB
        /// </summary>
        private void PromptUserToSelectElementsInProject()
        {
            // Replaces the list as a whole instead of appending to it. Whatever the prompt
            // returns, null included, becomes the selection.
            _selectedElements = SelectionUtils.PromptUserToSelectInModelMultiEscape(_commandData.Application.ActiveUIDocument, ObjectType.Element, null, Ac.Mui.Localization.GetString("messagePleaseSelectElements"));
        }


        /// <summary>
        /// Fill a collection of selected elements for calculations and windows
        /// </summary>
        private void FillSelectedElementsCollection()
        {
            // The selection is read only when it exists and holds at least one element. Each
            // element is added inside its own try, so an element that throws on access is skipped
            // and the rest are still collected.
            if (_commandData != null && _commandData.Application.ActiveUIDocument.Selection != null
                && _commandData.Application.ActiveUIDocument.Selection.Elements != null &&
                _commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0) // prompt selected elements
            {
                try
                {
                    foreach (Element e in _commandData.Application.ActiveUIDocument.Selection.Elements) // collect selected elements in project
                    {
                        try
                        {
                            if (e != null && e.Id != null)
                            {
                                _selectedElements.Add(e);
                            }
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }
        #endregion

        #region GRAVITY POINT

        /// <summary>
        /// Calculate the gravity points for the selected elements, returns Null if any element could not be calculated
        /// </summary>
        public List<XYZ> GetGravityPoints()
        {
            // Calculation only. The same helpers as InsertGravityPointsByMass run here, but no
            // instance is created in the document.
            List<XYZ> gravityPointCoordinates = new List<XYZ>();
            List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();

            if (_onlyOnePoint)
            {
                gravityPointCoordinates = InsertOneForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial); // CALCULATION and INSERTION
            }
            else
            {
                gravityPointCoordinates = InserForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial); // CALCULATION and INSERTION
            }
            // All or nothing: one problem element anywhere discards every computed point. For
            // example, three selected walls where one has no material give null, even though two
            // points were found.
            if (elementsWhichDoNotHaveUnitWeightOrMaterial != null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count > 0)
            {
                gravityPointCoordinates = null;
            }
            return gravityPointCoordinates;
        }

        /// <summary>
        /// Insert gravity points in the project
        /// </summary>
        public Result InsertGravityPointsByMass()
        {
            List<XYZ> gravityPointCoordinates = new List<XYZ>();
            List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();
            // Expected number of points, shown beside the number actually placed. In one-point
            // mode it stays 1. Otherwise it counts distinct parent ids, so two panels of one
            // curtain wall plus a beam give 2. It falls back to the number of computed points, or
            // 0, when no parent was recorded.
            int test = 1;
            if (_onlyOnePoint)
            {
                gravityPointCoordinates = InsertOneForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial); // CALCULATION
            }
            else
            {
                gravityPointCoordinates = InserForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial); // CALCULATION
                if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0)
                {
                    test = _elementIdParentIdDictionary.Values.Distinct().Count();
                }
                else if (gravityPointCoordinates != null)
                {
                    test = gravityPointCoordinates.Count;
                }
                else
                {
                    test = 0;
                }

            }
            // Stays Cancelled when no coordinates were computed, because the insertion block is
            // then skipped.
            Result result = Result.Cancelled;

            // The current selection is cleared before anything is placed, so the selection made
            // after confirmation holds only gravity points.
            _commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
            if (gravityPointCoordinates != null && gravityPointCoordinates.Count > 0) // insertion of gravity point
            {
                _insertedGravityPoints = new List<Element>();
                int count = 0;

                foreach (XYZ p in gravityPointCoordinates) // calculated of all the gravity points
                {
                    // Each placement is tried on its own, so a failed NewFamilyInstance is left
                    // out of count while the remaining points are still placed. Placement changes
                    // the document, which in Revit requires an open transaction that this method
                    // does not start.
                    try
                    {
                        XYZ location = p;
                        FamilyInstance gravityPointInstance = _commandData.Application.ActiveUIDocument.Document.Create.NewFamilyInstance(location, _gravityPointSymbol, StructuralType.NonStructural);
                        if (gravityPointInstance != null)
                        {
                            _insertedGravityPoints.Add(gravityPointInstance);
                            count = count + 1;
                        }
                    }
                    catch (Exception) { }
                }

                // The message reports the placed count against the expected count. OK selects the
                // new instances and returns Succeeded. Cancel returns Cancelled and leaves the
                // placed instances selected in neither case.
                if (MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageInsertedGravityPoints"), count, test), Ac.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    if (_insertedGravityPoints != null && _insertedGravityPoints.Count > 0)
                    {
                        SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, _insertedGravityPoints, true);
                    }
                    result = Result.Succeeded;
                }
                else
                {
                    result = Result.Cancelled;
                }
            }

            // The helpers return either null or a non-empty list, so this condition is true when
            // nothing could be computed or when the user pressed OK. After Cancel, the problem
            // report is not offered.
            if (gravityPointCoordinates == null || (gravityPointCoordinates != null && result != Result.Cancelled))
            {
                if (elementsWhichDoNotHaveUnitWeightOrMaterial != null &&
                   elementsWhichDoNotHaveUnitWeightOrMaterial.Count > 0)
                {
                    if (MessageBox.Show(Ac.Mui.Localization.GetString("messageProblematicElementsFound"), Ac.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        ShowFormWithProblematicElements(elementsWhichDoNotHaveUnitWeightOrMaterial);
                    }
                }
            }
            // The plain message about no gravity point appears only when nothing was computed and
            // no problem was recorded. This happens, for example, when every selected member
            // belonged to a parent that was already processed.
            if (gravityPointCoordinates == null)
            {
                if ((elementsWhichDoNotHaveUnitWeightOrMaterial == null) ||
                    (elementsWhichDoNotHaveUnitWeightOrMaterial != null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count == 0))
                {
                    MessageBox.Show(Ac.Mui.Localization.GetString("messageNoGravityPoint"), Ac.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one DataTable row per problem tuple and hands the table to ShowForm. Column order
        /// matters: ShowForm passes five flags and five widths that match these columns by
        /// position. The Element column is also looked up by name when a row is shown.
        /// </summary>
        private void ShowFormWithProblematicElements(List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM), typeof(string));
            dt.Columns.Add(Ac.Mui.Localization.GetString("columnNameSuperComponentId"), typeof(int));
            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ID_PARAM), typeof(int));
            dt.Columns.Add(Ac.Mui.Localization.GetString("columnNameMissingComponent"), typeof(string));
            dt.Columns.Add("Element", typeof(Element));

            foreach (Tuple<ElementId, Element, GravityPointMissinCommponent> tErrorar in elementsWhichDoNotHaveUnitWeightOrMaterial)
            {
                try
                {
                    // A row that throws while being filled is skipped, so the report can hold
                    // fewer rows than there are problems.
                    DataRow dr = dt.NewRow();
                    string symbolNameParameter = ElementInfoCS.GetFamilyAndTypeName(tErrorar.Item2);
                    // Fallback label when no family and type name is available: category and name
                    // joined by a colon, or whichever of the two is not empty. For example,
                    // category Walls with an empty name gives "Walls".
                    if (string.IsNullOrWhiteSpace(symbolNameParameter))
                    {
                        string category = string.Empty;
                        if (tErrorar.Item2.Category != null && !string.IsNullOrWhiteSpace(tErrorar.Item2.Category.Name))
                        {
                            category = tErrorar.Item2.Category.Name;
                        }
                        string name = string.Empty;
                        if (!string.IsNullOrWhiteSpace(tErrorar.Item2.Name))
                        {
                            name = tErrorar.Item2.Name;
                        }
                        if (!string.IsNullOrWhiteSpace(category) && !string.IsNullOrWhiteSpace(name))
                        {
                            symbolNameParameter = category + ":" + name;
                        }
                        else
                        {
                            symbolNameParameter = category + name;
                        }
                    }
                    dr[0] = symbolNameParameter;
                    dr[2] = tErrorar.Item2.Id.IntegerValue;

                    // Left as DBNull when the element was never registered under a parent, which
                    // happens when the dictionary was empty or lacked its id.
                    if (tErrorar.Item1 != null)
                    {
                        dr[1] = tErrorar.Item1.IntegerValue;
                    }

                    if (tErrorar.Item3 == GravityPointMissinCommponent.Material)
                    {
                        dr[3] = Ac.Mui.Localization.GetString("messageMaterialNotFound"); // missing material
                    }
                    else if (tErrorar.Item3 == GravityPointMissinCommponent.UnitWeight)
                    {
                        dr[3] = Ac.Mui.Localization.GetString("messageUnitWeightParameterNotFound"); // missing unit weight for material
                    }
                    else if (tErrorar.Item3 == GravityPointMissinCommponent.UnitWeightIsZero)
                    {
                        dr[3] = Ac.Mui.Localization.GetString("messageUnitWeightParameterEqaulsZero");
                    }
                    else if (tErrorar.Item3 == GravityPointMissinCommponent.NoSolids)
                    {
                        dr[3] = Ac.Mui.Localization.GetString("messageElementDoesNotContainSolids"); // no solids calculated
                    }
                    // Keeps the Element object itself in the last column, so a selected grid row
                    // can be turned back into a model element without another lookup.
                    dr[4] = tErrorar.Item2;

                    dt.Rows.Add(dr);
                }
                catch { }
            }

            // Only configures the form and arms the Idling handler. The form becomes visible on a
            // later Idling event.
            ShowForm(dt);
        }

        private void ShowForm(System.Data.DataTable dt)
        {
            // The bool and int arrays follow the five table columns in order. The last entries
            // apply to the Element column, which carries the flag set to false.
            _formProblematicElements = new FormShowData(dt.DefaultView, Ac.Mui.Localization.GetString("FormInsertGravityPointsProblematicElements"), DataGridViewSelectionMode.FullRowSelect, new bool[] { true, true, true, true, false }, new int[] { 200, 75, 75, 200, 10 });
            _formProblematicElements.Width = 595;
            _formProblematicElements.dataGrid.MultiSelect = false;
            _formProblematicElements.buttonCancel.Text = Ac.Mui.Localization.GetString("buttonClose");
            // The OK button is removed and Cancel is relabelled as close. A show-element button is
            // then placed in the first cell of the same layout panel.
            _formProblematicElements.TableLayoutPanel1.Controls.Remove(_formProblematicElements.buttonOK);

            System.Windows.Forms.Button btnShowElement = new System.Windows.Forms.Button();
            btnShowElement.AutoSize = true;
            btnShowElement.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            btnShowElement.Location = new System.Drawing.Point(3, 3);
            btnShowElement.MinimumSize = new System.Drawing.Size(80, 23);
            btnShowElement.Name = "buttonShowElement";
            btnShowElement.Size = new System.Drawing.Size(80, 23);
            btnShowElement.TabIndex = 1;
            btnShowElement.Text = Ac.Mui.Localization.GetString("buttonShowElement");
            btnShowElement.UseVisualStyleBackColor = true;
            // The button and a double-click on a cell both run SelectAndShowProblematicElement, so
            // the two actions behave the same way.
            btnShowElement.Click += new System.EventHandler(buttonShowElement_Click);

            _formProblematicElements.TableLayoutPanel1.Controls.Add(btnShowElement, 0, 0);
            _formProblematicElements.dataGrid.CellDoubleClick += dataGrid_CellDoubleClick;
            // The form is opened from the Idling handler with a FormWrapper owner instead of here.
            // The handler also unsubscribes itself once the user has closed the form.
            revitApp.Idling += revitApp_Idling;
            CanShowForm = true;
        }

        private void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            SelectAndShowProblematicElement();
        }

        private void buttonShowElement_Click(object sender, EventArgs e)
        {
            SelectAndShowProblematicElement();
        }

        /// <summary>
        /// Selects the elements of the highlighted rows in the model and brings them into view with
        /// ShowElements. MultiSelect is turned off in ShowForm, so at most one row contributes.
        /// Rows whose hidden column does not hold an Element are ignored.
        /// </summary>
        private void SelectAndShowProblematicElement()
        {
            if (_formProblematicElements != null && _formProblematicElements.dataGrid != null &&
                _formProblematicElements.dataGrid.SelectedRows != null && _formProblematicElements.dataGrid.SelectedRows.Count > 0)
            {
                List<ElementId> listEl = new List<ElementId>();
                List<Element> listElements = new List<Element>();

                foreach (DataGridViewRow row in _formProblematicElements.dataGrid.SelectedRows)
                {
                    Element elem = row.Cells["Element"].Value as Element;
                    if (elem != null)
                    {
                        listEl.Add(elem.Id);
                        listElements.Add(elem);
                    }
                }
                SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, listElements, true);
                _commandData.Application.ActiveUIDocument.ShowElements(listEl);
            }
        }

        /// <summary>
        /// Acts as a small state machine. On the first tick with the form hidden and CanShowForm
        /// set, the form is shown and the flag is cleared. Ticks while the form is visible do
        /// nothing. On the first tick after it has been closed or hidden, the inserted points are
        /// selected again, the form reference is dropped and the handler removes itself from
        /// Idling.
        /// </summary>
        private void revitApp_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (_formProblematicElements != null && !_formProblematicElements.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;
                    _formProblematicElements.Show(new Utilities.FormWrapper());
                }
                else
                {
                    if (_insertedGravityPoints != null && _insertedGravityPoints.Count > 0)
                    {
                        SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, _insertedGravityPoints, true);
                    }
                    _formProblematicElements = null;
                    revitApp.Idling -= revitApp_Idling;
                }
            }
        }

        /// <summary>
        /// Works for any DataGridView sender. It selects the elements of all selected rows and
        /// shows them, with the same lookup of the Element cell as SelectAndShowProblematicElement.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (sender is DataGridView)
            {
                DataGridView grid = sender as DataGridView;
                if (grid != null && grid.SelectedRows != null && grid.SelectedRows.Count > 0)
                {
                    List<ElementId> listEl = new List<ElementId>();
                    List<Element> listElements = new List<Element>();

                    foreach (DataGridViewRow row in grid.SelectedRows)
                    {
                        Element elem = row.Cells["Element"].Value as Element;
                        if (elem != null)
                        {
                            listEl.Add(elem.Id);
                            listElements.Add(elem);
                        }
                    }
                    SelectionUtils.SelectElementsInDocument(_commandData.Application.ActiveUIDocument, listElements, true);
                    _commandData.Application.ActiveUIDocument.ShowElements(listEl);
                }
            }
        }


        /// <summary>
        /// Compute one gravity point for all elements and their subelements
        /// </summary>
        /// <param name="elementsWhichDoNotHaveUnitWeightOrMaterial">list of elements which cannot be calculated</param>
        private List<XYZ> InsertOneForAll(ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            List<XYZ> gravityPointCoordinates = null;
            List<Autodesk.Revit.DB.Element> allElementsAndSubElements = new List<Element>();

            CollectAllElementsForSelectedElements(ref allElementsAndSubElements);

            if (allElementsAndSubElements != null && allElementsAndSubElements.Count > 0) // compute one gravity point for all calculated elements
            {
                XYZ gravityPoint = null;
                ComputeOneGravityPointForAllElements(allElementsAndSubElements, ref gravityPoint, _originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);

                if (gravityPoint != null)
                {
                    List<XYZ> pointLst = new List<XYZ>();
                    pointLst.Add(gravityPoint);
                    gravityPointCoordinates = pointLst;
                } // single gravity point created for all elements
            }

            return gravityPointCoordinates;
        }

        /// <summary>
        /// Compute for each selected element its own gravity point - for all elements
        /// </summary>
        /// <param name="elementsWhichDoNotHaveUnitWeightOrMaterial">list of elements which cannot be calculated</param>
        private List<XYZ> InserForAll(ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            // Returns one point per selected element or composite, or null when no point was
            // computed or an exception occurred. The branch order decides how an element that fits
            // several kinds is treated: curtain wall, then assembly, group, nested family, truss.
            // CollectAllElementsForSelectedElements and CalculateMassForElement check truss before
            // group, so a truss member inside a group is grouped here but treated as a truss
            // there.
            try
            {
                Dictionary<Autodesk.Revit.DB.Element, Autodesk.Revit.DB.XYZ> elementGravityPoints = new Dictionary<Element, XYZ>();

                foreach (Element e in _selectedElements)
                {
                    // Matches a wall that carries a curtain grid, or a family instance hosted on
                    // such a wall, such as a panel or a mullion.
                    if ((e is Wall && ((e as Wall).CurtainGrid != null)) ||
                        (e is FamilyInstance && (e as FamilyInstance).Host != null && (e as FamilyInstance).Host is Wall && (((e as FamilyInstance).Host as Wall).CurtainGrid != null)))
                    {// curtain grid
                        // all panels and mullions
                        CalculateGravityPointForCurtainWallElement(_originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e is AssemblyInstance) || (e.AssemblyInstanceId != null && e.AssemblyInstanceId.IntegerValue != -1)) // AssemblyInstance element
                    {
                        CalculateGravityPointForAssemblyElement(_originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e is Group) || (e.Group != null)) // Group element
                    {
                        CalculateGravityPointForGroupElement(_originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if (e is FamilyInstance && (SubComponentsUtilities.HasSubComponents(e as FamilyInstance) || ((e as FamilyInstance).SuperComponent != null))) // FamilyNestedInstance element
                    {
                        CalculateGravityPointForNestedElement(_originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Truss) ||
                      (e is FamilyInstance && (e as FamilyInstance).Host != null
                      && (e as FamilyInstance).Host.Category != null && (e as FamilyInstance).Host.Category.Id != null && (e as FamilyInstance).Host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Truss)) // StructuralTrusse element
                    {
                        CalculateGravityPointForStructuralTrussElement(_originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else
                    {
                        // A plain element is registered as its own parent before its point is
                        // computed, so any problem recorded for it shows its own id in the super
                        // component column.
                        XYZ gravityPoint = null;
                        if (!_elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            _elementIdParentIdDictionary.Add(e.Id.IntegerValue, e.Id);
                        }
                        // The point is stored under the selected element. Composite handlers do
                        // the same, so the returned list holds one entry per selected element that
                        // yielded a point.
                        ComputeElementGravityPoint(_originLocation, ref gravityPoint, e, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                        if (gravityPoint != null)
                        {
                            elementGravityPoints.Add(e, gravityPoint);
                        }
                    }
                } // all selected elements are processed

                // Returns null instead of an empty list when no point was computed, and
                // GetGravityPoints and InsertGravityPointsByMass rely on that.
                if (elementGravityPoints != null && elementGravityPoints.Values != null && elementGravityPoints.Values.Count > 0)
                {
                    return elementGravityPoints.Values.ToList();
                }
                return null;
            }
            catch (Exception expt)
            {
                MessageBox.Show(expt.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Get the total mass for selected element (which also includes all sub-elements), for Revit Element or RaCAD Extension
        /// </summary>
        /// <param name="e">selected element</param>
        /// <returns>total mas for element, value equals 0 - if problems with mass calculation was found</returns>
        public double CalculateMassForElement(Element e, bool lookForSuperElement)
        {
            try
            {
                _elementIdParentIdDictionary = new Dictionary<int, ElementId>();
                _parentsId = new List<ElementId>();
                List<Element> elementsForCalculation = new List<Element>();
                if (lookForSuperElement)
                {
                    // if element is panel or mullion
                    if ((e is Wall && ((e as Wall).CurtainGrid != null)) ||
                        (e is FamilyInstance && (e as FamilyInstance).Host != null && (e as FamilyInstance).Host is Wall && (((e as FamilyInstance).Host as Wall).CurtainGrid != null)))
                    {// curtain grid
                        // all panels and mullions
                        ElementId parentElementId = null;
                        // When the parent cannot be resolved, the list is null.
                        // CalculateMassForElements then fails inside its own try and returns 0.
                        elementsForCalculation = GetAllCurtainGridElements(e, ref parentElementId);
                        AddToParentElementDictionay(elementsForCalculation, parentElementId);
                    }
                    else if ((e is AssemblyInstance) || (e.AssemblyInstanceId != null && e.AssemblyInstanceId.IntegerValue != -1)) // AssemblyInstance element
                    {
                        ElementId parentElementId = null;
                        elementsForCalculation = GetAllAssemblyElements(e, ref parentElementId);
                        AddToParentElementDictionay(elementsForCalculation, parentElementId);
                    }
                    else if ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Truss) ||
                         (e is FamilyInstance && (e as FamilyInstance).Host != null
                         && (e as FamilyInstance).Host.Category != null && (e as FamilyInstance).Host.Category.Id != null && (e as FamilyInstance).Host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Truss)) // StructuralTrusse element
                    {
                        ElementId parentElementId = null;
                        elementsForCalculation = GetAllTrussElements(e, ref parentElementId);
                        AddToParentElementDictionay(elementsForCalculation, parentElementId);
                    }
                    else if ((e is Group) || (e.Group != null)) // Group element
                    {
                        ElementId parentElementId = null;
                        elementsForCalculation = GetAllGroupElements(e, ref parentElementId);
                        AddToParentElementDictionay(elementsForCalculation, parentElementId);
                    }
                    else if (e is FamilyInstance && (SubComponentsUtilities.HasSubComponents(e as FamilyInstance) || ((e as FamilyInstance).SuperComponent != null))) // FamilyNestedInstance element
                    {
                        ElementId parentElementId = null;
                        elementsForCalculation = GetAllNestedElements(e, ref parentElementId);
                        AddToParentElementDictionay(elementsForCalculation, parentElementId);
                    }
                    else
                    {
                        elementsForCalculation.Add(e);
                    }
                }
                else
                {
                    elementsForCalculation.Add(e);
                }
                // The mass is the scaled sum described at the unit conversion in
                // CalculateMassForSolidFromFirstFaceAndItsMass, not a value in kilograms.
                return CalculateMassForElements(elementsForCalculation);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Stricter than the point calculation: it stops with 0 at the first element without
        /// solids, the first element with no positive-volume solid, or the first solid with a
        /// recorded missing component, and no problem list is filled. For example, solids of 1 and
        /// 0.5 cubic metres with a unit weight of 10 return 1000 + 500 = 1500.
        /// </summary>
        private double CalculateMassForElements(List<Element> elementsForCalculation)
        {
            try
            {
                double entireSubElementsMassKG = 0;
                int numberOfCalculatedSolids = 0;
                int numberOfConvertedSolids = 0;
                foreach (Element element in elementsForCalculation) //  foreach cycle for calculation of the gravity point for subsolids
                {
                    List<Solid> solids = MyGeometry.GetSolids(element);
                    if (solids != null && solids.Count > 0)
                    {
                        int numberOfSolidsOnElementCalculated = 0;
                        foreach (Solid s in solids)
                        {
                            bool massCalculated = false;
                            double massKG = 0;
                            GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;

                            if (s != null && s.Volume > 0) // valid solid - with volume
                            {
                                numberOfCalculatedSolids = numberOfCalculatedSolids + 1;
                                numberOfSolidsOnElementCalculated = numberOfSolidsOnElementCalculated + 1;
                                try
                                {
                                    CalculateMassForSolidFromFirstFaceAndItsMass(ref entireSubElementsMassKG, s, ref massCalculated, ref massKG, ref solidMissingComponent, element);
                                }
                                catch { }
                            }

                            // A positive-volume solid can end with no mass and no recorded reason,
                            // for example when the helper throws before setting a flag. Such a
                            // solid is not counted as converted, so the count check below then
                            // yields 0.
                            if (massCalculated) // valid mass calculated for solid
                            {
                                numberOfConvertedSolids = numberOfConvertedSolids + 1;
                            }
                            else if (solidMissingComponent != GravityPointMissinCommponent.None)
                            {
                                return 0;
                            }
                        }

                        if (numberOfSolidsOnElementCalculated == 0) // no solids are calculated on that element
                        {
                            return 0;
                        }
                    }
                    else // element does not have any solids hence gravity point could not be found
                    {
                        return 0;
                    }
                } // foreach cycle for calculation of the gravity point for subsolids

                // An empty input list leaves both counters at zero and also ends in 0.
                if (numberOfCalculatedSolids > 0 && numberOfCalculatedSolids == numberOfConvertedSolids) // all of the solids are valid and can be used to compute their gravity points
                {
                    return entireSubElementsMassKG;
                }

            }
            catch (Exception expt)
            {
                DebugUtilities.WriteLine(expt);
            }
            return 0;
        }

        /// <summary>
        /// Collect all the linked documents instances
        /// </summary>
        public void FillAllDocumentsInformation()
        {
            _allDocumentInformationData = new List<LinkedDocumentInformation>();

            try
            {
                var linkInstances = DocumentManager.GetLinkedDocumentsInstances(_commandData.Application.ActiveUIDocument.Document);
                _allDocumentInformationData = DocumentManager.GetLinkedDocumentsInformation(_commandData.Application.ActiveUIDocument.Document, DocumentManager.GetLinkedDocumentsFromLinkElements(linkInstances, _commandData.Application.ActiveUIDocument.Document));
            }
            catch { }

            // always add the active document in the visible part 
            if (_allDocumentInformationData == null)
            {
                _allDocumentInformationData = new List<LinkedDocumentInformation>();
            }
            _allDocumentInformationData.Add(new LinkedDocumentInformation(_commandData.Application.ActiveUIDocument.Document, null));
        }

        /// <summary>
        /// Collect all elements and sub-elements which will be used for gravity point calculations
        /// </summary>
        /// <param name="allElementsAndSubElements">list with all elements (including super and sub elements) retrieved from the current Revit DB</param>
        private void CollectAllElementsForSelectedElements(ref List<Autodesk.Revit.DB.Element> allElementsAndSubElements)
        {
            foreach (Element e in _selectedElements)
            {
                if (e != null)
                {
                    if ((e is Wall && ((e as Wall).CurtainGrid != null)) ||
                        (e is FamilyInstance && (e as FamilyInstance).Host != null && (e as FamilyInstance).Host is Wall && (((e as FamilyInstance).Host as Wall).CurtainGrid != null)))
                    {
                        // CURTAIN GRID
                        ElementId parentElementId = null;
                        List<Element> elements = GetAllCurtainGridElements(e, ref parentElementId);
                        AddToParentElementDictionay(elements, parentElementId);
                        if (elements != null && elements.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(elements);
                        }
                    }
                    else if ((e is AssemblyInstance) || (e.AssemblyInstanceId != null && e.AssemblyInstanceId.IntegerValue != -1)) //ASSEMBLY ELEMENT 
                    {
                        ElementId parentElementId = null;
                        List<Element> elements = GetAllAssemblyElements(e, ref parentElementId);
                        AddToParentElementDictionay(elements, parentElementId);
                        if (elements != null && elements.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(elements);
                        }
                    }
                    else if ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Truss) ||
                        (e is FamilyInstance && (e as FamilyInstance).Host != null
                        && (e as FamilyInstance).Host.Category != null && (e as FamilyInstance).Host.Category.Id != null && (e as FamilyInstance).Host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_Truss)) // STRUCTURE TRUSS
                    {
                        ElementId parentElementId = null;
                        List<Element> elements = GetAllTrussElements(e, ref parentElementId);
                        AddToParentElementDictionay(elements, parentElementId);
                        if (elements != null && elements.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(elements);
                        }
                    }
                    else if ((e is Group) || (e.Group != null)) // GROUP
                    {
                        ElementId parentElementId = null;
                        List<Element> elements = GetAllGroupElements(e, ref parentElementId);
                        AddToParentElementDictionay(elements, parentElementId);
                        if (elements != null && elements.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(elements);
                        }
                    }
                    else if (e is FamilyInstance && (SubComponentsUtilities.HasSubComponents(e as FamilyInstance) || ((e as FamilyInstance).SuperComponent != null))) // NESTED ELEMENT
                    {
                        ElementId parentElementId = null;
                        List<Element> elements = GetAllNestedElements(e, ref parentElementId);
                        AddToParentElementDictionay(elements, parentElementId);
                        if (elements != null && elements.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(elements);
                        }
                    }
                    else // NO
                    {
                        if (!_elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            _elementIdParentIdDictionary.Add(e.Id.IntegerValue, e.Id);
                        }
                        allElementsAndSubElements.Add(e);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the list is null, which is what the GetAll helpers return for a parent
        /// already processed. Only the first parent seen is kept for an element, so an element
        /// found through two composites is reported under the first one.
        /// </summary>
        private void AddToParentElementDictionay(List<Element> elements, ElementId parentId)
        {
            if (elements != null && parentId != null)
            {
                foreach (Element e in elements)
                {
                    try
                    {
                        if (e != null && e.Id != null && !_elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            _elementIdParentIdDictionary.Add(e.Id.IntegerValue, parentId);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Resolves the super component, collects its lowest-level subcomponents and drops members
        /// without volume. Dropped members disappear silently, while a plain element without solids
        /// is reported as NoSolids. parentId is set even when the parent was already processed, but
        /// the method then returns null.
        /// </summary>
        private List<Element> GetAllNestedElements(Element e, ref ElementId parentId)
        {
            try
            {
                FamilyInstance superComponent = SubComponentsUtilities.GetSuperComponentFromElement(e as FamilyInstance);
                if (superComponent != null)
                {
                    parentId = superComponent.Id;
                    if (_parentsId != null)
                    {
                        // The same rule applies to every parent kind: _parentsId is shared by
                        // curtain walls, assemblies, groups, trusses and nested families and is
                        // cleared only by CalculateMassForElement, so a repeated point run on the
                        // same instance skips parents seen earlier.
                        if (!_parentsId.Contains(parentId)) // parenr id was not already proccesed
                        {
                            _parentsId.Add(parentId);
                            List<Element> lowestLevelSubCompoents = new List<Element>();
                            SubComponentsUtilities.GetAllLowestLevelSubcomonents(superComponent, ref lowestLevelSubCompoents);
                            CleanCollectionFromElementsWithNoSolids(ref lowestLevelSubCompoents);

                            return lowestLevelSubCompoents;
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Accepts the truss itself or a family instance hosted on one. An element in the truss
        /// category that is neither of these throws at the Host access, and the catch turns that
        /// into null.
        /// </summary>
        private List<Element> GetAllTrussElements(Element e, ref ElementId parentId)
        {
            try
            {
                Autodesk.Revit.DB.Structure.Truss truss = e as Autodesk.Revit.DB.Structure.Truss;
                if (truss == null)
                {
                    truss = (e as FamilyInstance).Host as Autodesk.Revit.DB.Structure.Truss;
                }
                if (truss != null)
                {
                    parentId = truss.Id;
                    if (_parentsId != null)
                    {
                        if (!_parentsId.Contains(parentId)) // parenr id was not already proccesed
                        {
                            _parentsId.Add(parentId);
                            List<Element> subCompoents = new List<Element>();
                            SubComponentsUtilities.GetAllTrussMembers(truss, ref subCompoents);
                            CleanCollectionFromElementsWithNoSolids(ref subCompoents); // remove elements which does not have solids, no volume - to avoid later calculation problems
                            return subCompoents;
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Keeps an element when at least one of its solids has positive volume. Removal happens in
        /// a second pass so that the loop over indexes is not shifted by deletions. If an exception
        /// occurs while collecting, nothing is removed.
        /// </summary>
        private static void CleanCollectionFromElementsWithNoSolids(ref List<Element> elements)
        {
            try
            {
                List<Element> elementsWithNoSolids = new List<Element>();
                for (int i = 0; i < elements.Count; i++)
                {
                    List<Solid> solids = MyGeometry.GetSolids(elements[i]);
                    if (solids == null || (solids != null && solids.Count == 0))
                    {
                        elementsWithNoSolids.Add(elements[i]);
                    }
                    else
                    {
                        bool hasValidVolume = false;
                        foreach (Solid s in solids)
                        {
                            if (s != null && s.Volume > 0)
                            {
                                hasValidVolume = true;
                            }
                        }
                        if (!hasValidVolume)
                        {
                            elementsWithNoSolids.Add(elements[i]);
                        }
                    }
                }

                foreach (Element elem in elementsWithNoSolids)
                {
                    elements.Remove(elem);
                }
            }
            catch (Exception expt)
            {
                DebugUtilities.WriteLine(expt);
            }
        }

        /// <summary>
        /// A member element resolves to its group through e.Group. A group with no members returns
        /// null without being marked as processed.
        /// </summary>
        private List<Element> GetAllGroupElements(Element e, ref ElementId parentId)
        {
            try
            {
                Group group = e as Group;
                if (group == null && !(e is Group))
                {
                    group = e.Group;
                }
                if (group != null && group.Members != null && group.Members.Size > 0)
                {
                    parentId = group.Id;
                    if (_parentsId != null)
                    {
                        if (!_parentsId.Contains(parentId)) // parenr id was not already proccesed
                        {
                            _parentsId.Add(parentId);
                            List<Element> clearElements = SubComponentsUtilities.GetAllGroupElements(group);
                            CleanCollectionFromElementsWithNoSolids(ref clearElements); // remove elements which does not have solids, no volume - to avoid later calculation problems
                            return clearElements;
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// A panel or mullion resolves to its host wall. The wall id becomes the parent, and all of
        /// its grid panels and mullions that have volume are returned.
        /// </summary>
        private List<Element> GetAllCurtainGridElements(Element e, ref ElementId parentId)
        {
            try
            {
                Wall wall = e as Wall;
                if (wall == null)
                {
                    wall = (e as FamilyInstance).Host as Wall;
                }
                if (wall != null && wall.CurtainGrid != null)
                {
                    parentId = wall.Id;
                    if (_parentsId != null)
                    {
                        if (!_parentsId.Contains(parentId)) // parenr id was not already proccesed
                        {
                            _parentsId.Add(parentId);
                            List<Element> clearElements = SubComponentsUtilities.GetAllCurtainGridPanelsAndMullions(wall.CurtainGrid);
                            CleanCollectionFromElementsWithNoSolids(ref clearElements); // remove elements which does not have solids, no volume - to avoid later calculation problems
                            return clearElements;
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// An AssemblyInstanceId of -1, the integer value of ElementId.InvalidElementId, means that
        /// the element belongs to no assembly. Otherwise the assembly is looked up in the element's
        /// own document.
        /// </summary>
        private List<Element> GetAllAssemblyElements(Element e, ref ElementId parentId)
        {
            try
            {
                AssemblyInstance assemblyInstance = e as AssemblyInstance;
                if (assemblyInstance == null && (e.AssemblyInstanceId != null && e.AssemblyInstanceId.IntegerValue != -1))
                {
                    assemblyInstance = ElementInfoCS.GetElement(e.Document, e.AssemblyInstanceId) as AssemblyInstance;
                }
                if (assemblyInstance != null)
                {
                    parentId = assemblyInstance.Id;
                    if (_parentsId != null)
                    {
                        if (!_parentsId.Contains(parentId)) // parenr id was not already proccesed
                        {
                            _parentsId.Add(parentId);
                            List<Element> clearElements = SubComponentsUtilities.GetAllAssemblyElements(assemblyInstance);
                            CleanCollectionFromElementsWithNoSolids(ref clearElements); // remove elements which does not have solids, no volume - to avoid later calculation problems
                            return clearElements;
                        }
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The point is stored under the selected element, so selecting a panel keys the whole
        /// wall's point by that panel. An exception is swallowed, so the element can end up with
        /// neither a point nor a problem record.
        /// </summary>
        private void CalculateGravityPointForCurtainWallElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentElementId = null;
                // curtain wall or curtain grid
                List<Element> subCompoents = GetAllCurtainGridElements(e, ref parentElementId);
                AddToParentElementDictionay(subCompoents, parentElementId);
                if (subCompoents != null && subCompoents.Count > 0)
                {
                    XYZ nestedGravityPoint = null;
                    ComputeOneGravityPointForAllElements(subCompoents, ref nestedGravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);

                    if (nestedGravityPoint != null)
                    {
                        elementGravityPoints.Add(e, nestedGravityPoint);
                    }
                }
            }
            catch { }
        }

        private void CalculateGravityPointForAssemblyElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                // The assembly, group and curtain wall handlers differ only in the helper that
                // expands the parent. All of them swallow exceptions.
                ElementId parentElementId = null;
                // assembly and other inline itemns
                List<Element> allItems = GetAllAssemblyElements(e, ref parentElementId);
                AddToParentElementDictionay(allItems, parentElementId);
                if (allItems != null && allItems.Count > 0)
                {
                    XYZ gravityPoint = null;
                    ComputeOneGravityPointForAllElements(allItems, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                    if (gravityPoint != null)
                    {
                        elementGravityPoints.Add(e, gravityPoint);
                    }
                }

            }
            catch { }
        }

        private void CalculateGravityPointForGroupElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentElementId = null;
                List<Element> allItems = GetAllGroupElements(e, ref parentElementId);
                AddToParentElementDictionay(allItems, parentElementId);
                if (allItems != null && allItems.Count > 0)
                {
                    XYZ gravityPoint = null;
                    ComputeOneGravityPointForAllElements(allItems, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                    if (gravityPoint != null)
                    {
                        elementGravityPoints.Add(e, gravityPoint);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Unlike the assembly, group and curtain wall handlers, this handler and the truss handler
        /// have no try. An exception in either of them reaches the catch in InserForAll and
        /// discards every point.
        /// </summary>
        private void CalculateGravityPointForNestedElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            ElementId parentElementId = null;
            List<Element> lowestLevelSubCompoents = GetAllNestedElements(e, ref parentElementId);
            AddToParentElementDictionay(lowestLevelSubCompoents, parentElementId);
            if (lowestLevelSubCompoents != null && lowestLevelSubCompoents.Count > 0)
            {
                XYZ gravityPoint = null;
                ComputeOneGravityPointForAllElements(lowestLevelSubCompoents, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);

                if (gravityPoint != null)
                {
                    elementGravityPoints.Add(e, gravityPoint);
                }
            }
        }

        private void CalculateGravityPointForStructuralTrussElement(XYZ originLocation, ref Dictionary<Element, XYZ> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            ElementId parentElementId = null;
            List<Element> lowestLevelSubCompoents = GetAllTrussElements(e, ref parentElementId);
            AddToParentElementDictionay(lowestLevelSubCompoents, parentElementId);

            if (lowestLevelSubCompoents != null && lowestLevelSubCompoents.Count > 0)
            {
                XYZ gravityPoint = null;
                ComputeOneGravityPointForAllElements(lowestLevelSubCompoents, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial);

                if (gravityPoint != null)
                {
                    elementGravityPoints.Add(e, gravityPoint);
                }
            }
        }

        /// <summary>
        /// Walks every member so that all problems are collected rather than only the first one. A
        /// problem record is added per failing solid, so an element with three solids without
        /// material yields three rows. A point is produced only when no element lacked a usable
        /// solid, every positive-volume solid received a mass and centroid, and the total mass is
        /// positive.
        /// </summary>
        private void ComputeOneGravityPointForAllElements(List<Element> subComponents, ref XYZ nestedGravityPoint, XYZ originLocation, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            nestedGravityPoint = null;
            try
            {
                double entireElementsMassKG = 0;
                List<Tuple<double, XYZ>> solidsMassCenter = new List<Tuple<double, XYZ>>();

                int numberOfCalculatedSolids = 0;
                // Counts elements that contributed no positive-volume solid. Any nonzero value
                // blocks the point.
                int numberOfElementWithCalculatedSolids = 0;
                foreach (Element subElement in subComponents) //  foreach cycle for calculation of the gravity point for subsolids
                {
                    List<Solid> solids = MyGeometry.GetSolids(subElement);
                    if (solids != null && solids.Count > 0)
                    {
                        int numberOfSolidsOnElementCalculated = 0;
                        foreach (Solid s in solids)
                        {
                            bool massCalculated = false;
                            double massKG = 0;
                            GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;

                            if (s != null && s.Volume > 0) // valid solid - with volume
                            {
                                numberOfCalculatedSolids = numberOfCalculatedSolids + 1;
                                numberOfSolidsOnElementCalculated = numberOfSolidsOnElementCalculated + 1;
                                try
                                {
                                    CalculateMassForSolidFromFirstFaceAndItsMass(ref entireElementsMassKG, s, ref massCalculated, ref massKG, ref solidMissingComponent, subElement);
                                }
                                catch { }
                            }

                            if (massCalculated) // valid mass calculated for solid
                            {
                                // The centroid is taken in the element's own document coordinates
                                // and then mapped through any link transforms, so linked and host
                                // solids are averaged in one space.
                                XYZ gravityPointOfSolid = s.ComputeCentroid();
                                // transform point
                                gravityPointOfSolid = TransformPointIfNeeded(subElement, s, gravityPointOfSolid);

                                if (gravityPointOfSolid != null)
                                {
                                    solidsMassCenter.Add(new Tuple<double, XYZ>(massKG, gravityPointOfSolid));
                                }
                            }
                            else if (solidMissingComponent != GravityPointMissinCommponent.None)
                            {
                                // The problem is attributed to the recorded parent when one
                                // exists, and otherwise to no parent.
                                if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(subElement.Id.IntegerValue))
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[subElement.Id.IntegerValue], subElement, solidMissingComponent));
                                }
                                else
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, subElement, solidMissingComponent));
                                }
                            }
                        }

                        if (numberOfSolidsOnElementCalculated == 0) // no solids are calculated on that element
                        {
                            numberOfElementWithCalculatedSolids = numberOfElementWithCalculatedSolids + 1;
                            if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(subElement.Id.IntegerValue))
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[subElement.Id.IntegerValue], subElement, GravityPointMissinCommponent.NoSolids));
                            }
                            else
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, subElement, GravityPointMissinCommponent.NoSolids));
                            }
                        }
                    }
                    else // element does not have any solids hence gravity point could not be found
                    {
                        numberOfElementWithCalculatedSolids = numberOfElementWithCalculatedSolids + 1;
                        if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(subElement.Id.IntegerValue))
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[subElement.Id.IntegerValue], subElement, GravityPointMissinCommponent.NoSolids));
                        }
                        else
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, subElement, GravityPointMissinCommponent.NoSolids));
                        }
                    }
                } // foreach cycle for calculation of the gravity point for subsolids

                // Requiring solidsMassCenter.Count to equal the solid count also rules out a solid
                // whose mass was found but whose transformed centroid came back null.
                if (numberOfElementWithCalculatedSolids == 0 && numberOfCalculatedSolids != 0 &&
                    solidsMassCenter != null && solidsMassCenter.Count > 0 && numberOfCalculatedSolids == solidsMassCenter.Count && // all of the solids are valid and can be used to compute their gravity points
                    solidsMassCenter != null && solidsMassCenter.Count > 0 && entireElementsMassKG > 0)
                {
                    double x, y, z;
                    CalculateXYZForSolidFromLocationPoint(originLocation, entireElementsMassKG, solidsMassCenter, out x, out y, out z);
                    nestedGravityPoint = new XYZ(x, y, z);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// When the element belongs to linked documents, each instance transform is applied in list
        /// order. If a transform throws, the point is reset to the raw centroid, which drops
        /// transforms already applied in the loop. A null or empty lookup result, or an unset
        /// document list, leaves the centroid unchanged.
        /// </summary>
        private XYZ TransformPointIfNeeded(Element e, Solid s, XYZ centroid)
        {
            if (_allDocumentInformationData != null)
            {
                var eppWork = Common.DocumentManager.GetLinkedDocumentEPP(_allDocumentInformationData, e);
                if (eppWork != null && eppWork.Count > 0) // element is located in linked file or in another place (on that document for instance)
                {
                    foreach (var epp in eppWork)
                    {
                        if (epp != null && epp.instance != null)
                        {
                            try
                            {
                                centroid = (epp.instance.GetTransform()).OfPoint(centroid); // transform point
                            }
                            catch { centroid = s.ComputeCentroid(); }
                        }
                    }
                }
            }
            return centroid;
        }

        /// <summary>
        /// Single-element version of the weighted point. Zero-volume solids are ignored. An element
        /// with solids of which none has volume is reported as NoSolids, and so is an element with
        /// no solids at all. Any solid without mass blocks the point and adds its own record. An
        /// exception returns without a point and possibly without a record.
        /// </summary>
        private void ComputeElementGravityPoint(XYZ originLocation, ref XYZ gravityPoint, Element e, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            gravityPoint = null;
            List<Solid> solids = MyGeometry.GetSolids(e);
            if (solids != null && solids.Count > 0)
            {
                double entireSubElementsMassKG = 0;
                List<Tuple<double, XYZ>> solidsMassCenter = new List<Tuple<double, XYZ>>();

                int numberOfCalculatedSolids = 0;
                try
                {
                    foreach (Solid s in solids) //  foreach cycle for calculation of the gravity point for subsolids
                    {
                        GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;
                        bool massCalculated = false;
                        double massKG = 0;
                        if (s != null && s.Volume > 0) // valid solid - with volume
                        {
                            numberOfCalculatedSolids = numberOfCalculatedSolids + 1;
                            try
                            {
                                CalculateMassForSolidFromFirstFaceAndItsMass(ref entireSubElementsMassKG, s, ref massCalculated, ref massKG, ref solidMissingComponent, e);
                            }
                            catch { }
                        }

                        if (massCalculated) // valid mass calculated for solid
                        {
                            XYZ gravityPointOfSolid = s.ComputeCentroid();
                            // transform point
                            gravityPointOfSolid = TransformPointIfNeeded(e, s, gravityPointOfSolid);
                            if (gravityPointOfSolid != null)
                            {
                                solidsMassCenter.Add(new Tuple<double, XYZ>(massKG, gravityPointOfSolid));
                            }
                        }
                        else if (solidMissingComponent != GravityPointMissinCommponent.None)
                        {
                            if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[e.Id.IntegerValue], e, solidMissingComponent));
                            }
                            else
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, solidMissingComponent));
                            }
                        }
                    } // foreach cycle for calculation of the gravity point for subsolids

                    // The point is produced only when every positive-volume solid produced a mass
                    // and a centroid. Otherwise the failing solids have already been recorded one
                    // by one in the loop.
                    if (numberOfCalculatedSolids != 0 && numberOfCalculatedSolids == solidsMassCenter.Count) // all of the solids are valid and can be used to compute their gravity points
                    {
                        if (solidsMassCenter != null && solidsMassCenter.Count > 0 && entireSubElementsMassKG > 0)
                        {
                            double x, y, z;
                            CalculateXYZForSolidFromLocationPoint(originLocation, entireSubElementsMassKG, solidsMassCenter, out x, out y, out z);
                            gravityPoint = new XYZ(x, y, z);
                        }
                    }
                    else if (numberOfCalculatedSolids == 0)
                    {
                        if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[e.Id.IntegerValue], e, GravityPointMissinCommponent.NoSolids));
                        }
                        else
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, GravityPointMissinCommponent.NoSolids));
                        }
                    }
                    return;
                }
                catch
                {
                    return;
                }
            }

            // Reached only when no solids were returned for the element.
            if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0 && _elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
            {
                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(_elementIdParentIdDictionary[e.Id.IntegerValue], e, GravityPointMissinCommponent.NoSolids));
                return;
            }
            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, GravityPointMissinCommponent.NoSolids));
        }

        /// <summary>
        /// Computes, for each axis, the sum of mass times distance from the origin, divided by the
        /// total mass. For example, masses 2 and 6 at z = 1 and z = 5 with origin z = 0 give (2 +
        /// 30) / 8 = 4. Callers pass a positive total that they built from the same masses.
        /// </summary>
        private void CalculateXYZForSolidFromLocationPoint(XYZ origintLocation, double entireElementMassKG, List<Tuple<double, XYZ>> solidsMassAndCenter, out double x, out double y, out double z)
        {
            double tempCalculationSolidX = 0;
            foreach (Tuple<double, XYZ> tMassCenter in solidsMassAndCenter)
            {
                tempCalculationSolidX = tempCalculationSolidX + tMassCenter.Item1 * (tMassCenter.Item2.X - origintLocation.X);
            }
            x = tempCalculationSolidX / entireElementMassKG; //inserted on X coordinate 

            double tempCalculationSolidY = 0;
            foreach (Tuple<double, XYZ> tMassCenter in solidsMassAndCenter)
            {
                tempCalculationSolidY = tempCalculationSolidY + tMassCenter.Item1 * (tMassCenter.Item2.Y - origintLocation.Y);
            }
            y = tempCalculationSolidY / entireElementMassKG; //inserted on Y coordinate

            double tempCalculationSolidZ = 0;
            foreach (Tuple<double, XYZ> tMassCenter in solidsMassAndCenter)
            {
                tempCalculationSolidZ = tempCalculationSolidZ + tMassCenter.Item1 * (tMassCenter.Item2.Z - origintLocation.Z);
            }
            z = tempCalculationSolidZ / entireElementMassKG; //inserted on Z coordinate
        }

        /// <summary>
        /// Scans the solid's faces in order, and the first face whose material has a nonzero unit
        /// weight sets the mass. A Material flag is written only when nothing is recorded yet,
        /// while UnitWeight and UnitWeightIsZero overwrite earlier flags. For example, no material,
        /// then a material without the parameter, then a zero weight ends as UnitWeightIsZero. A
        /// solid with no faces is marked Material. The method adds to the running total itself, so
        /// callers must not add massKG again.
        /// </summary>
        private void CalculateMassForSolidFromFirstFaceAndItsMass(ref double entireElementMassKG, Solid s, ref bool massCalculated, ref double massKG, ref GravityPointMissinCommponent solidMissingComponent, Element e)
        {
            List<Face> faces = MyGeometry.GetFacesAll(s);

            if (faces != null && faces.Count > 0)
            {
                foreach (Face f in faces) // foreach solid try to find the material for solid - to use Mass density for gravity point calculation
                {
                    try
                    {
                        if (f.MaterialElementId != null)
                        {
                            // A face material id that resolves to no element is treated as missing
                            // material, but only if no other reason is recorded yet.
                            Element materialElement = ElementInfoCS.GetElement(e.Document, f.MaterialElementId);
                            if (materialElement != null)
                            {
                                Parameter p = materialElement.get_Parameter(BuiltInParameter.PHY_MATERIAL_PARAM_UNIT_WEIGHT); // gets unit weight for material
                                if (p != null)
                                {
                                    double unitWeight = p.AsDouble();
                                    unitWeight = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILONEWTONS_PER_CUBIC_METER, unitWeight);
                                    // The unit weight is in kilonewtons per cubic metre after
                                    // conversion. Any value below 0.00001 counts as zero, and the
                                    // scan moves on to the next face.
                                    if (unitWeight < 0.00001)
                                    {// mass of element is 0 
                                        solidMissingComponent = GravityPointMissinCommponent.UnitWeightIsZero;
                                        continue; // look for another material
                                    }
                                    // Dividing by 0.01 multiplies by 100. For example, 25 becomes
                                    // 2500, and with a solid volume of 2 cubic metres the mass is
                                    // 5000. Only the ratio between solids affects the point, but
                                    // CalculateMassForElement returns this scaled value as it is.
                                    unitWeight = unitWeight / 0.01; //kN to kg conversion
                                    // The solid volume is converted from internal units to cubic
                                    // metres before it is multiplied by the scaled unit weight.
                                    massKG = unitWeight * MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, s.Volume);
                                    entireElementMassKG = entireElementMassKG + massKG;
                                    massCalculated = true; // first material with Mass density is found - exit for each cycle
                                    solidMissingComponent = GravityPointMissinCommponent.None; // calculated
                                    break;
                                }
                                else
                                {
                                    solidMissingComponent = GravityPointMissinCommponent.UnitWeight; // missing mass density
                                }
                            }
                            else if (solidMissingComponent == GravityPointMissinCommponent.None)
                            {
                                solidMissingComponent = GravityPointMissinCommponent.Material; // missing material
                            }
                        }
                        else if (solidMissingComponent == GravityPointMissinCommponent.None)
                        {
                            solidMissingComponent = GravityPointMissinCommponent.Material; // missing material
                        }
                    }
                    catch { }
                } // foreach solid try to find the mass for solid - to use for gravity point calculation
            }
            else
            {
                solidMissingComponent = GravityPointMissinCommponent.Material; // missing material
            }
        }

        #endregion
    }
}
