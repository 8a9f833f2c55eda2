using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// The settings dialogs of the wall tools (explode walls, wall joins): a value of a given type
    /// with a choice from a list, as FormGetValueComboBox.
    /// </summary>
    public class FormGetValueComboBoxEPP : FormGetValueComboBox
    {
        public FormGetValueComboBoxEPP(string caption, Type valueType)
            : base(caption, valueType)
        {
        }
    }
}
