using System;
using System.Data;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
    /// <summary>
    /// Конфигурация параметров правил (сериализуемость).
    /// </summary>
    public class RuleParameterConfiguration
    {
        /// <summary>
        /// Описание полей.
        /// </summary>
        public RuleParameterConfigurationFields Fields;
        /// <summary>
        /// Данные.
        /// </summary>
        public DataSet Data;
        /// <summary>
        /// Версия конфигурации.
        /// </summary>
        public int Version;
        /// <summary>
        /// Источники данных для полей (не сериализуются).
        /// </summary>
        [XmlIgnore]
        public DataSet FieldDataSources;


        public RuleParameterConfiguration()
        {

        }

        /// <summary>
        /// Загрузить конфигурацию из данных приложения.
        /// </summary>
        /// <param name="fileName">имя файла.</param>
        public static RuleParameterConfiguration InitFromApplicationData(string fileName)
        {
            try
            {
                // The stored name gets an underscore prefix, so "rules.xml" is read from
                // "_rules.xml". If the result is of another type, the cast with as gives null.
                return ApplicationData.DeserializeXml(typeof(RuleParameterConfiguration), "_" + fileName)
                    as RuleParameterConfiguration;
            }
            catch (Exception ex)
            {
                // A read or parse failure is only logged. Callers get null and must check for it.
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
    }
}
