/*
 * Writes a double into a named parameter of a family instance, wrapping the write in a
 * GlobalTransaction start and commit. Conversion goes through MyUnit. A missing parameter is
 * skipped, and any exception is logged and swallowed, so the commit still runs. With a null
 * instance, the transaction is still opened and committed.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using ElementType = Autodesk.Revit.DB.ElementType;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements
{
    public class ParameterSetter
    {
        public ParameterSetter()
        {

        }
        /// <summary>
        /// Pass useTransaction false when the caller already manages GlobalTransaction around
        /// several writes.
        /// </summary>
        public static void WriteDoubleParameterToFamilyInstance(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue, bool useTransaction = true)
        {
            if (useTransaction)
                GlobalTransaction.StartTransaction();

            if (_fi != null)
            {
                try
                {
                    Parameter p = _fi.get_Parameter(parameterName);
                    // Read-only parameters are skipped silently rather than raising an error.
                    if (p != null && !p.IsReadOnly)
                    { 
                        // The value goes from the caller's unit dut to internal units, then into
                        // the parameter's own display unit, then back to internal for Set.
                        double intnalValue = MyUnit.CovertToAPI(parameterValue, dut);
                        double value = MyUnit.CovertFromAPI(p.DisplayUnitType, intnalValue); /// according to internal accuracy that user put in form
                        p.Set(MyUnit.CovertToAPI(value, p.DisplayUnitType));
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
            }

            if (useTransaction)
                GlobalTransaction.CommitTransaction();
        }

        /// <summary>
        /// Takes parameterValue as already in the parameter's own display unit, does not check
        /// IsReadOnly, and always opens its own transaction.
        /// </summary>
        public static void WriteDoubleParameterToFamilyInstanceAsIs(FamilyInstance _fi, string parameterName, DisplayUnitType dut, double parameterValue)
        {
            GlobalTransaction.StartTransaction();
            if (_fi != null)
            {
                try
                {
                    Parameter p = _fi.get_Parameter(parameterName);
                    if (p != null)
                    {
                        p.Set(MyUnit.CovertToAPI(parameterValue, p.DisplayUnitType));
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.WriteLine(ex);
                }
            }
            GlobalTransaction.CommitTransaction();
        }
    }

}
