using System;
using System.IO;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// File operations on configuration files. A missing source or target is not an error.
    /// </summary>
    public static class InputOutputUtilities
    {
        /// <summary>
        /// Copies the file over any existing target; the target folder is created if needed.
        /// Nothing happens when the source does not exist.
        /// </summary>
        public static void CopyFile(string sourceFileName, string destinationFileName)
        {
            if (string.IsNullOrEmpty(sourceFileName) || string.IsNullOrEmpty(destinationFileName) || !File.Exists(sourceFileName))
            {
                return;
            }
            if (string.Equals(Path.GetFullPath(sourceFileName), Path.GetFullPath(destinationFileName), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            string directory = Path.GetDirectoryName(destinationFileName);
            if (!string.IsNullOrEmpty(directory))
            {
                CreateDirectory(directory);
            }
            if (File.Exists(destinationFileName))
            {
                File.SetAttributes(destinationFileName, FileAttributes.Normal);
            }
            File.Copy(sourceFileName, destinationFileName, true);
        }

        /// <summary>
        /// Deletes the file if it exists, also when it is read-only.
        /// </summary>
        public static void DeleteFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                File.SetAttributes(fileName, FileAttributes.Normal);
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Creates the folder and its missing parents.
        /// </summary>
        public static void CreateDirectory(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// True when the text can be used as a file name: not empty, not only blanks and with no
        /// character that a file name may not hold.
        /// </summary>
        public static bool ValidateFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }
            // Path separators are checked too: Mono does not list '\\' among the invalid characters.
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fileName.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
            {
                return false;
            }
            return fileName.Trim() != "." && fileName.Trim() != "..";
        }
    }
}
