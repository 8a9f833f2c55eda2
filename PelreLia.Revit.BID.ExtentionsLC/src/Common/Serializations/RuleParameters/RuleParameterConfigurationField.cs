using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
    /// <summary>
    /// Конфигурация объекта RuleParameterConfigurationField (сериализуемость).
    /// </summary>
    public class RuleParameterConfigurationField
    {

        /// <summary>
        /// Имя поля.
        /// </summary>
        public string Name;
        /// <summary>
        /// Текстовый заголовок колонки.
        /// </summary>
        public string Caption;
        /// <summary>
        /// Была ли спрятана колонка.
        /// </summary>
        public bool Hidden;
        /// <summary>
        /// Нужна ли сериализация колонки.
        /// </summary>
        public bool Serialize;
        /// <summary>
        /// Тип поля.
        /// </summary>
        public RuleParameterConfigurationFieldType FieldType;


        /// <summary>
        /// The public parameterless constructor lets the XML serializer create the object; fields
        /// missing from the file keep their default values.
        /// </summary>
        public RuleParameterConfigurationField()
        {

        }
    }
}
