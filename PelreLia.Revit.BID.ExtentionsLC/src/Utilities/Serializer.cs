using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// XML serialization of configuration and storage objects, to a file or to a string (the
    /// string form is what goes into extensible storage and data tables).
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Writes the object to the file, replacing it; the folder is created if needed.
        /// </summary>
        public static void SerializeXml(object serializationObject, string fileName)
        {
            string directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory))
            {
                InputOutputUtilities.CreateDirectory(directory);
            }
            XmlSerializer serializer = new XmlSerializer(serializationObject.GetType());
            using (StreamWriter writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
            {
                serializer.Serialize(writer, serializationObject);
            }
        }

        /// <summary>
        /// Returns the object as XML text.
        /// </summary>
        public static string SerializeXml(object serializationObject)
        {
            XmlSerializer serializer = new XmlSerializer(serializationObject.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, serializationObject);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads an object of the given type from the file.
        /// </summary>
        public static object DeserializeXml(Type serializationClass, string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(serializationClass);
            using (StreamReader reader = new StreamReader(fileName, true))
            {
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Reads an object of the given type from XML text; empty text gives null.
        /// </summary>
        public static object DeserializeXml(string xml, Type serializationClass)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            XmlSerializer serializer = new XmlSerializer(serializationClass);
            using (StringReader reader = new StringReader(xml))
            {
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Replaces the characters a file name may not hold (e.g. in category or configuration
        /// names) by '_'. Folder separators stay, so "Sub\x.xml" keeps its folder.
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            StringBuilder result = new StringBuilder(fileName.Length);
            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char c in fileName)
            {
                if (c == '\\' || c == '/')
                {
                    result.Append(c);
                }
                else if (Array.IndexOf(invalid, c) >= 0 || c == ':' || c == '*' || c == '?' || c == '"' || c == '<' || c == '>' || c == '|')
                {
                    result.Append('_');
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
