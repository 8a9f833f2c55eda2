using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Assemblies
{
    public static class FailureHandlingUtilities
    {
        /// <summary>
        /// Hands the transaction's failures to the given preprocessor and clears them after a
        /// rollback, as the single-assembly paths of AssemblyCreator do inline.
        /// </summary>
        public static void SetFailureHandling(ref Transaction transaction, IFailuresPreprocessor failuresPreprocessor)
        {
            FailureHandlingOptions failOps = transaction.GetFailureHandlingOptions();
            failOps.SetFailuresPreprocessor(failuresPreprocessor);
            failOps.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(failOps);
        }
    }
}
