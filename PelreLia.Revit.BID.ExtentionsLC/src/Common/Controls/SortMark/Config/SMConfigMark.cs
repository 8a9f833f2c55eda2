/*
 * Holds the saved layout of one mark mask as an ordered list of parts, together with the parameter
 * the mark is written to. Each part is either literal text or an SMParameter. Both classes are
 * [Serializable] and keep public parameterless constructors. ToControls copies the parts onto a
 * row of form controls matched by position, so the order of the parts must follow the order of the
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    /// <summary>
    /// отдельный элемент маски, например текст или параметр
    /// </summary>
    [Serializable]
    public class SMConfigMarkPart
    {
        public enum PartType
        {
            NotDefined,
            Text,
            Parameter
        }
        /// <summary>
        /// Type says which of Text or Parameter is meaningful. The parameterless constructor leaves
        /// it at NotDefined, so such a part fills no control.
        /// </summary>
        public PartType Type;
        public SMParameter Parameter;
        public string Text;
        public SMConfigMarkPart() { }
        public SMConfigMarkPart(string text)
        {
            Type = PartType.Text;
            Text = text;
        }
        public SMConfigMarkPart(SMParameter parameter)
        {
            Type = PartType.Parameter;
            Parameter = parameter;
        }
    }

    /// <summary>
    /// одна Марка маркировки
    /// </summary>
    [Serializable]
    public class SMConfigMark : List<SMConfigMarkPart>
    {
        public SMParameter Parameter;

        public SMConfigMark() { }
        public SMConfigMark(SMParameter param) : this() { Parameter = param; }

        /// <summary>
        /// из элементов конфига сделать элементы маски в текущем поле (TextBox, ComboBox)
        /// </summary>
        /// <param name="controls"></param>

        public void ToControls(List<Control> controls)
        {
            // Controls past the last part are left untouched. A part whose type does not match its
            // control, such as a text part on a ComboBox or a parameter part on a TextBox, also
            // leaves that control unchanged.
            for (int i = 0; i <= controls.Count - 1; i++)
            {
                Control control = controls[i];
                if (i < Count)
                {
                    SMConfigMarkPart part = this[i];
                    if ((control is TextBox) == true)
                    {
                        if (part.Type == SMConfigMarkPart.PartType.Text)
                        {
                            TextBox tb = control as TextBox;
                            if (part.Text != null && string.IsNullOrEmpty(part.Text) == false)
                            {
                                tb.Text = part.Text;
                            }
                            else
                            {
                                tb.Text = part.Text;
                            }
                        }
                    }
                    else if ((control is ComboBox) == true)
                    {
                        if (part.Type == SMConfigMarkPart.PartType.Parameter)
                        {
                            ComboBox cb = control as ComboBox;
                            if (part.Parameter != null)
                            {
                                // The part's parameter is converted with ToListBoxItem before it
                                // is assigned as the selected item; a null parameter clears the
                                // selection instead.
                                cb.SelectedItem = part.Parameter.ToListBoxItem();
                            }
                            else
                            {
                                cb.SelectedItem = null;
                            }
                        }
                    }
                }

            }
        }
    }
}
