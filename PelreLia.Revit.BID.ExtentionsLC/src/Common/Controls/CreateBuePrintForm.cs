/*
 * Reads a title block, a positive whole-number scale and a sheet name, then passes them with the
 * element set and command data to a new BluePrintCreator and closes with OK. Nothing is created
 * unless every input passes the check in the OK handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Asks for the title block, the view scale and the sheet name of the element blueprints, and
    /// on OK draws them (BluePrintCreator: front, side and top sections of each element on a
    /// sheet) inside the caller's open transaction.
    /// </summary>
    public partial class CreateBuePrintForm : System.Windows.Forms.Form
    {
        private readonly HashSet<ElementInfoCS> _elements;
        private readonly ExternalCommandData _commandData;
        private readonly List<FamilySymbol> _titleBlocks;

        public CreateBuePrintForm(HashSet<ElementInfoCS> elements, ExternalCommandData commandData)
        {
            InitializeComponent();
            Ac.Mui.Localization.SetControlsText(this);
            _elements = elements;
            _commandData = commandData;
            Document document = commandData.Application.ActiveUIDocument.Document;
            // The list is sorted by family name, then by type name, and the combo items are added
            // in this same order. That is why SelectedIndex can index _titleBlocks directly.
            _titleBlocks = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilySymbol>()
                .OrderBy(x => x.Family.Name).ThenBy(x => x.Name).ToList();
            foreach (FamilySymbol titleBlock in _titleBlocks)
            {
                comboBoxTitleBlock.Items.Add(titleBlock.Family.Name + " : " + titleBlock.Name);
            }
            // If the document has no title blocks, the index stays -1 and OK only shows the
            // warning, so the empty list is never indexed.
            if (_titleBlocks.Count > 0)
            {
                comboBoxTitleBlock.SelectedIndex = 0;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            int scale;
            // Any failure keeps the dialog open. For example, the scale text "50" passes, but "0",
            // "-5" and "1:50" fail. A null or empty element set also fails.
            if (comboBoxTitleBlock.SelectedIndex < 0 || !int.TryParse(textBoxScale.Text, out scale) || scale <= 0 ||
                string.IsNullOrWhiteSpace(textBoxSheetName.Text) || _elements == null || _elements.Count == 0)
            {
                MessageBox.Show(this, Ac.Mui.Localization.GetString("messageValueNotValid"), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            new BluePrintCreator(_elements, _commandData, _titleBlocks[comboBoxTitleBlock.SelectedIndex], scale, textBoxSheetName.Text);
            // Setting DialogResult before Close makes the caller's ShowDialog return OK; Cancel is
            // returned through buttonCancel's own DialogResult.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
