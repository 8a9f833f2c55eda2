/*
 * Moves the spaces picked in a DataGridView into one zone. The string overload creates a new zone
 * on the level and phase of the first selected space and names it. It adds that zone to the
 * caller's zone list only if no listed zone already has the name, then hands the zone to the other
 * overload. The zone overload reads each selected row's Id cell and takes each space out of its
 * current zone. It then adds all of them to the target in one call, and deletes any former zone
 * left empty that is not the default zone, also removing it from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class SetZone
    {
        /// <summary>
        /// Moves every space behind the selected rows into the given zone and cleans up the zones
        /// they came from.
        /// </summary>
        private void ChangeSpaceZone(Autodesk.Revit.DB.Mechanical.Zone zone, ref List<Autodesk.Revit.DB.Mechanical.Zone> zones, System.Windows.Forms.DataGridView dgElements, ExternalCommandData commandData)
        {
            var selectedCells = dgElements.SelectedCells.Cast<System.Windows.Forms.DataGridViewCell>();

            // Several selected cells in the same row collapse to one row through Distinct, so each
            // space is handled once.
            var selectedRows = selectedCells.Select(cell => cell.OwningRow).Distinct().ToList();

            var changedZones = new List<Autodesk.Revit.DB.Mechanical.Zone>();
            // Collects every space for a single AddSpaces call at the end, while a one-item set is
            // built per space to remove it from its own zone.
            var spaceSet = new SpaceSet();

            foreach (var selectedRow in selectedRows)
            {
                // The Id cell must hold a value convertible to Int32. A bad value throws here,
                // outside the try below.
                var elementId = new ElementId(Convert.ToInt32(selectedRow.Cells["Id"].Value));
                var space = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, elementId) as Space;
                // Rows whose element is not a Space are skipped and never reach the target zone.
                if (space != null)
                {
                    spaceSet.Insert(space);

                    var spaceSet1 = new SpaceSet();
                    spaceSet1.Insert(space);

                    // If the space has no zone or the removal fails, the exception is swallowed,
                    // but the space is already in spaceSet and still joins the target zone.
                    try
                    {
                        // Each former zone is recorded once, compared through ElementComparer, so
                        // the cleanup loop checks it only once.
                        if (!changedZones.Contains(space.Zone, ElementComparer<Autodesk.Revit.DB.Mechanical.Zone>.Instance))
                        { 
                            changedZones.Add(space.Zone);
                        }

                        space.Zone.RemoveSpaces(spaceSet1);
                    }
                    catch
                    {
                    }
                }
            }

            // Example: spaces A and B from zone Z1 and C from Z2 are removed from their zones, all
            // three join the target, and Z1 and Z2 are then checked.
            zone.AddSpaces(spaceSet);

            foreach (var zn in changedZones.Select(zn => zn))
            {
                if (zn != null)
                {
                    // Only zones now holding no spaces and not marked default are deleted. A
                    // former zone that is also the target now holds the moved spaces and is kept.
                    if (zn.Spaces.Size == 0 && !zn.IsDefaultZone)
                    {
                        var localZ = zn;
                        // A zone missing from the list removes nothing.
                        zones.Remove(zones.Where(std => std.Id.IntegerValue == localZ.Id.IntegerValue).FirstOrDefault());
                        ElementInfoCS.DeleteElement(commandData.Application.ActiveUIDocument.Document, zn);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a zone named newZoneName and moves the selected spaces into it; does nothing
        /// when no row is selected.
        /// </summary>
        private void ChangeSpaceZone(string newZoneName, System.Windows.Forms.DataGridView dgElements, ref List<Autodesk.Revit.DB.Mechanical.Zone> zones, ExternalCommandData commandData)
        {
            var selectedCells = dgElements.SelectedCells.Cast<System.Windows.Forms.DataGridViewCell>();

            var selectedRows = selectedCells.Select(cell => cell.OwningRow).Distinct().ToList();

            if (selectedRows.Count > 0)
            {
                var firstSelectedRow = selectedRows.First();
                var elementId = new ElementId(Convert.ToInt32(firstSelectedRow.Cells["Id"].Value));
                var space = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, elementId) as Space;
                if (space != null)
                {
                    // The phase comes from the first space's ROOM_PHASE parameter, so the new zone
                    // shares that space's phase and level.
                    elementId = space.get_Parameter(BuiltInParameter.ROOM_PHASE).AsElementId();

                    var phase = ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, elementId) as Autodesk.Revit.DB.Phase;
                    var zone = commandData.Application.ActiveUIDocument.Document.Create.NewZone(space.Level, phase);
                    zone.Name = newZoneName;

                    // When the name is already listed, the new zone is still created and receives
                    // the spaces, but the list keeps only the existing entry.
                    if (!zones.Any(x => x.Name == newZoneName))
                    {
                        zones.Add(zone);
                    }

                    ChangeSpaceZone(zone, ref zones, dgElements, commandData);
                }
            }
        }

    }
}
