/*
 * Failure preprocessor that rolls back the whole transaction when any failure message is an
 * unspecified general error with Error severity. In every other case, including no failures, it
 * returns Continue and leaves the messages to Revit's normal handling.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;


namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{
    class IfcInsertElementsFailuresPreprocessor : IFailuresPreprocessor
    {

         public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
         {
             //I. Retrieved failures associated with the API transaction
             List<FailureResolutionType> failResTypes = new List<FailureResolutionType>();
             IList<FailureMessageAccessor> failList = new List<FailureMessageAccessor>();

             // Inquire list of fail messages
             failList = failuresAccessor.GetFailureMessages();

             String transactionName = failuresAccessor.GetTransactionName();

             // Returns on the first matching failure, so later messages are not examined.
             foreach (FailureMessageAccessor failure in failList)
             {
                 FailureDefinitionId failID = failure.GetFailureDefinitionId();

                 // Both the definition id and Error severity must match; a warning with the same
                 // id does not trigger a rollback.
                 if (failID == BuiltInFailures.GeneralFailures.UnspecifiedError && failure.GetSeverity() == FailureSeverity.Error)
                 {

                     return FailureProcessingResult.ProceedWithRollBack;
                 }

             }

             return FailureProcessingResult.Continue;
         }

    }


}
