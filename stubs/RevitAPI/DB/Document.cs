// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): the document, its element table,
// transactions and transaction groups with a journal that rollback undoes.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using Autodesk.Revit.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        internal readonly SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
        readonly List<Action> journal = new List<Action>();
        readonly Stack<int> groupMarks = new Stack<int>();
        internal Transaction activeTransaction;
        internal readonly List<FailureMessage> warnings = new List<FailureMessage>();
        long nextId = 100000;

        internal Document(Application application, string title, bool isFamilyDocument)
        {
            Application = application;
            Title = title;
            IsFamilyDocument = isFamilyDocument;
            ParameterBindings.Document = this;
        }

        public Application Application { get; }
        public string Title { get; internal set; }
        public string PathName { get; internal set; } = "";
        public bool IsFamilyDocument { get; }
        public bool IsModifiable => activeTransaction != null;
        /// <summary>
        /// Always false here, while Revit reports true for a document opened read-only.
        /// </summary>
        public bool IsReadOnly => false;
        public Settings Settings { get; } = new Settings();
        public View ActiveView => GetElement(activeViewId) as View;
        internal ElementId activeViewId = ElementId.InvalidElementId;

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.Value, out var e) ? e : null;

        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            RequireModifiable();
            var element = GetElement(elementId) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element does not exist in the document.");
            var deleted = new List<ElementId> { elementId };
            // Only elements whose type is the deleted element follow it here; Revit also deletes
            // other dependents, such as elements hosted by it.
            foreach (var dependent in elements.Values.Where(e => e.GetTypeId() == elementId).ToList())
                deleted.AddRange(Delete(dependent.Id));
            elements.Remove(elementId.Value);
            Journal(() => elements[elementId.Value] = element);
            return deleted;
        }

        /// <summary>
        /// Only checks for an open transaction and recomputes nothing, unlike Revit, which updates
        /// the model's geometry and parameters.
        /// </summary>
        public void Regenerate() => RequireModifiable();

        public IList<FailureMessage> GetWarnings() => warnings.ToList();

        public void PostFailure(FailureMessage message)
        {
            RequireModifiable();
            activeTransaction.posted.Add(message);
        }

        /// <summary>
        /// saveModified is ignored and nothing is saved, while Revit saves the changes first when
        /// it is true.
        /// </summary>
        public bool Close(bool saveModified) { Application.documents.Remove(this); return true; }

        public void Dispose() { }

        /// <summary>Adds a new element; the journal removes it again on rollback.</summary>
        internal T AddElement<T>(T element) where T : Element
        {
            RequireModifiable();
            return AddElementUnjournaled(element, true);
        }

        /// <summary>Adds an element as the template or the host does, outside any transaction.</summary>
        internal T AddElementUnjournaled<T>(T element, bool journal = false) where T : Element
        {
            long id = nextId++;
            element.Document = this;
            element.Id = new ElementId(id);
            elements[id] = element;
            if (journal) Journal(() => elements.Remove(id));
            return element;
        }

        internal void RequireModifiable()
        {
            if (!IsModifiable) throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException();
        }

        internal void Journal(Action undo) => journal.Add(undo);

        internal int JournalMark => journal.Count;

        internal void UndoTo(int mark)
        {
            for (int i = journal.Count - 1; i >= mark; i--) journal[i]();
            journal.RemoveRange(mark, journal.Count - mark);
        }

        internal void EndOfChanges()
        {
            if (groupMarks.Count == 0) journal.Clear();
        }

        internal void PushGroup() => groupMarks.Push(journal.Count);

        internal int PopGroup() => groupMarks.Pop();
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public class Transaction : IDisposable
    {
        readonly Document document;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        FailureHandlingOptions options = new FailureHandlingOptions();
        internal readonly List<FailureMessage> posted = new List<FailureMessage>();

        public Transaction(Document document, string name) { this.document = document; Name = name; }
        public Transaction(Document document) : this(document, "") { }

        public string Name { get; set; }
        public string GetName() => Name;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public FailureHandlingOptions GetFailureHandlingOptions() => options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => this.options = options;

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            if (document.activeTransaction != null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet.");
            document.activeTransaction = this;
            mark = document.JournalMark;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Start(string name) { Name = name; return Start(); }

        public TransactionStatus Commit()
        {
            RequireStarted();
            // The preprocessor's result is ignored and no failure is resolved, so unlike Revit a
            // ProceedWithRollBack answer or a posted error still ends in a commit.
            if (posted.Count > 0 && options.Preprocessor != null)
            {
                var accessor = new FailuresAccessor(posted);
                options.Preprocessor.PreprocessFailures(accessor);
            }
            foreach (var warning in posted)
            {
                document.warnings.Add(warning);
                Console.WriteLine("[Warning] " + warning.GetDescriptionText());
            }
            int count = posted.Count;
            if (count > 0) document.Journal(() => document.warnings.RemoveRange(document.warnings.Count - count, count));
            document.activeTransaction = null;
            document.EndOfChanges();
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            RequireStarted();
            document.UndoTo(mark);
            document.activeTransaction = null;
            document.EndOfChanges();
            return status = TransactionStatus.RolledBack;
        }

        void RequireStarted()
        {
            if (status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started or has already ended.");
        }

        /// <summary>
        /// Always true here, also after Dispose, unlike Revit.
        /// </summary>
        public bool IsValidObject => true;

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class TransactionGroup : IDisposable
    {
        readonly Document document;
        TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document, string name) { this.document = document; Name = name; }
        public TransactionGroup(Document document) : this(document, "") { }

        public string Name { get; set; }
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has already been started.");
            if (document.activeTransaction != null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction group cannot be started while a transaction is open.");
            document.PushGroup();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => End(TransactionStatus.Committed);

        /// <summary>
        /// Does just what Commit does, as this stub keeps no undo history; in Revit Assimilate
        /// merges the group's transactions into one undo entry.
        /// </summary>
        public TransactionStatus Assimilate() => End(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            RequireStarted();
            document.UndoTo(document.PopGroup());
            document.EndOfChanges();
            return status = TransactionStatus.RolledBack;
        }

        TransactionStatus End(TransactionStatus result)
        {
            RequireStarted();
            document.PopGroup();
            document.EndOfChanges();
            return status = result;
        }

        void RequireStarted()
        {
            if (status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has not been started or has already ended.");
            if (document.activeTransaction != null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction group cannot be closed while a transaction is open.");
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.activeTransaction == null) RollBack();
        }
    }

    // ---- failure handling ----

    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }

    }

    public class FailureMessage
    {
        readonly string description;

        public FailureMessage(string description, FailureSeverity severity = FailureSeverity.Warning)
        {
            this.description = description;
            Severity = severity;
        }

        public FailureSeverity Severity { get; }
        public string GetDescriptionText() => description;
        public FailureSeverity GetSeverity() => Severity;
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(FailureMessage message) { Message = message; }
        internal FailureMessage Message { get; }
        public FailureSeverity GetSeverity() => Message.Severity;
        public string GetDescriptionText() => Message.GetDescriptionText();
    }

    public class FailuresAccessor
    {
        readonly List<FailureMessage> posted;

        internal FailuresAccessor(List<FailureMessage> posted)
        {
            this.posted = posted;
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => posted.Select(m => new FailureMessageAccessor(m)).ToList();

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
                throw new Autodesk.Revit.Exceptions.ArgumentException("Only warnings can be deleted.");
            posted.Remove(failure.Message);
        }

    }
}
