namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.AutoClick
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Configuration;
    using PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Enums;
    using PelreLia.Revit.BID.ExtentionsLC.Common;

    /// <summary>
    /// Lets the user click wall ends one after another; each click lengthens, shortens or reverses
    /// the clicked end (the end nearer the clicked point). Esc ends the run. With walls selected,
    /// only those walls can be clicked.
    /// </summary>
    public class AutoJoinUnjoinManager
    {
        private enum ClickAction { Lengthen, Shorten, Reverse }

        private ExternalCommandData _commandData;
        private List<Wall> _selectedWalls;

        public AutoJoinUnjoinManager(ExternalCommandData commandData, List<Wall> selectedWalls)
        {
            _commandData = commandData;
            _selectedWalls = selectedWalls;
        }

        public void StartLengthen()
        {
            Start(ClickAction.Lengthen);
        }

        public void StartShorten()
        {
            Start(ClickAction.Shorten);
        }

        public void StartReverse()
        {
            Start(ClickAction.Reverse);
        }

        private void Start(ClickAction action)
        {
            UIDocument uidoc = _commandData.Application.ActiveUIDocument;
            ISelectionFilter filter;
            // A null or empty wall list falls back to a filter that accepts any element in the
            // Walls category.
            if (_selectedWalls != null && _selectedWalls.Count > 0)
                filter = new SelectionFilter.PredefinedElementFilter(_selectedWalls.ConvertAll(w => (Element)w));
            else
                filter = new SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls });

            WallJoinsManager manager = new WallJoinsManager(_commandData);
            // The gap is read once per run, so a configuration change made during the run takes
            // effect only on the next run.
            double gap = WallJoinsConfiguration.GetConfiguration().GapDistanceInFeet;

            // The loop has no other exit: only OperationCanceledException from PickObject (Esc)
            // ends it, and any other exception leaves the method.
            while (true)
            {
                Reference reference;
                try
                {
                    reference = uidoc.Selection.PickObject(ObjectType.Element, filter, Ac.Mui.Localization.GetString("messageClickWallEnd"));
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    return;
                }

                Wall wall = WallUtilities.GetWall(reference.ElementId, uidoc.Document);
                // A pick that is not a wall, or that has no global point, is ignored and the user
                // is asked to pick again.
                if (wall == null || reference.GlobalPoint == null)
                    continue;

                // The end is chosen by the clicked point. The same click position can give a
                // different end after the wall has moved.
                WallEndType endType = WallUtilities.GetWallEndFromClickedPoint(wall, reference.GlobalPoint);
                switch (action)
                {
                    case ClickAction.Lengthen:
                        manager.ClickOnWallLengthen(wall, endType, gap);
                        break;
                    case ClickAction.Shorten:
                        manager.ClickOnWallShorthen(wall, endType, gap);
                        break;
                    case ClickAction.Reverse:
                        // Unlike the other two, the reverse path opens no transaction of its own.
                        Transaction tr = new Transaction(uidoc.Document, "Reverse wall end");
                        tr.Start();
                        try
                        {
                            manager.ClickOnWallReverse(wall, endType);
                            tr.Commit();
                        }
                        catch
                        {
                            // A failure undoes only this click's changes. The error is dropped and
                            // picking goes on.
                            tr.RollBack();
                        }
                        break;
                }
            }
        }
    }
}
