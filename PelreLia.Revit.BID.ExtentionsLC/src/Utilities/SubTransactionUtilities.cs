using System;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
	/// <summary>
	/// The sub-transaction counterpart of TransactionUtilities: a part of an open transaction
	/// that can be undone alone. Errors are logged, not raised.
	/// </summary>
	public class SubTransactionUtilities
	{
		public static void RollBack(SubTransaction subTransaction)
		{
			try
			{
				if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
				{
					subTransaction.RollBack();
				}
			}
			catch (System.Exception e)
			{
				DebugUtilities.WriteLine("  RollBack(SubTransaction subTransaction)  ", e);
			}
		}

		/// <summary>
		/// Commits only a started sub-transaction; if the commit throws, it is rolled back.
		/// </summary>
		public static void Commit(SubTransaction subTransaction)
		{
			try
			{
				if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
				{
					subTransaction.Commit();
				}
			}
			catch (System.Exception e)
			{
				RollBack(subTransaction);
				DebugUtilities.WriteLine("  Commit(SubTransaction subTransaction)  ", e);
			}
		}

		/// <summary>
		/// Returns null when the sub-transaction cannot be started (no transaction is open).
		/// </summary>
		public static SubTransaction Start(Document document)
		{
			try
			{
				SubTransaction subTransaction = new SubTransaction(document);
				subTransaction.Start();
				return subTransaction;
			}
			catch (System.Exception e)
			{
				DebugUtilities.WriteLine(" Start(Document document)  ", e);
			}

			return null;
		}
	}
}
