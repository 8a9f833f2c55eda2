// Stand-in for the host's API (Revit), written from the add-in's calls: Transaction, SubTransaction and TransactionGroup over the document's change journal (commit keeps, roll back undoes), and failure handling.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    /// <summary>What the open scopes of a document share: one Transaction at a time, nested sub-transactions, groups around transactions.</summary>
    public abstract class TransactionBase : IDisposable
    {
        private int _mark;

        internal TransactionBase(Document document, string name)
        {
            if (document == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("document");
            if (document.IsLinkedDocument)
                throw new Autodesk.Revit.Exceptions.ArgumentException("Document is a linked file. Transactions can only be used in primary documents (projects or families.)");
            Document = document;
            Name = name ?? "";
            Status = TransactionStatus.Uninitialized;
        }

        internal Document Document { get; private set; }

        internal string Name { get; set; }

        internal TransactionStatus Status { get; set; }

        public TransactionStatus GetStatus() { return Status; }

        public bool HasStarted() { return Status == TransactionStatus.Started || Status == TransactionStatus.Pending; }

        public bool HasEnded() { return Status == TransactionStatus.Committed || Status == TransactionStatus.RolledBack; }

        public bool IsValidObject { get { return true; } }

        internal TransactionStatus Begin()
        {
            if (Status == TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            _mark = Document.JournalMark;
            Document.OpenScopes++;
            Status = TransactionStatus.Started;
            return Status;
        }

        private void RequireStarted()
        {
            if (Status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
        }

        /// <summary>Keeps the changes; the outermost scope runs the updaters and writes them to the change log.</summary>
        internal TransactionStatus End()
        {
            RequireStarted();
            if (Document.OpenScopes == 1) Document.CommitJournal();
            Document.OpenScopes--;
            Status = TransactionStatus.Committed;
            return Status;
        }

        internal TransactionStatus Undo()
        {
            RequireStarted();
            Document.UndoTo(_mark);
            Document.OpenScopes--;
            Status = TransactionStatus.RolledBack;
            return Status;
        }

        internal int Mark { get { return _mark; } }

        /// <summary>A scope left open is rolled back, as Revit does.</summary>
        public void Dispose()
        {
            if (Status == TransactionStatus.Started) Undo();
        }
    }

    public class Transaction : TransactionBase
    {
        private FailureHandlingOptions _failureOptions = new FailureHandlingOptions();

        public Transaction(Document document) : base(document, "") { }

        public Transaction(Document document, string name) : base(document, name) { }

        public string GetName() { return Name; }

        public void SetName(string name) { Name = name ?? ""; }

        public TransactionStatus Start() { return Begin(); }

        public TransactionStatus Start(string name)
        {
            Name = name ?? "";
            return Begin();
        }

        public FailureHandlingOptions GetFailureHandlingOptions() { return _failureOptions; }

        public void SetFailureHandlingOptions(FailureHandlingOptions options) { _failureOptions = options ?? new FailureHandlingOptions(); }

        /// <summary>Hands the failures posted inside to the preprocessor; rolls back when it asks to or when an error is left unresolved.</summary>
        public TransactionStatus Commit()
        {
            if (Status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            List<FailureMessageAccessor> failures = Document.TakeFailures();
            if (failures.Count > 0)
            {
                FailuresAccessor accessor = new FailuresAccessor(Name, failures);
                FailureProcessingResult result = FailureProcessingResult.Continue;
                if (_failureOptions.Preprocessor != null) result = _failureOptions.Preprocessor.PreprocessFailures(accessor);
                foreach (FailureMessageAccessor f in accessor.Remaining)
                    Console.Out.WriteLine("[" + f.GetSeverity() + "] " + f.GetDescriptionText());
                if (result == FailureProcessingResult.ProceedWithRollBack
                    || accessor.Remaining.Any(f => f.GetSeverity() == FailureSeverity.Error))
                    return Undo();
            }
            return End();
        }

        public TransactionStatus RollBack() { return Undo(); }
    }

    public class SubTransaction : TransactionBase
    {
        public SubTransaction(Document document) : base(document, "") { }

        public TransactionStatus Start() { return Begin(); }

        public TransactionStatus Commit() { return End(); }

        public TransactionStatus RollBack() { return Undo(); }
    }

    public class TransactionGroup : TransactionBase
    {
        public TransactionGroup(Document document) : base(document, "") { }

        public TransactionGroup(Document document, string name) : base(document, name) { }

        public string GetName() { return Name; }

        public void SetName(string name) { Name = name ?? ""; }

        public TransactionStatus Start() { return Begin(); }

        public TransactionStatus Start(string name)
        {
            Name = name ?? "";
            return Begin();
        }

        public TransactionStatus Commit() { return End(); }

        /// <summary>Merges the group's transactions into one and keeps them.</summary>
        public TransactionStatus Assimilate() { return End(); }

        public TransactionStatus RollBack() { return Undo(); }
    }

    // ---- failures ----

    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }

    public enum FailureResolutionType { Invalid, Default, MoveElements, DeleteElements, SetValue, DetachElements, FixElements, UnlockConstraints, SkipElements, SaveDocument, QuitEditMode, CreateElements }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureDefinitionId : IEquatable<FailureDefinitionId>
    {
        public FailureDefinitionId(Guid guid) { Guid = guid; }

        public Guid Guid { get; private set; }

        public bool Equals(FailureDefinitionId other) { return !ReferenceEquals(other, null) && other.Guid == Guid; }
        public override bool Equals(object obj) { return Equals(obj as FailureDefinitionId); }
        public override int GetHashCode() { return Guid.GetHashCode(); }

        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) { return !(a == b); }
    }

    /// <summary>The failures the stand-in can post, by kind.</summary>
    public static class BuiltInFailures
    {
        public static class GeneralFailures
        {
            public static FailureDefinitionId UnspecifiedError { get { return new FailureDefinitionId(new Guid("9a3d1e40-0000-4000-8000-000000000001")); } }
            public static FailureDefinitionId UnspecifiedWarning { get { return new FailureDefinitionId(new Guid("9a3d1e40-0000-4000-8000-000000000002")); } }
        }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }

        internal bool ClearAfterRollback { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }

        public IFailuresPreprocessor GetFailuresPreprocessor() { return Preprocessor; }

        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) { ClearAfterRollback = clearAfterRollback; return this; }

        public bool GetClearAfterRollback() { return ClearAfterRollback; }

        public FailureHandlingOptions SetForcedModalHandling(bool forcedModal) { return this; }

        public FailureHandlingOptions SetDelayedMiniWarnings(bool delayed) { return this; }
    }

    public class FailureMessageAccessor
    {
        private readonly FailureDefinitionId _id;
        private readonly FailureSeverity _severity;
        private readonly string _description;
        private readonly List<ElementId> _elementIds;

        internal FailureMessageAccessor(FailureDefinitionId id, FailureSeverity severity, string description, IEnumerable<ElementId> elementIds)
        {
            _id = id;
            _severity = severity;
            _description = description ?? "";
            _elementIds = elementIds == null ? new List<ElementId>() : elementIds.ToList();
        }

        public FailureDefinitionId GetFailureDefinitionId() { return _id; }

        public FailureSeverity GetSeverity() { return _severity; }

        public string GetDescriptionText() { return _description; }

        public ICollection<ElementId> GetFailingElementIds() { return _elementIds.ToList(); }
    }

    public class FailuresAccessor
    {
        private readonly string _transactionName;

        internal FailuresAccessor(string transactionName, List<FailureMessageAccessor> failures)
        {
            _transactionName = transactionName;
            Remaining = failures;
        }

        internal List<FailureMessageAccessor> Remaining { get; private set; }

        public IList<FailureMessageAccessor> GetFailureMessages() { return Remaining.ToList(); }

        public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity severity) { return Remaining.Where(f => f.GetSeverity() == severity).ToList(); }

        public string GetTransactionName() { return _transactionName; }

        public FailureSeverity GetSeverity() { return Remaining.Count == 0 ? FailureSeverity.None : Remaining.Max(f => f.GetSeverity()); }

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() == FailureSeverity.Warning) Remaining.Remove(failure);
        }

        public void DeleteAllWarnings() { Remaining.RemoveAll(f => f.GetSeverity() == FailureSeverity.Warning); }
    }

    public partial class Document
    {
        private readonly List<FailureMessageAccessor> _failures = new List<FailureMessageAccessor>();

        /// <summary>Posts a failure to the open transaction (kinds post what Revit would warn or fail with).</summary>
        internal void PostFailure(FailureDefinitionId id, FailureSeverity severity, string description, IEnumerable<ElementId> elementIds)
        {
            _failures.Add(new FailureMessageAccessor(id, severity, description, elementIds));
        }

        internal List<FailureMessageAccessor> TakeFailures()
        {
            List<FailureMessageAccessor> taken = _failures.ToList();
            _failures.Clear();
            return taken;
        }
    }
}
