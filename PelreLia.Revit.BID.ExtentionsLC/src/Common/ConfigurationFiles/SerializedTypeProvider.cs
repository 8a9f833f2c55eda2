/*
 * Loads XML-serialized objects of a caller-chosen type from disk. The instance methods scan the
 * folder given to the constructor for *.xml files and deserialize each one through
 * ApplicationData.DeserializeXmlFromPath. They return either the objects alone or each object
 * paired with its file path, and the static method does the same for one named file. Failures are
 * swallowed: a missing or unreadable folder yields an empty list, and a file that fails to
 * deserialize or is not a T is skipped, so callers cannot tell an empty folder from a broken one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.ConfigurationFiles
{
    public class SerializedTypeProvider
    {
        private string _path;
        /// <summary>
        /// Directory.GetFiles treats a three-letter extension pattern as a prefix, so files such as
        /// name.xmlx also match and are attempted.
        /// </summary>
        private string _fileFilter = "*.xml";

        public SerializedTypeProvider(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The returned list is never null; its order follows what Directory.GetFiles returns.
        /// </summary>
        public List<T> GetObjectsFromPath<T>()
        {
            var objects = new List<T>();

            try
            {
                if (Directory.Exists(_path))
                {
                    var filePaths = GetFilesFiltered(_path, _fileFilter);

                    if (filePaths != null)
                    {
                        foreach (var filePath in filePaths)
                        {
                            try
                            {
                                // The cast throws when the file holds another type, and the inner
                                // catch turns that into a skip, so one bad file does not stop the
                                // rest.
                                var obj = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), filePath);

                                if (obj != null)
                                {
                                    objects.Add(obj);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return objects;
        }

        /// <summary>
        /// Runs the same scan as GetObjectsFromPath but keeps each file's path next to its object,
        /// so callers can tell which file an object came from.
        /// </summary>
        public List<DeserializedObjectFromFile<T>> GetObjectsAndFileInfoFromPath<T>()
        {
            var objects = new List<DeserializedObjectFromFile<T>>();

            try
            {
                if (Directory.Exists(_path))
                {
                    var filePaths = GetFilesFiltered(_path, _fileFilter);

                    if (filePaths != null)
                    {
                        foreach (var filePath in filePaths)
                        {
                            try
                            {
                                var obj = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), filePath);

                                if (obj != null)
                                {
                                    objects.Add(new DeserializedObjectFromFile<T>(obj, filePath));
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return objects;
        }

        /// <summary>
        /// Reads only the file fullPath names, from its directory. Returns null when it is missing or
        /// does not deserialize.
        /// </summary>
        public static DeserializedObjectFromFile<T> GetObjectAndFileInfoFromFullPath<T>(string fullPath)
        {
            DeserializedObjectFromFile<T> obj = null;

            try
            {
                string path = Path.GetDirectoryName(fullPath);

                if (Directory.Exists(path))
                {
                    // The file name is used as the search pattern. If it contains wildcards and
                    // several files match, the last one that deserializes is returned.
                    var filePaths = GetFilesFiltered(path, Path.GetFileName(fullPath));

                    if (filePaths != null)
                    {
                        foreach (var filePath in filePaths)
                        {
                            try
                            {
                                var o = (T)ApplicationData.DeserializeXmlFromPath(typeof(T), filePath);

                                if (o != null)
                                {
                                    obj = new DeserializedObjectFromFile<T>(o, filePath);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return obj;
        }

        /// <summary>
        /// Returns null instead of throwing when the folder cannot be listed, which is why every
        /// caller checks for null.
        /// </summary>
        public static string[] GetFilesFiltered(string path, string filter)
        {
            string[] filePaths = null;

            try
            {
                filePaths = Directory.GetFiles(path, filter);
            }
            catch
            {
            }

            return filePaths;
        }
    }
}
