/*
 * Reads a KeyDataFile from an XML file with XmlSerializer, opening the file read-only and unshared
 * while it is parsed.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
   public class ConfigXMLLoader
    {
       public KeyDataFile LoadXML(string fileName)
       {
           KeyDataFile h;

           XmlSerializer x = new XmlSerializer(typeof(KeyDataFile));
           Stream incomingFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);

           // DTDs are skipped and no resolver is set, so no external resources are loaded while
           // reading.
           XmlReaderSettings settings = new XmlReaderSettings();
           settings.DtdProcessing = DtdProcessing.Ignore;
           settings.XmlResolver = null;
           XmlReader reader = XmlReader.Create(incomingFileStream, settings);

           h = (KeyDataFile)x.Deserialize(reader);
           reader.Close();
           incomingFileStream.Close();

           return h;
       }
    }

}
