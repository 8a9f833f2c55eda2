// Stand-in for the host's API (Revit), written from the add-in's calls: add-in ids and the dynamic model update registry (updaters, their triggers, and running them after a committed transaction).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        private readonly Guid _guid;

        public AddInId(Guid val)
        {
            _guid = val;
        }

        public Guid GetGUID()
        {
            return _guid;
        }
    }

    public class UpdaterId
    {
        private readonly AddInId _addInId;
        private readonly Guid _guid;

        public UpdaterId(AddInId addInId, Guid guid)
        {
            _addInId = addInId;
            _guid = guid;
        }

        public AddInId GetAddInId()
        {
            return _addInId;
        }

        public Guid GetGUID()
        {
            return _guid;
        }

        public override bool Equals(object obj)
        {
            UpdaterId other = obj as UpdaterId;
            return other != null && other._guid == _guid;
        }

        public override int GetHashCode()
        {
            return _guid.GetHashCode();
        }
    }

    /// <summary>Revit's own numbers, in the order its updaters run.</summary>
    public enum ChangePriority
    {
        GridsLevelsReferencePlanes = 0,
        Massing = 1,
        FloorsRoofsStructuralWalls = 2,
        Structure = 3,
        InteriorWalls = 4,
        DoorsOpeningsWindows = 5,
        MEPFixtures = 6,
        RoomsSpacesZones = 7,
        MEPCalculations = 8,
        FreeStandingComponents = 9,
        Rebar = 11,
        MEPAccessoriesFittingsSegmentsWires = 12,
        MEPSystem = 13,
        Views = 14,
        DetailComponents = 15,
        Annotations = 16
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    /// <summary>
    /// A kind of change an updater listens to.
    /// </summary>
    public class ChangeType
    {
        [Flags]
        private enum Kinds
        {
            Addition = 1,
            Deletion = 2,
            Geometry = 4,
            Any = Addition | Deletion | Geometry
        }

        internal static readonly ChangeType Any = new ChangeType(Kinds.Any);
        internal static readonly ChangeType ElementAddition = new ChangeType(Kinds.Addition);
        internal static readonly ChangeType ElementDeletion = new ChangeType(Kinds.Deletion);
        internal static readonly ChangeType Geometry = new ChangeType(Kinds.Geometry);

        private readonly Kinds _kinds;

        private ChangeType(Kinds kinds)
        {
            _kinds = kinds;
        }

        public static ChangeType ConcatenateChangeTypes(ChangeType type1, ChangeType type2)
        {
            return new ChangeType(type1._kinds | type2._kinds);
        }

        internal bool Overlaps(ChangeType other)
        {
            return (_kinds & other._kinds) != 0;
        }
    }

    public class UpdaterData
    {
        private readonly Document _document;
        private readonly List<ElementId> _added;
        private readonly List<ElementId> _modified;
        private readonly List<ElementId> _deleted;

        internal UpdaterData(Document document, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted)
        {
            _document = document;
            _added = added;
            _modified = modified;
            _deleted = deleted;
        }

        public Document GetDocument()
        {
            return _document;
        }

        public ICollection<ElementId> GetAddedElementIds()
        {
            return new List<ElementId>(_added);
        }

        public ICollection<ElementId> GetModifiedElementIds()
        {
            return new List<ElementId>(_modified);
        }

        public ICollection<ElementId> GetDeletedElementIds()
        {
            return new List<ElementId>(_deleted);
        }

        public bool IsChangeTriggered(ElementId id, ChangeType type)
        {
            // Every modification counts as a geometry change here, so an id in the modified list
            // matches any type that includes Geometry; Revit tells geometry changes apart from
            // parameter and other changes.
            return (_added.Contains(id) && type.Overlaps(ChangeType.ElementAddition))
                || (_modified.Contains(id) && type.Overlaps(ChangeType.Geometry))
                || (_deleted.Contains(id) && type.Overlaps(ChangeType.ElementDeletion));
        }
    }

    public static class UpdaterRegistry
    {
        private class Trigger
        {
            public Document Document;
            public ElementFilter Filter;
            public ICollection<ElementId> ElementIds;
            public ChangeType ChangeType;

            /// <summary>
            /// A deleted element can no longer be filtered: a filter trigger takes every deletion.
            /// </summary>
            public bool Matches(Document document, ElementId id, bool deleted)
            {
                if (Document != null && Document != document)
                    return false;
                if (ElementIds != null)
                    return ElementIds.Contains(id);
                if (deleted)
                    return true;
                Element element = document.GetElement(id);
                return element != null && Filter.PassesFilter(element);
            }
        }

        private class Registration
        {
            public IUpdater Updater;
            public readonly List<Trigger> Triggers = new List<Trigger>();
        }

        private static readonly List<Registration> _registrations = new List<Registration>();
        private static bool _running;

        public static void RegisterUpdater(IUpdater updater)
        {
            RegisterUpdater(updater, false);
        }

        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            // isOptional is ignored here; in Revit it decides whether a document the updater
            // changed warns about the missing updater when it is opened without it.
            if (IsUpdaterRegistered(updater.GetUpdaterId()))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater \"" + updater.GetUpdaterName() + "\" is registered already.");
            _registrations.Add(new Registration { Updater = updater });
        }

        public static bool IsUpdaterRegistered(UpdaterId id)
        {
            return Find(id) != null;
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            Registration registration = Find(id);
            if (registration != null)
                _registrations.Remove(registration);
        }

        public static void AddTrigger(UpdaterId id, ElementFilter elementFilter, ChangeType changeType)
        {
            Add(id, new Trigger { Filter = elementFilter, ChangeType = changeType });
        }

        public static void AddTrigger(UpdaterId id, Document document, ElementFilter elementFilter, ChangeType changeType)
        {
            Add(id, new Trigger { Document = document, Filter = elementFilter, ChangeType = changeType });
        }

        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elementIds, ChangeType changeType)
        {
            Add(id, new Trigger { Document = document, ElementIds = new List<ElementId>(elementIds), ChangeType = changeType });
        }

        /// <summary>
        /// Called by a committed transaction with what it changed: each updater whose triggers match
        /// runs once, in the order of its priority. Changes the updaters make start no updaters again.
        /// </summary>
        internal static void OnCommitted(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            // Here the updaters run after the transaction has committed; Revit runs them inside
            // the transaction just before it commits, so their changes become part of that
            // transaction.
            if (_running)
                return;
            _running = true;
            try
            {
                List<Registration> registrations = new List<Registration>(_registrations);
                registrations.Sort((a, b) => a.Updater.GetChangePriority().CompareTo(b.Updater.GetChangePriority()));
                foreach (Registration registration in registrations)
                {
                    List<ElementId> addedHere = Matching(registration, document, added, ChangeType.ElementAddition, false);
                    List<ElementId> modifiedHere = Matching(registration, document, modified, ChangeType.Geometry, false);
                    List<ElementId> deletedHere = Matching(registration, document, deleted, ChangeType.ElementDeletion, true);
                    if (addedHere.Count + modifiedHere.Count + deletedHere.Count == 0)
                        continue;
                    try
                    {
                        registration.Updater.Execute(new UpdaterData(document, addedHere, modifiedHere, deletedHere));
                    }
                    catch (Exception ex)
                    {
                        // Revit reports an exception thrown by an updater to the user as a
                        // failure; here it is only written to the console, and the remaining
                        // updaters still run.
                        Console.Out.WriteLine("Updater \"" + registration.Updater.GetUpdaterName() + "\" failed: " + ex.Message);
                    }
                }
            }
            finally
            {
                _running = false;
            }
        }

        /// <summary>
        /// A new session starts with no updaters.
        /// </summary>
        internal static void Clear()
        {
            _registrations.Clear();
        }

        private static List<ElementId> Matching(Registration registration, Document document, ICollection<ElementId> ids, ChangeType changeType, bool deleted)
        {
            List<ElementId> result = new List<ElementId>();
            if (ids == null)
                return result;
            foreach (ElementId id in ids)
                if (registration.Triggers.Exists(t => t.ChangeType.Overlaps(changeType) && t.Matches(document, id, deleted)))
                    result.Add(id);
            return result;
        }

        private static void Add(UpdaterId id, Trigger trigger)
        {
            Registration registration = Find(id);
            if (registration == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("No updater is registered with this id.");
            registration.Triggers.Add(trigger);
        }

        private static Registration Find(UpdaterId id)
        {
            return _registrations.Find(r => r.Updater.GetUpdaterId().Equals(id));
        }
    }
}
