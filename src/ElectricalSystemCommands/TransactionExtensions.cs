/*
 * Commits a transaction with a failure preprocessor that removes all warnings before Revit shows
 * them. Warnings therefore neither prompt the user nor block the commit. Errors are not deleted
 * and still reach Revit's normal failure handling.
 */
using Autodesk.Revit.DB;

namespace ElectricalSystemCommands
{
    internal static class TransactionExtensions
    {
        public static void CommitSuppressingWarnings(this Transaction transaction)
        {
            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(new TransactionExtensions.FailureWarningSuppressor());
            transaction.SetFailureHandlingOptions(options);
            transaction.Commit(options);
        }
        public class FailureWarningSuppressor : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                System.Collections.Generic.IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();
                if (failureMessages.Count == 0)
                {
                    return FailureProcessingResult.Continue;
                }
                foreach (FailureMessageAccessor failureMessage in failureMessages)
                {
                    // DeleteAllWarnings clears every warning in one call, while messages with
                    // error severity stay in place.
                    failuresAccessor.DeleteAllWarnings();
                }
                return FailureProcessingResult.Continue;
            }
        }
    }
}
