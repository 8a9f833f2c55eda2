namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Describes one field in a grouping: its table name, its appearance value and its order index.
    /// </summary>
    public class FieldOrderParameter
    {
        /// <summary>
        /// Имя поля в таблице
        /// </summary>
        public string fieldNameInGroup;
        /// <summary>
        /// Значение параметра appearance 
        /// </summary>
        public string fieldGroupAppearance;
        /// <summary>
        /// Индекс поля в таблице
        /// </summary>
        public int orderIndexInGroup;

        /// <summary>
        /// Стандартный конструктор для класса FieldOrderParameter
        /// </summary>
        /// <param name="fieldNameInGroup">fieldNameInGroup - Имя поля в таблице</param>
        /// <param name="fieldGroupAppearance">fieldGroupAppearance - Значение параметра appearance</param>
        /// <param name="orderIndexInGroup">orderIndexInGroup - Индекс поля в таблице </param>
        public FieldOrderParameter(string fieldNameInGroup, string fieldGroupAppearance, int orderIndexInGroup)
        {
            this.fieldNameInGroup = fieldNameInGroup;
            this.fieldGroupAppearance = fieldGroupAppearance;
            this.orderIndexInGroup = orderIndexInGroup;
        }
    }
}
