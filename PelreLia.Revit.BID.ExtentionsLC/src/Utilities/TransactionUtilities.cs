/*
 * Wraps Revit transaction calls so that failures are logged instead of thrown. Start returns null
 * on failure, GetStatus returns Error, and Commit acts only on a started transaction, rolling it
 * back if the commit fails.
 */
using System;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
	public class TransactionUtilities
	{
		public static void RollBack(Transaction transaction)
		{
			try
			{
				transaction .RollBack();
			}
			catch (System.Exception e)
			{
				DebugUtilities.WriteLine("  RollBack(Transaction transaction)  ", e);
			}
		}

		public static void Commit(Transaction transaction)
		{
			try
			{
				// Null or not-started transactions are silently ignored.
				if (transaction != null && transaction.GetStatus() == TransactionStatus.Started)
				{
					transaction.Commit();
				}
			}
			catch (System.Exception e)
			{
				// A failed commit is rolled back before logging; RollBack itself swallows any
				// further error.
				RollBack(transaction);
				DebugUtilities.WriteLine("  Commit(Transaction transaction)  ", e);
			}
		}

		public static Transaction Start(Document document, string name)
		{
			try
			{
				Transaction transaction = new Transaction(document, name);

				transaction.Start();

				return transaction;
			}
			catch (System.Exception e)
			{
				DebugUtilities.WriteLine(" Start(Document document, string name)    ", e);
			}

			return null;

		}

		public static TransactionStatus GetStatus(Transaction transaction)
		{
			try
			{
				return transaction.GetStatus();
			}
			catch (System.Exception e)
			{
				DebugUtilities.WriteLine(" GetStatus(Transaction transaction)  ", e);
			}

			// Returned when the status cannot be read, for example for a null transaction.
			return TransactionStatus.Error;

		}
	}
}
