/*
 * Stand-in for Revit's transactions (Autodesk.Revit.DB), not Revit itself. A document takes one
 * started transaction at a time; Commit runs the failures preprocessor and raises DocumentChanged
 * with what the transaction added, changed and deleted. There is no undo: a transaction that is
 * rolled back or disposed uncommitted leaves its changes in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, WaitForUserInput, ProceedWithRollBack }

    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        internal FailureSeverity Severity { get; set; }
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;
        internal FailuresAccessor(List<FailureMessageAccessor> messages) { this.messages = messages; }
        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();
        public void DeleteAllWarnings() => messages.RemoveAll(m => m.Severity == FailureSeverity.Warning);
    }

    public class FailureHandlingOptions
    {
        private IFailuresPreprocessor preprocessor;
        internal FailureHandlingOptions() { }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor failuresPreprocessor)
        {
            preprocessor = failuresPreprocessor;
            return this;
        }
        public IFailuresPreprocessor GetFailuresPreprocessor() => preprocessor;
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private FailureHandlingOptions options = new FailureHandlingOptions();
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document) { this.document = document; }

        public FailureHandlingOptions GetFailureHandlingOptions() => options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) { this.options = options; }

        public TransactionStatus Start(string name)
        {
            this.name = name;
            return Start();
        }

        /// <summary>
        /// Start takes no name here, and the name given to Start(string) is never checked; Revit
        /// throws when a transaction starts without a valid name.
        /// </summary>
        public TransactionStatus Start()
        {
            if (document.OpenTransaction != null) throw new InvalidOperationException("The document has a transaction started already.");
            if (status != TransactionStatus.Uninitialized) throw new InvalidOperationException("The transaction has been started already.");
            document.OpenTransaction = this;
            document.Added.Clear();
            document.Modified.Clear();
            document.Deleted.Clear();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => Commit(options);

        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            // The stand-in posts no failures, so the preprocessor always sees an empty list.
            var preprocessor = options?.GetFailuresPreprocessor();
            if (preprocessor?.PreprocessFailures(new FailuresAccessor(new List<FailureMessageAccessor>())) == FailureProcessingResult.ProceedWithRollBack)
                return RollBack();
            document.OpenTransaction = null;
            status = TransactionStatus.Committed;
            if (document.Added.Any() || document.Modified.Any() || document.Deleted.Any())
                document.Application.OnDocumentChanged(new DocumentChangedEventArgs(document));
            return status;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            document.OpenTransaction = null;
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document) { this.document = document; }

        public string Name { get; private set; }

        public TransactionStatus Start(string name)
        {
            if (document.OpenTransaction != null) throw new InvalidOperationException("A group cannot start inside a transaction.");
            if (status != TransactionStatus.Uninitialized) throw new InvalidOperationException("The group has been started already.");
            Name = name;
            document.OpenGroup = this;
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// Merges the group's transactions into one; with no undo here, that only closes the group.
        /// </summary>
        public TransactionStatus Assimilate() => Close(TransactionStatus.Committed);
        public TransactionStatus RollBack() => Close(TransactionStatus.RolledBack);

        private TransactionStatus Close(TransactionStatus closed)
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The group has not been started.");
            if (document.OpenTransaction != null) throw new InvalidOperationException("A transaction of the group is still open.");
            document.OpenGroup = null;
            return status = closed;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.OpenTransaction == null) RollBack();
        }
    }
}
