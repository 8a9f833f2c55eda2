/*
 * Bundles seven integer selection indexes into one object, filled once by the constructor and read
 * back through public fields.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    class SelectedFieldIndexes
    {
        public int selectedIndexHeader;
        public int selectedIndexText;
        public int selectedIndexFooter;
        public int selectedIndex;
        public int selectedAlignmentIndex;
        public int selectedTextAlignmentIndex;
        public int selectedDraftingViewIndex ;
        /// <summary>
        /// All seven parameters are int and positional, so two swapped arguments still compile and
        /// land in the wrong fields; their order matches the field declarations above.
        /// </summary>
        public SelectedFieldIndexes(int selectedIndexHeader,
        int selectedIndexText,
        int selectedIndexFooter, int selectedIndex,
        int selectedAlignmentIndex,
        int selectedTextAlignmentIndex,
        int selectedDraftingViewIndex)
        {
            this.selectedIndexHeader = selectedIndexHeader;
            this.selectedIndexText = selectedIndexText;
            this.selectedIndexFooter = selectedIndexFooter;
            this.selectedIndex = selectedIndex;
            this.selectedAlignmentIndex = selectedAlignmentIndex;
            this.selectedTextAlignmentIndex = selectedTextAlignmentIndex;
            this.selectedDraftingViewIndex = selectedDraftingViewIndex;
        }
    }
}
