/*
 * Builds the fixed catalogue of groups and fields for an element-information browser, and loads or
 * seeds the user's saved choice among them. GetFilter assembles an ElementFilter of five groups
 * and 24 fields, where each field lists the groups it belongs to by group name. It then reads the
 * stored selection through that filter, and if none can be read it writes a default selection
 * holding only "Level". CheckFilterSelected4Delete runs GetFilter and reports selected field names
 * with no matching parameter. The static EnableElementDeleteMenu enables a menu item only when
 * every selected grid row holds an element from the active document.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Supplies the element-info catalogue to the BidBrowserControler base by overriding GetFilter,
    /// and adds two helpers for checking the selection and gating the delete menu.
    /// </summary>
    public class ElementInfoControler : BidBrowserControler 
    {
        /// <summary>
        /// Becomes the filter's SerializationName on every GetFilter call. It is public and
        /// writable, so changing it after construction switches which saved selection later calls
        /// read and write.
        /// </summary>
        public string serializationName = "_ElementInfoData.xml";

        public ElementInfoControler()
            : base()
        {
        }

        public ElementInfoControler(string serializationName)
           : base()
        {
            // A null or empty argument keeps the default name instead of clearing it.
            if(!string.IsNullOrEmpty(serializationName))
            {
                this.serializationName = serializationName;
            }
        }
        /// <summary>
        /// Rebuilds the catalogue from scratch on every call, so callers never share Field or Group
        /// objects between calls. Both outputs start null, and the outer catch swallows every
        /// exception silently. If something throws before the filter is published, the caller gets
        /// two nulls and no error.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = null;
            filterSelected = null;

            try
            {
                ElementFilter filterElement = new ElementFilter();

                filterElement.Fields = new List<Field>();
                filterElement.Groups = new List<Group>();
                filterElement.SerializationName = serializationName;

                // Each group pairs a display Name with an mlCode. Fields refer to a group only
                // through its Name string, so the Name values must stay unique across groups.
                Group architecturalGroup = new Group();
                architecturalGroup.Name = "Architectural";
                architecturalGroup.mlCode = "globalCaptionArchitectural";
                filterElement.Groups.Add(architecturalGroup);

                Group structuralGroup = new Group();
                structuralGroup.Name = "Structural";
                structuralGroup.mlCode = "globalCaptionStructural";
                filterElement.Groups.Add(structuralGroup);

                Group mechanicalGroup = new Group();
                mechanicalGroup.Name = "Mechanical";
                mechanicalGroup.mlCode = "globalCaptionMechanical";
                filterElement.Groups.Add(mechanicalGroup);

                Group roomNumberGroup = new Group();
                roomNumberGroup.Name = "Room Number";
                roomNumberGroup.mlCode = "globalCaptionRoomNumber";
                filterElement.Groups.Add(roomNumberGroup);

                Group costsGroup = new Group();
                costsGroup.Name = "Costs";
                costsGroup.mlCode = "globalCaptionCosts";
                filterElement.Groups.Add(costsGroup);


                // Fields are added in the order they should appear in Fields, and GroupCollection
                // holds group names copied from the Group objects above. Reading the Name from the
                // group variables keeps the links right if a group's Name literal is edited.
                Field documentField = new Field();
                documentField.Name = "Document";
                documentField.mlCode = "globalCaptionDocument";
                documentField.GroupCollection = new List<string>();
                documentField.GroupCollection.Add(architecturalGroup.Name);
                documentField.GroupCollection.Add(structuralGroup.Name);

                filterElement.Fields.Add(documentField);

                Field levelField = new Field();
                levelField.Name = "Level";
                levelField.mlCode = "globalCaptionLevel";
                levelField.GroupCollection = new List<string>();
                levelField.GroupCollection.Add(architecturalGroup.Name);
                levelField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(levelField);

                Field departmentField = new Field();
                departmentField.Name = "Department";
                departmentField.mlCode = "globalCaptionDepartment";
                departmentField.GroupCollection = new List<string>();
                departmentField.GroupCollection.Add(architecturalGroup.Name);
                departmentField.GroupCollection.Add(roomNumberGroup.Name);
                filterElement.Fields.Add(departmentField);

                Field roomNameField = new Field();
                roomNameField.Name = "Room Name";
                roomNameField.mlCode = "globalCaptionRoomName";
                roomNameField.GroupCollection = new List<string>();
                roomNameField.GroupCollection.Add(architecturalGroup.Name);
                roomNameField.GroupCollection.Add(roomNumberGroup.Name);
                filterElement.Fields.Add(roomNameField);

                // This field has the same Name and mlCode as the "Room Number" group, so anything
                // that looks up names must know whether it is searching Fields or Groups.
                Field roomNumberField = new Field();
                roomNumberField.Name = "Room Number";
                roomNumberField.mlCode = "globalCaptionRoomNumber";
                roomNumberField.GroupCollection = new List<string>();
                roomNumberField.GroupCollection.Add(architecturalGroup.Name);
                roomNumberField.GroupCollection.Add(roomNumberGroup.Name);
                filterElement.Fields.Add(roomNumberField);

                Field categoryField = new Field();
                categoryField.Name = "Category";
                categoryField.mlCode = "globalCaptionCategory";
                categoryField.GroupCollection = new List<string>();
                categoryField.GroupCollection.Add(architecturalGroup.Name);
                categoryField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(categoryField);

                Field familyField = new Field();
                familyField.Name = "Family";
                familyField.mlCode = "globalCaptionFamily";
                familyField.GroupCollection = new List<string>();
                familyField.GroupCollection.Add(architecturalGroup.Name);
                familyField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(familyField);

                Field typeField = new Field();
                typeField.Name = "Type";
                typeField.mlCode = "globalCaptionType";
                typeField.GroupCollection = new List<string>();
                typeField.GroupCollection.Add(architecturalGroup.Name);
                typeField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(typeField);


                Field phaseField = new Field();
                phaseField.Name = "Phase";
                phaseField.mlCode = "globalCaptionPhase";
                phaseField.GroupCollection = new List<string>();
                phaseField.GroupCollection.Add(architecturalGroup.Name);
                phaseField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(phaseField);

                Field markField = new Field();
                markField.Name = "Mark";
                markField.mlCode = "globalCaptionMark";
                markField.GroupCollection = new List<string>();
                markField.GroupCollection.Add(architecturalGroup.Name);
                markField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(markField);

                Field idField = new Field();
                idField.Name = "Id";
                idField.mlCode = "globalCaptionId";
                idField.GroupCollection = new List<string>();
                idField.GroupCollection.Add(architecturalGroup.Name);
                idField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(idField);

                // Unlike its architectural neighbours, Functionality belongs to the Architectural
                // group only.
                Field functionalityField = new Field();
                functionalityField.Name = "Functionality";
                functionalityField.mlCode = "globalCaptionFunctionality";
                functionalityField.GroupCollection = new List<string>();
                functionalityField.GroupCollection.Add(architecturalGroup.Name);
                filterElement.Fields.Add(functionalityField);

                Field hostFamilyField = new Field();
                hostFamilyField.Name = "Host Family";
                hostFamilyField.mlCode = "globalCaptionHostFamily";
                hostFamilyField.GroupCollection = new List<string>();
                hostFamilyField.GroupCollection.Add(architecturalGroup.Name);
                hostFamilyField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(hostFamilyField);

                Field hostTypeField = new Field();
                hostTypeField.Name = "Host Type";
                hostTypeField.mlCode = "globalCaptionHostType";
                hostTypeField.GroupCollection = new List<string>();
                hostTypeField.GroupCollection.Add(architecturalGroup.Name);
                hostTypeField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(hostTypeField);

                Field hostMarkField = new Field();
                hostMarkField.Name = "Host Mark";
                hostMarkField.mlCode = "globalCaptionHostMark";
                hostMarkField.GroupCollection = new List<string>();
                hostMarkField.GroupCollection.Add(architecturalGroup.Name);
                hostMarkField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(hostMarkField);

                Field hostIdField = new Field();
                hostIdField.Name = "Host ID";
                hostIdField.mlCode = "globalCaptionHostID";
                hostIdField.GroupCollection = new List<string>();
                hostIdField.GroupCollection.Add(architecturalGroup.Name);
                hostIdField.GroupCollection.Add(structuralGroup.Name);
                filterElement.Fields.Add(hostIdField);

                // The space, zone, system and section fields belong to the Mechanical group alone
                // and appear in no architectural or structural grouping.
                Field spaceNameField = new Field();
                spaceNameField.Name = "Space Name";
                spaceNameField.mlCode = "globalCaptionSpaceName";
                spaceNameField.GroupCollection = new List<string>();
                spaceNameField.GroupCollection.Add(mechanicalGroup.Name);
                filterElement.Fields.Add(spaceNameField);

                Field spaceNumberField = new Field();
                spaceNumberField.Name = "Space Number";
                spaceNumberField.mlCode = "globalCaptionSpaceNumber";
                spaceNumberField.GroupCollection = new List<string>();
                spaceNumberField.GroupCollection.Add(mechanicalGroup.Name);
                filterElement.Fields.Add(spaceNumberField);

                Field zoneNameField = new Field();
                zoneNameField.Name = "Zone Name";
                zoneNameField.mlCode = "globalCaptionZoneName";
                zoneNameField.GroupCollection = new List<string>();
                zoneNameField.GroupCollection.Add(mechanicalGroup.Name);
                filterElement.Fields.Add(zoneNameField);

                Field systemTypeField = new Field();
                systemTypeField.Name = "System Type";
                systemTypeField.mlCode = "globalCaptionSystemType";
                systemTypeField.GroupCollection = new List<string>();
                systemTypeField.GroupCollection.Add(mechanicalGroup.Name);
                filterElement.Fields.Add(systemTypeField);

                Field systemNameField = new Field();
                systemNameField.Name = "System Name";
                systemNameField.mlCode = "globalCaptionSystemName";
                systemNameField.GroupCollection = new List<string>();
                systemNameField.GroupCollection.Add(mechanicalGroup.Name);
                filterElement.Fields.Add(systemNameField);

                Field sectionField = new Field();
                sectionField.Name = "Section";
                sectionField.mlCode = "globalCaptionSection";
                sectionField.GroupCollection = new List<string>();
                sectionField.GroupCollection.Add(mechanicalGroup.Name);
                filterElement.Fields.Add(sectionField);

                // The two BID_ fields are the only members of the Costs group.
                Field bid_PhaseField = new Field();
                bid_PhaseField.Name = "BID_Phase";
                bid_PhaseField.mlCode = "globalCaptionBID_Phase";
                bid_PhaseField.GroupCollection = new List<string>();
                bid_PhaseField.GroupCollection.Add(costsGroup.Name);
                filterElement.Fields.Add(bid_PhaseField);

                Field bid_KeynoteField = new Field();
                bid_KeynoteField.Name = "BID_Keynote";
                bid_KeynoteField.mlCode = "globalCaptionBID_Keynote";
                bid_KeynoteField.GroupCollection = new List<string>();
                bid_KeynoteField.GroupCollection.Add(costsGroup.Name);
                filterElement.Fields.Add(bid_KeynoteField);

                // The catalogue is published before the selection is read. That way a failure in
                // the steps below still leaves the caller a usable filter.
                filter = filterElement;

                // Any failure while reading the saved selection is treated the same as having no
                // saved selection, which sends control into the default branch below.
                try
                {
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }

                // The default selects just the "Level" field and no groups. It is saved at once so
                // the next call reads it back instead of rebuilding it. If that save throws, the
                // outer catch leaves filterSelected set to this default and unsaved.
                if (filterSelected == null)
                {
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();

                    filterSelected.Fields.Add("Level");

                    filter.SerializeSelected(filterSelected);
                }
            }
            catch
            {
            }
         }

        /// <summary>
        /// Returns the names of selected fields that no entry in SelectedParameters matches by
        /// Name, using ordinal, case-sensitive string equality. For example, with selected fields
        /// {Level, Mark} and parameters named {Level, Phase}, the result is [Mark]. The method
        /// relies on GetFilter producing a non-null filterSelected, because the loop reads its
        /// Fields directly.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> deleteFields = new List<string>();
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            GetFilter(out filter, out filterSelected);
            // The search is a plain nested scan, costing selected fields times parameters.
            // Duplicate names in filterSelected.Fields are each reported, so the same name can
            // appear more than once in the result.
            foreach (string fieldName in filterSelected.Fields)
            {
                bool isFound = false;
                foreach (ParameterInfo checkParameter in SelectedParameters)
                {
                    if (checkParameter.Name == fieldName)
                    {
                        isFound = true;
                        // One match is enough, so the inner scan stops at the first parameter with
                        // this name.
                        break;
                    }
                }
                if (!isFound)
                {
                    deleteFields.Add(fieldName);
                }
            }
            return deleteFields;
        }

        /// <summary>
        /// Turns the menu item on only if at least one row is selected and each selected row's
        /// element cell holds an ElementInfoCS. That object must have a non-null Element whose
        /// Document is the active UI document. Any other case leaves the item disabled.
        /// </summary>
        public static void EnableElementDeleteMenu(ref ToolStripMenuItem menuItem, DataGridView dataGridView, ExternalCommandData commandData)
        {
            try
            {
                // Disabling up front means every early return, and any exception caught below,
                // leaves the item off rather than in its previous state.
                menuItem.Enabled = false;
                // With no selection there is nothing to delete, so the item stays disabled.
                if (dataGridView.SelectedRows.Count == 0)
                {
                    menuItem.Enabled = false;
                    return;
                }

                foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    // The cell is found by the GlobalConstantsBid column name. The "as" cast
                    // yields null for a missing value or a value of another type, and the next
                    // check treats that as non-deletable.
                    ElementInfoCS elementHid = selectedRow.Cells[GlobalConstantsBid.ZALTEZAElementHid_ParameterName].Value as ElementInfoCS;
                    if (elementHid == null || elementHid.Element == null)
                    {
                        menuItem.Enabled = false;
                        return;
                    }
                    // A single row from any document other than the active one disables the menu
                    // for the whole selection.
                    if (!DocumentManager.IsActiveUIDocument(commandData.Application, elementHid.Element.Document))
                    {
                        menuItem.Enabled = false;
                        return;
                    }
                }
                // Reached only after every selected row has passed both checks.
                menuItem.Enabled = true;
            }
            catch (Exception ex)
            {
                // Errors such as a missing column are logged and not rethrown, so the item stays
                // disabled from the first step.
                DebugUtilities.WriteLine(" EnableElementDeleteMenu  ",ex);
            }
        }

    }
}
