using System.IO;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles
{
    /// <summary>
    /// An object read from an XML file, together with that file.
    /// </summary>
    public class DeserializedObjectFromFile<T>
    {
        public T Item { get; private set; }

        public FileInfo FileInformation { get; private set; }

        public DeserializedObjectFromFile(T item, string filePath)
        {
            Item = item;
            FileInformation = new FileInfo(filePath);
        }
    }
}
