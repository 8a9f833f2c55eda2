/*
 * Holds one shared Revit Transaction in static state so that different parts of the code can
 * start, commit and roll it back without passing it around. Transaction must be assigned before
 * any call. Each method does nothing while it is null and swallows any exception, so a failed
 * start, commit or rollback gives the caller no signal.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements
{
    public static class GlobalTransaction
    {
        public static FailureHandlingOptions FailOpt { get; set; }
        static Transaction _transaction;

        public static Transaction Transaction { get { return _transaction; } set { _transaction = value; } }

        public static void StartTransaction()
        {
            if (_transaction != null)
            {
                try
                {
                    _transaction.Start();
                }
                catch
                {
                    ;
                }
            }
        }

        public static void CommitTransaction()
        {
            if (_transaction != null)
            {
                try
                {
                    // Committing immediately restarts the same transaction, so work after this
                    // call stays inside an open transaction.
                    _transaction.Commit();
                    _transaction.Start();
                }
                catch { }
            }
        }

        public static void CommitTransactionWallPlus()
        {
            if (_transaction != null)
            {
                try
                {
                    _transaction.Commit();
                    _transaction.Start();
                    // Unlike CommitTransaction, this method reapplies the failure handling options
                    // after the restart, when FailOpt is set.
                    if (FailOpt != null)
                    {
                        _transaction.SetFailureHandlingOptions(FailOpt);
                    }
                }
                catch
                {
                }
            }
        }

        public static void RollBackTransaction()
        {
            if (_transaction != null)
            {
                try
                {
                    // Unlike the commit methods, this does not restart the transaction after
                    // rolling back.
                    _transaction.RollBack();
                }
                catch { }
            }
        }
    }
}
