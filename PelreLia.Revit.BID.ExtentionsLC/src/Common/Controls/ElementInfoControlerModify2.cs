/*
 * Builds the catalogue of fixed field groups and fields for an element-information view, adds
 * fields from a per-category selected-parameters XML file, and loads or seeds the user's saved
 * field and group selection. Init sets the two file names, and GetFilter then builds an
 * ElementFilter from them, reads the saved selection through filter.DeserializeSelected, and
 * writes a default selection when there is none. GetCategorySelectedParameterXmlFile picks the
 * file name from the category of the selected elements. GetAgregattedGroups runs GetFilter on a
 * controller set up with that name and turns the selected group names into an ElementFieldGroups
 * flags value. When DefaultConfiguration is set, it supplies the defaults in place of the built-in
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using Autodesk.Revit.UI.Selection;
using ElementFilter = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Controller that supplies the grouping and selected-parameter files and the default
    /// selection. GetFilter is its entry point, and the other public methods call it.
    /// </summary>
    public class ElementInfoControlerModify2 : ElementInfoControler
    {
        /// <summary>
        /// When non-null, SetDefaultSelectedParameters and SetDefaultFilterSelected hand their work
        /// to this object and skip the built-in defaults.
        /// </summary>
        public Modify2.Controllers.DefaultConfigurationControler DefaultConfiguration;
        public String LibraryLocation;
        /// <summary>
        /// Copied into ElementFilter.SerializationName in GetFilter. Init replaces it only with a
        /// non-empty value.
        /// </summary>
        public string groupingFileName = "grouping_Default.xml";

        /// <summary>
        /// XML file that GetFilter reads to add fields to the "Selected Parameters" group.
        /// DefaultColumnsInitialization writes it when no list could be read.
        /// </summary>
        public String selectedParametersFileName = "sp_Default.xml";

        /// <summary>
        /// Parameters that DefaultColumnsInitialization writes as the default selected-parameter
        /// list. When null or empty, a single Mark parameter is written instead.
        /// GetAgregattedGroups copies a non-empty list onto the controller it uses.
        /// </summary>
        public List<ParameterInfo> FormDefaultParameters;

        public ElementInfoControlerModify2()
        {
        }

        /// <summary>
        /// Only the two file names are applied, through Init. The parameter-list argument is not
        /// stored by this constructor.
        /// </summary>
        public ElementInfoControlerModify2(string serializationName, string selectedParametersFileName, List<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ParameterInfo> defaultParameters = null)
        {
            Init(serializationName, selectedParametersFileName);
        }

        /// <summary>
        /// Null or empty arguments keep the current names, so the field defaults or earlier values
        /// stay. For example, Init("grouping_sp_Walls.xml", null) changes only groupingFileName.
        /// GetAgregattedGroups calls this again on a controller it is given, so it can be called
        /// more than once on the same instance.
        /// </summary>
        public void Init(string serializationName, string selectedParametersFileName)
        {
            if (!string.IsNullOrEmpty(serializationName))
                groupingFileName = serializationName;
            if (!String.IsNullOrEmpty(selectedParametersFileName))
                this.selectedParametersFileName = selectedParametersFileName;
        }



        /// <summary>
        /// Both outputs start as null, and the outer catch swallows any exception. A caller
        /// therefore gets whatever was assigned before the failure: both null if building failed,
        /// or a filter with a null selection if reading the selection failed. The order matters,
        /// because filter must be assigned before DeserializeSelected and SerializeSelected are
        /// called on it.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = null;
            filterSelected = null;
            try
            {
                // The filter carries the grouping file name, which the selection read and write
                // later in this method go through.
                ElementFilter elementFilter = new ElementFilter();
                elementFilter.Fields = new List<Field>();
                // The group Name strings are keys. Fields refer to them in GroupCollection, and
                // GetAgregattedGroups compares the selected names against these exact literals, so
                // a rename must be made in all of those places.
                elementFilter.Groups = new List<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group>();
                elementFilter.SerializationName = groupingFileName;
                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupArchitectural =
                    new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group()
                    {
                        Name = "Architectural",
                        mlCode = "globalCaptionArchitectural"
                    };
                elementFilter.Groups.Add(groupArchitectural);
                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupCommon =
                    new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group()
                    {
                        Name = "Common",
                        mlCode = "globalCaptionCommon"
                    };
                elementFilter.Groups.Add(groupCommon);
                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupMechanical =
                    new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group()
                    {
                        Name = "Mechanical",
                        mlCode = "globalCaptionMechanical"
                    };
                elementFilter.Groups.Add(groupMechanical);
                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupCost =
                    new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group()
                    {
                        Name = "Costs",
                        mlCode = "globalCaptionCosts"
                    };
                elementFilter.Groups.Add(groupCost);
                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupHost =
                    new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group()
                    {
                        Name = "Host",
                        mlCode = "globalCaptionHost"
                    };
                elementFilter.Groups.Add(groupHost);

                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupSelectedParameters =
                    new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group()
                    {
                        Name = "Selected Parameters",
                        mlCode = "globalCaptionSelectedParemeters"
                    };
                elementFilter.Groups.Add(groupSelectedParameters);

                PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupAssembly =
                    new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group()
                    {
                        Name = "Assembly",
                        mlCode = "globalCaptionAssembly"
                    };
                elementFilter.Groups.Add(groupAssembly);

                // Document is the only field given an explicit order entry, at position 0 within
                // the Common group. The other fields get no fieldOrderIndex list.
                Field fieldDocument = new Field
                {
                    Name = "Document",
                    mlCode = "globalCaptionDocument",
                    GroupCollection = new List<string>(),
                    fieldOrderIndex = new List<FieldOrderParameter>()
                };
                fieldDocument.GroupCollection.Add(groupCommon.Name);
                FieldOrderParameter fieldDocument_FieldOrderParameter = new FieldOrderParameter(fieldDocument.Name, groupCommon.Name, 0);
                fieldDocument.fieldOrderIndex.Add(fieldDocument_FieldOrderParameter);
                elementFilter.Fields.Add(fieldDocument);

                Field fieldLevel = new Field
                {
                    Name = "Level",
                    mlCode = "globalCaptionLevel",
                    GroupCollection = new List<string>(),
                };
                fieldLevel.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldLevel);

                Field fieldCategory = new Field
                {
                    Name = "Category",
                    mlCode = "globalCaptionCategory",
                    GroupCollection = new List<string>(),
                };
                fieldCategory.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldCategory);

                Field fieldFamily = new Field
                {
                    Name = "Family",
                    mlCode = "globalCaptionFamily",
                    GroupCollection = new List<string>(),
                };
                fieldFamily.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldFamily);

                Field fieldType = new Field
                {
                    Name = "Type",
                    mlCode = "globalCaptionType",
                    GroupCollection = new List<string>(),
                };
                fieldType.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldType);

                Field fieldTypeMark = new Field
                {
                    Name = "Type Mark",
                    mlCode = "globalCaptionTypeMark",
                    GroupCollection = new List<string>(),
                };
                fieldTypeMark.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldTypeMark);

                Field fieldPhase = new Field
                {
                    Name = "Phase",
                    mlCode = "globalCaptionPhase",
                    GroupCollection = new List<string>(),
                };
                fieldPhase.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldPhase);

                Field fieldMark = new Field
                {
                    Name = "Mark",
                    mlCode = "globalCaptionMark",
                    GroupCollection = new List<string>(),
                };
                fieldMark.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldMark);

                Field fieldId = new Field
                {
                    Name = "Id",
                    mlCode = "globalCaptionId",
                    GroupCollection = new List<string>(),
                };
                fieldId.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldId);

                Field fieldNestLevel = new Field
                {
                    Name = "NestLevel",
                    mlCode = "globalCaptionNestLevel",
                    GroupCollection = new List<string>(),
                };
                fieldNestLevel.GroupCollection.Add(groupCommon.Name);
                elementFilter.Fields.Add(fieldNestLevel);

                Field fieldSystemType = new Field
                {
                    Name = "System Type",
                    mlCode = "globalCaptionSystemType",
                    GroupCollection = new List<string>(),
                };
                fieldSystemType.GroupCollection.Add(groupMechanical.Name);
                elementFilter.Fields.Add(fieldSystemType);

                Field fieldSystemName = new Field
                {
                    Name = "System Name",
                    mlCode = "globalCaptionSystemName",
                    GroupCollection = new List<string>(),
                };
                fieldSystemName.GroupCollection.Add(groupMechanical.Name);
                elementFilter.Fields.Add(fieldSystemName);

                Field fieldZoneName = new Field
                {
                    Name = "Zone Name",
                    mlCode = "globalCaptionZoneName",
                    GroupCollection = new List<string>(),
                };
                fieldZoneName.GroupCollection.Add(groupMechanical.Name);
                elementFilter.Fields.Add(fieldZoneName);

                Field fieldSpaceName = new Field
                {
                    Name = "Space Name",
                    mlCode = "globalCaptionSpaceName",
                    GroupCollection = new List<string>(),
                };
                fieldSpaceName.GroupCollection.Add(groupMechanical.Name);
                elementFilter.Fields.Add(fieldSpaceName);

                Field fieldSpaceNumber = new Field
                {
                    Name = "Space Number",
                    mlCode = "globalCaptionSpaceNumber",
                    GroupCollection = new List<string>(),
                };
                fieldSpaceNumber.GroupCollection.Add(groupMechanical.Name);
                elementFilter.Fields.Add(fieldSpaceNumber);

                Field fieldDepartment = new Field
                {
                    Name = "Department",
                    mlCode = "globalCaptionDepartment",
                    GroupCollection = new List<string>(),
                };
                fieldDepartment.GroupCollection.Add(groupArchitectural.Name);
                elementFilter.Fields.Add(fieldDepartment);

                Field fieldRoomName = new Field
                {
                    Name = "Room Name",
                    mlCode = "globalCaptionRoomName",
                    GroupCollection = new List<string>(),
                };
                fieldRoomName.GroupCollection.Add(groupArchitectural.Name);
                elementFilter.Fields.Add(fieldRoomName);

                Field fieldRoomNumber = new Field
                {
                    Name = "Room Number",
                    mlCode = "globalCaptionRoomNumber",
                    GroupCollection = new List<string>(),
                };
                fieldRoomNumber.GroupCollection.Add(groupArchitectural.Name);
                elementFilter.Fields.Add(fieldRoomNumber);

                Field fieldHostCategory = new Field
                {
                    Name = "Host Category",
                    mlCode = "globalCaptionHostCategory",
                    GroupCollection = new List<string>(),
                };
                fieldHostCategory.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostCategory);

                Field fieldHostFamily = new Field
                {
                    Name = "Host Family",
                    mlCode = "globalCaptionHostFamily",
                    GroupCollection = new List<string>(),
                };
                fieldHostFamily.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostFamily);

                Field fieldHostType = new Field
                {
                    Name = "Host Type",
                    mlCode = "globalCaptionHostType",
                    GroupCollection = new List<string>(),
                };
                fieldHostType.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostType);

                Field fieldHostMark = new Field
                {
                    Name = "Host Mark",
                    mlCode = "globalCaptionHostMark",
                    GroupCollection = new List<string>(),
                };
                fieldHostMark.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostMark);

                Field fieldHostKeynote = new Field
                {
                    Name = "Host Keynote",
                    mlCode = "globalCaptionHostKeynote",
                    GroupCollection = new List<string>(),
                };
                fieldHostKeynote.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostKeynote);

                Field fieldHostTypeMark = new Field
                {
                    Name = "Host Type Mark",
                    mlCode = "globalCaptionHostTypeMark",
                    GroupCollection = new List<string>(),
                };
                fieldHostTypeMark.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostTypeMark);

                Field fieldHostComments = new Field
                {
                    Name = "Host Comments",
                    mlCode = "globalCaptionHostComments",
                    GroupCollection = new List<string>(),
                };
                fieldHostComments.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostComments);

                Field fieldHostID = new Field
                {
                    Name = "Host ID",
                    mlCode = "globalCaptionHostID",
                    GroupCollection = new List<string>(),
                };
                fieldHostID.GroupCollection.Add(groupHost.Name);
                elementFilter.Fields.Add(fieldHostID);

                Field fieldAssemblyCategory = new Field
                {
                    Name = "Assembly Category",
                    mlCode = "globalCaptionAssemblyCategory",
                    GroupCollection = new List<string>(),
                };
                fieldAssemblyCategory.GroupCollection.Add(groupAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyCategory);

                Field fieldAssemblyFamily = new Field
                {
                    Name = "Assembly Family",
                    mlCode = "globalCaptionAssemblyFamily",
                    GroupCollection = new List<string>(),
                };
                fieldAssemblyFamily.GroupCollection.Add(groupAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyFamily);

                Field fieldAssemblyType = new Field
                {
                    Name = "Assembly Type",
                    mlCode = "globalCaptionAssemblyType",
                    GroupCollection = new List<string>(),
                };
                fieldAssemblyType.GroupCollection.Add(groupAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyType);

                Field fieldAssemblyMark = new Field
                {
                    Name = "Assembly Mark",
                    mlCode = "globalCaptionAssemblyMark",
                    GroupCollection = new List<string>(),
                };
                fieldAssemblyMark.GroupCollection.Add(groupAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyMark);

                Field fieldAssemblyID = new Field
                {
                    Name = "Assembly ID",
                    mlCode = "globalCaptionAssemblyID",
                    GroupCollection = new List<string>(),
                };
                fieldAssemblyID.GroupCollection.Add(groupAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyID);

                // Functionality is added without any group, so its GroupCollection stays empty.
                Field fieldFunctionality = new Field
                {
                    Name = "Functionality",
                    mlCode = "globalCaptionFunctionality",
                    GroupCollection = new List<string>(),
                };
                elementFilter.Fields.Add(fieldFunctionality);

                Field fieldBID_Phase = new Field
                {
                    Name = "BID_Phase",
                    mlCode = "globalCaptionBID_Phase",
                    GroupCollection = new List<string>(),
                };
                // The literal "Costs" must match groupCost.Name so that these fields land in the
                // Costs group.
                fieldBID_Phase.GroupCollection.Add("Costs");
                elementFilter.Fields.Add(fieldBID_Phase);

                Field fieldBID_Keynote = new Field
                {
                    Name = "BID_Keynote",
                    mlCode = "globalCaptionBID_Keynote",
                    GroupCollection = new List<string>(),
                };
                fieldBID_Keynote.GroupCollection.Add("Costs");
                elementFilter.Fields.Add(fieldBID_Keynote);

                // A failed read is swallowed and leaves selectedParameters null, which sends
                // control to the default branch below. A missing, unreadable or mistyped file is
                // handled the same way as no file.
                List<ParameterInfo> selectedParameters = null;
                try
                {
                    selectedParameters =
                        (List<ParameterInfo>)Utilities.ApplicationData.DeserializeXml(
                                                                                                        typeof(List<ParameterInfo>),
                                                                                                        selectedParametersFileName);
                }
                catch { }
                if (selectedParameters != null)
                {
                    foreach (ParameterInfo parameterInfo in selectedParameters)
                    {
                        // Each stored parameter becomes a field that belongs only to the "Selected
                        // Parameters" group and takes its name and mlCode from the stored entry.
                        // The entries are added in file order after the built-in fields.
                        var field = new Field
                        {
                            Name = parameterInfo.Name,
                            mlCode = parameterInfo.mlCode,
                            GroupCollection = new List<string>()
                        };
                        field.GroupCollection.Add(groupSelectedParameters.Name);
                        elementFilter.Fields.Add(field);
                    }
                }
                else
                {
                    // With the built-in defaults, this path only writes the default list to
                    // selectedParametersFileName and adds no fields here. The new fields show up
                    // on a later GetFilter call that reads that file.
                    SetDefaultSelectedParameters(groupSelectedParameters, ref elementFilter);
                }

                filter = elementFilter;
                // Reads the saved selection for this filter. The result is null when nothing is
                // stored.
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null)
                {
                    // No saved selection, so a default is created and persisted.
                    SetDefaultFilterSelected(filter, ref filterSelected);
                }
                else if (filterSelected.Fields.Count == 0)
                {
                    // A saved selection with no fields is replaced, discarding any saved groups,
                    // by Level in Common. It is written back so the next read returns it.
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();
                    filterSelected.Fields.Add("Level");
                    if (!filterSelected.Groups.Any(x => x == "Common"))
                        filterSelected.Groups.Add("Common");
                    filter.SerializeSelected(filterSelected);
                }
            }
            catch { }
        }

        /// <summary>
        /// When DefaultConfiguration is set, it may fill elementFilter directly through the ref
        /// parameter. Otherwise the fallback writes a default file and leaves elementFilter as it
        /// was.
        /// </summary>
        public virtual void SetDefaultSelectedParameters(PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupingSelectedParameters, ref PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter elementFilter)
        {

            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultSelectedParameters(groupingSelectedParameters, ref elementFilter);
                return;
            }
            else
                DefaultColumnsInitialization();
        }


        /// <summary>
        /// Writes the default selected-parameter list to selectedParametersFileName and replaces
        /// any existing content. Example: with FormDefaultParameters null or empty, the file holds
        /// one entry from GlobalValuesBID.GetMarkParameterInfo(); with three form parameters, it
        /// holds those three.
        /// </summary>
        public virtual void DefaultColumnsInitialization()
        {

            List<PelreLia.Revit.BID.ExtentionsLC.Common.Controls.ParameterInfo> selectedParameters = new List<ParameterInfo>();
            if (FormDefaultParameters == null || (FormDefaultParameters != null && FormDefaultParameters.Count == 0))
            {
                selectedParameters.Add(GlobalValuesBID.GetMarkParameterInfo());
            }
            else
            {
                // The list itself is assigned and serialized, with no copy made here.
                selectedParameters = FormDefaultParameters;
            }

            Utilities.ApplicationData.SerializeXml(selectedParameters, selectedParametersFileName);
        }



        /// <summary>
        /// Sets the selection used when none is stored. A configured DefaultConfiguration decides
        /// it; otherwise the selection is Level in the Common group, saved through
        /// filter.SerializeSelected so later reads find it.
        /// </summary>
        public virtual void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultFilterSelected(filter, ref filterSelected);
                return;
            }

            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();
            filterSelected.Fields.Add("Level");
            filterSelected.Groups.Add("Common");
            filter.SerializeSelected(filterSelected);
        }



        /// <summary>
        /// Returns the names of currently selected fields that have no parameter of the same name
        /// in SelectedParameters. Example: selected fields ["Level", "Width"] and parameters
        /// [Width] return ["Level"]. Built-in fields count too unless a parameter carries their
        /// name.
        /// </summary>
        public List<String> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<String> DeletedParams = new List<String>();
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            // Runs the full GetFilter, including any default-writing side effects, to get the
            // current selection. The loop below needs filterSelected to be non-null.
            GetFilter(out filter, out filterSelected);
            foreach (String fs in filterSelected.Fields)
            {
                bool Founded = false;
                foreach (ParameterInfo p in SelectedParameters)
                {
                    // Names are compared with ordinal, case-sensitive string equality, and the
                    // first match ends the inner search.
                    if (p.Name == fs)
                    {
                        Founded = true;
                        break;
                    }
                }


                if (!Founded)
                {
                    DeletedParams.Add(fs);
                }
            }
            return DeletedParams;
        }

        /// <summary>
        /// Chooses the selected-parameters file name. When exactly one category is given, the name
        /// comes from the category of the first element that has one; only the count of the
        /// categories set is checked. Example: a selected wall gives "sp_Walls.xml" and
        /// selectedCategoriesName "Walls". In every other case, including a null set, zero
        /// categories or several, the result is "sp_Default.xml" with an empty name.
        /// </summary>
        public virtual string GetCategorySelectedParameterXmlFile(
                            HashSet<ElementId> categories,
                            SelElementSet elements,
                            ref string selectedCategoriesName,
                            ref string message,
                    ExternalCommandData commandData = null, HashSet<int> CategoryIds = null)
        {
            string categorySelectedParametersXmlFile = null;
            if (categories != null && categories.Count == 1)
            {
                // With one category but no element set, the method returns null and leaves
                // selectedCategoriesName unchanged.
                if (elements == null)
                    return categorySelectedParametersXmlFile;
                foreach (Element element in elements)
                {
                    // Null elements and elements without a category are skipped. If every element
                    // is skipped, the result stays null.
                    if (element == null || element.Category == null) continue;
                    categorySelectedParametersXmlFile = "sp_" + element.Category.Name + ".xml";
                    selectedCategoriesName = element.Category.Name;
                    break;
                }
            }
            else
            {
                categorySelectedParametersXmlFile = "sp_Default.xml";
                selectedCategoriesName = "";
            }
            return categorySelectedParametersXmlFile;
        }

        /// <summary>
        /// Turns the saved group selection for a selected-parameters file into ElementFieldGroups
        /// flags. The grouping file name is groupingPrefix plus that file name, for example
        /// "grouping_" + "sp_Walls.xml" gives "grouping_sp_Walls.xml".
        /// </summary>
        public ElementInfoCS.ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false, ElementInfoControlerModify2 FormController = null, string groupingPrefix = "grouping_")
        {

            ElementInfoControlerModify2 Controller = null;
            if (FormController == null)
            {
                Controller = new ElementInfoControlerModify2(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                Controller = FormController;
                // A controller passed in is re-initialised in place, so its file names stay
                // changed after this call returns.
                Controller.Init(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            // Forwards this instance's non-empty form defaults so that any default file written
            // during GetFilter uses them.
            if (FormDefaultParameters != null && FormDefaultParameters.Count > 0)
                Controller.FormDefaultParameters = FormDefaultParameters;


            ElementFilter filter;
            ElementFilterSelected filterSelected;
            Controller.GetFilter(out filter, out filterSelected);

            // Starts from Common, so Common is in the result unless the field-derived branch below
            // replaces the value.
            ElementInfoCS.ElementFieldGroups ifn_aggregattedGroups = ElementInfoCS.ElementFieldGroups.Common;
            try
            {
                if (filterSelected != null)
                {
                    foreach (string includeGroupName in filterSelected.Groups)
                    {

                        // getAllGroups adds every group inside this loop, so it only has an effect
                        // when at least one group name is selected. Example: Groups ["Host"] with
                        // getAllGroups false gives Common|Host; with getAllGroups true it gives
                        // all six flags.
                        if (includeGroupName == "Architectural" || getAllGroups)
                            ifn_aggregattedGroups |= ElementInfoCS.ElementFieldGroups.Architectural;
                        if (includeGroupName == "Common")
                            ifn_aggregattedGroups |= ElementInfoCS.ElementFieldGroups.Common;
                        if (includeGroupName == "Host" || getAllGroups)
                            ifn_aggregattedGroups |= ElementInfoCS.ElementFieldGroups.Host;
                        if (includeGroupName == "Mechanical" || getAllGroups)
                            ifn_aggregattedGroups |= ElementInfoCS.ElementFieldGroups.Mechanical;
                        if (includeGroupName == "Costs" || getAllGroups)
                            ifn_aggregattedGroups |= ElementInfoCS.ElementFieldGroups.Cost;
                        if (includeGroupName == "Assembly" || getAllGroups)
                            ifn_aggregattedGroups |= ElementInfoCS.ElementFieldGroups.Assembly;
                    }
                    // When no groups are saved but fields are, the flags are worked out from the
                    // selected fields through GroupUtils. That result overwrites the starting
                    // Common value.
                    if (filterSelected.Groups.Count == 0 && filterSelected.Fields.Count != 0)
                        ifn_aggregattedGroups = GroupUtils.GetAgregattedGroupsFromFields(filterSelected, filter);
                }
            }
            catch
            {
            }
            // Any exception during aggregation is swallowed, and the flags built up to that point
            // are returned. If GetFilter left filterSelected null, the result is Common alone.
            return ifn_aggregattedGroups;
        }
    }
}
