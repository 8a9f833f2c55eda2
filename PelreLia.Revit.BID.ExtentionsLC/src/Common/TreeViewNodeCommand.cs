namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Base class for tree node commands.
    /// </summary>
    public class TreeViewNodeCommand
    {

        #region============================================= Public Properties and Static Properties

        /// <summary>
        /// Specified the behavior of this tree node command.
        /// </summary>
        public TreeViewNodeCommandType Type;

        /// <summary>
        /// Value to use for the command
        /// </summary>
        public object Value;

        #endregion



        #region============================================= Constructor Override: Standard

        /// <summary>
        /// oValue is passed by ref, but only its current value is stored. Assigning to the
        /// parameter later does not change Value.
        /// </summary>
        public TreeViewNodeCommand(TreeViewNodeCommandType oType, ref object oValue)
        {
            Type = oType;
            Value = oValue;
        }

        /// <summary>
        /// This leaves Type at its default enum value and Value at null, so the caller must set
        /// both.
        /// </summary>
        public TreeViewNodeCommand()
        {
        }

        #endregion
    }
}
