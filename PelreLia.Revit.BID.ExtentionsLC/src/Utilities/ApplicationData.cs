/*
 * Builds file and folder paths under the user's ApplicationData folder, creating any missing
 * folders, and settles name clashes by deleting the old file or picking an indexed free name. The
 * product and subproduct folder names come through Common.ConfigAppDomain, or from explicit
 * arguments in the overloads that take them. The XML read and write wrappers first resolve a path
 * through these helpers and then pass it to Serializer, so any deletion or folder creation happens
 * before any data is written. Other helpers test write access by writing and deleting a probe
 * file, and add or update a Revit library path entry. All members are static and keep no state
 * between calls.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// class for managing the ApplicationData-folders
    /// </summary>
    public class ApplicationData
    {
        /// <summary>
        /// Chooses what the path builders do when the computed file already exists. No switch
        /// handles None, so with None the existing path is returned unchanged.
        /// </summary>
        public enum FileExistsAction
        {
            None = 0,
            /// <summary>
            /// deletes a file with the same name
            /// </summary>
            Delete = 1,
            /// <summary>
            /// deletes the file, when there is a problem, to delete the file,
            /// because the file is still in use, a new index is added to the filename
            /// </summary>
            DeleteOrAddIndex = 2,
            /// <summary>
            /// adds an index to the filename, so the old file can also be accessed
            /// </summary>
            AddIndex = 3
        }

        /// <summary>
        /// Returns a FileName in the product folder of the ApplicationData.
        /// </summary>
        /// <param name="FileName">the name of the file</param>
        /// <param name="DeleteIfExist">deletes the file, if it already exists</param>
        /// <returns></returns>
        public static string GetFileName(string FileName, bool DeleteIfExist)
        {
            // true maps to Delete (1) and false to None (0), so this overload never adds an index:
            // an existing file is either removed or its path is returned as it is.
            int ia;
            if (DeleteIfExist)
                ia = 1;
            else
                ia = 0;
            return GetFileName(FileName, (FileExistsAction)ia);
        }

        /// <summary>
        /// Returns the filename wit path to the "Tools"-ApplicationData-folder.
        /// </summary>
        /// <param name="FileName">the name of the file</param>
        /// <param name="DeleteIfExist">deletes the file, if it already exists</param>
        /// <returns></returns>
        public static string GetFileNameInToolsFolder(string FileName, bool DeleteIfExist)
        {
            // Same mapping as in GetFileName: true gives Delete and false gives None.
            int ia;
            if (DeleteIfExist)
                ia = 1;
            else
                ia = 0;
            return GetFileNameInToolsFolder(FileName, (FileExistsAction)ia);
        }

        /// <summary>
        /// Returns the product directory name in the ApplicationData.
        /// </summary>
        /// <returns></returns>
        public static string GetApplicationDataAndToolFolder()
        {
            // Only composes ApplicationData\Product\SubProduct; unlike GetFileName it creates no
            // folders, so the returned directory may not exist yet.
            string StrApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            string FId = Properties.Resources.ApplicationData_Product;

            string FToolsFolder = Properties.Resources.ApplicationData_SubProduct;

            // The keys and the resource strings passed as second arguments are the same ones
            // GetFileName uses, so both methods resolve to the same folder.
            string Product = Common.ConfigAppDomain.GetValue("ApplicationData_Product", FId);
            string SubProduct = Common.ConfigAppDomain.GetValue("ApplicationData_SubProduct", FToolsFolder);

            string strProductFolder = Path.Combine(Product, SubProduct);
            return Path.Combine(StrApp, strProductFolder);
        }

        /// <summary>
        /// Returns a FileName in the product folder of the ApplicationData.
        /// </summary>
        /// <param name="FileName">The name of the file</param>
        /// <param name="fileExistsAction">what to do, if the file already exists</param>
        /// <returns></returns>
        public static string GetFileName(string FileName, FileExistsAction fileExistsAction)
        {
            FileName = Serializer.PrepareFileName(FileName);

            string StrApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            string FId = Properties.Resources.ApplicationData_Product;

            string Product = Common.ConfigAppDomain.GetValue("ApplicationData_Product", FId);
            string SubProduct = Common.ConfigAppDomain.GetValue("ApplicationData_SubProduct", Properties.Resources.ApplicationData_SubProduct);

            string strProductFolder = Path.Combine(Product, SubProduct);
            // FileName may itself hold subfolders, so it is joined first and then split again. For
            // example, with Product "P", SubProduct "S" and the name "Logs\a.xml", StrFileName is
            // "P\S\Logs\a.xml", strFileNameOnly is "a.xml" and strProductFolder becomes
            // "P\S\Logs".
            string StrFileName = Path.Combine(strProductFolder, FileName);
            string strFileNameOnly = Path.GetFileName(StrFileName);

            strProductFolder = Path.GetDirectoryName(StrFileName);
            string strProductFullFolder = Path.Combine(StrApp, strProductFolder);
            if (!Directory.Exists(strProductFullFolder))
            {
                // Walks the relative folder one backslash-separated segment at a time and creates
                // each missing level below the ApplicationData root; every segment is a folder
                // here because the file name was split off above.
                string[] Ordner = strProductFolder.Split('\\');
                string eFolder = StrApp;
                for (int i = 0; i <= Ordner.Length - 1; ++i)
                {
                    eFolder += "\\" + Ordner[i];
                    if (!Directory.Exists(eFolder))
                        Directory.CreateDirectory(eFolder);
                }
            }

            // The path exists as a folder but not necessarily as a file; only an existing file
            // triggers the switch below.
            string fullPath = strProductFullFolder + "\\" + strFileNameOnly;


            int i2;
            string strCS;
            if (File.Exists(fullPath))
            {
                switch (fileExistsAction)
                {
                    // Delete keeps the requested name and returns the same path after the old file
                    // is removed.
                    case FileExistsAction.Delete:
                        {
                            // Delete file or folders
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.InputOutputUtilities.DeleteFile(fullPath);
                            break;
                        }
                    // An existing file is deleted when possible; if File.Delete throws, for
                    // example because the file is still open elsewhere, a free indexed name is
                    // chosen instead of failing.
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                File.Delete(fullPath);
                            }
                            catch (Exception)
                            {
                                // The index is put between base name and extension and grows until
                                // no file has that name: with "a.xml" locked and "a1.xml" present
                                // the result is "a2.xml". Only the base name of FileName is used,
                                // and it is combined with the full folder, so the candidate stays
                                // in the same subfolder.
                                i2 = 1;
                                do
                                {
                                    strCS = Path.GetFileNameWithoutExtension(FileName) + i2.ToString() + Path.GetExtension(FileName);
                                    fullPath = Path.Combine(strProductFullFolder, strCS);
                                    i2 = i2 + 1;
                                }
                                while (File.Exists(fullPath));
                            }

                            break;
                        }
                    // The old file is kept and the first free numbered name is returned, using the
                    // same scheme as above; the loop has no upper bound.
                    case FileExistsAction.AddIndex:
                        {
                            i2 = 1;
                            do
                            {
                                strCS = Path.GetFileNameWithoutExtension(FileName) + i2 + Path.GetExtension(FileName);
                                fullPath = Path.Combine(strProductFullFolder, strCS);
                                i2 = i2 + 1;
                            } while (File.Exists(fullPath));
                            break;
                        }
                }
            }

            // The returned file usually does not exist yet; only with None, or when an index-mode
            // delete worked, does the name match the one requested.
            return fullPath;
        }

        /// <summary>
        /// Folder and the subfolders named in FileName are created when the file's folder is
        /// missing; the bound Length - 1 skips the last segment because that is the file name.
        /// </summary>
        public static string GetFileNameInFolder(string FileName, string Folder, FileExistsAction fileExistsAction)
        {
            string[] Ordner;
            int i;
            string fullPath;
            string strCS;
            string Root = Folder;
            // The check uses the folder of Root plus FileName, so a FileName with subfolders is
            // tested at its deepest level.
            if (!Directory.Exists(Path.GetDirectoryName(Root + "\\" + FileName)))
            {
                Directory.CreateDirectory(Root);
                Ordner = FileName.Split('\\');
                string subFolder = Folder;
                for (i = 0; i < Ordner.Length - 1; ++i)
                {
                    subFolder += "\\" + Ordner[i];
                    if (!Directory.Exists(subFolder))
                        Directory.CreateDirectory(subFolder);
                }
            }

            // FileName keeps its subfolder part here, and indexed names below go into the same
            // subfolder.
            fullPath = Root + "\\" + FileName;

            if (File.Exists(fullPath))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        {
                            // Delete file or folders
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.InputOutputUtilities.DeleteFile(fullPath);
                            break;
                        }
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                File.Delete(fullPath);
                            }
                            catch (Exception)
                            {
                                // Same index scheme as in GetFileName: "a.xml" gives "a1.xml",
                                // then "a2.xml", and so on, until a name is free.
                                i = 1;
                                do
                                {
                                    strCS = Path.GetFileNameWithoutExtension(FileName) + i.ToString() + Path.GetExtension(FileName);
                                    fullPath = Path.Combine(Path.GetDirectoryName(fullPath), strCS);
                                    i = i + 1;
                                }
                                while (File.Exists(fullPath));
                            }

                            break;
                        }
                    case FileExistsAction.AddIndex:
                        {
                            i = 1;
                            do
                            {
                                strCS = Path.GetFileNameWithoutExtension(FileName) + i + Path.GetExtension(FileName);
                                fullPath = Path.Combine(Path.GetDirectoryName(fullPath), strCS);
                                i = i + 1;
                            } while (File.Exists(fullPath));
                            break;
                        }
                }
            }

            return fullPath;
        }

        public static string GetFolderNameInFolder(string FolderName, string Folder, ApplicationData.FileExistsAction fileExistsAction)
        {
            // Unlike GetFileNameInFolder, the loop runs through the last segment, because every
            // segment of FolderName is a folder. For example, "A\B" below "C:\X" creates "C:\X\A"
            // and then "C:\X\A\B".
            string strPath = Path.Combine(Folder, FolderName);
            if (!Directory.Exists(strPath))
            {
                string[] Ordner = FolderName.Split('\\');
                string Root = Folder;
                for (int i = 0; i <= Ordner.Length - 1; ++i)
                {
                    Root += "\\" + Ordner[i];
                    if (!Directory.Exists(Root))
                        Directory.CreateDirectory(Root);
                }
            }

            return strPath;
        }

        /// <summary>
        /// Returns a file in the product folder of the ApplicationData.
        /// </summary>
        /// <param name="FileName">the name of the file</param>
        /// <param name="fileExistsAction">what to do, if the file already exists</param>
        /// <returns></returns>
        public static string GetFileNameInToolsFolder(string FileName, FileExistsAction fileExistsAction)
        {
            // Only the Product folder is used here, without SubProduct, so these files sit one
            // level above the ones from GetFileName.
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string FId = Properties.Resources.ApplicationData_Product;

            string strProductFolder = Common.ConfigAppDomain.GetValue("ApplicationData_Product", FId);
            string strProductFullFolder = Path.Combine(path, strProductFolder);
            if (!Directory.Exists(strProductFullFolder))
            {
                // The configured product folder may span several levels; each one is created in
                // order below the ApplicationData root.
                string[] Ordner = strProductFolder.Split('\\');
                strProductFullFolder = path;
                for (int i = 0; i <= Ordner.Length - 1; ++i)
                {
                    strProductFullFolder += "\\" + Ordner[i];
                    if (!Directory.Exists(strProductFullFolder))
                        Directory.CreateDirectory(strProductFullFolder);
                }
            }

            // FileName is appended as it is, without PrepareFileName and without creating any
            // subfolder it names.
            string fullPath = strProductFullFolder + "\\" + FileName;

            if (File.Exists(fullPath))
            {
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        {
                            // Delete file or folders
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.InputOutputUtilities.DeleteFile(fullPath);
                            break;
                        }
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                File.Delete(fullPath);
                            }
                            catch (Exception)
                            {
                                // Same indexing as in the other builders, with the candidate
                                // placed directly in the product folder.
                                int i = 1;
                                do
                                {
                                    string strCS = Path.GetFileNameWithoutExtension(FileName) + i.ToString() + Path.GetExtension(FileName);
                                    fullPath = Path.Combine(strProductFullFolder, strCS);
                                    i = i + 1;
                                }
                                while (File.Exists(fullPath));
                            }

                            break;
                        }
                    case FileExistsAction.AddIndex:
                        {
                            int i = 1;
                            do
                            {
                                string strCS = Path.GetFileNameWithoutExtension(FileName) + i + Path.GetExtension(FileName);
                                fullPath = Path.Combine(strProductFullFolder, strCS);
                                i = i + 1;
                            } while (File.Exists(fullPath));
                            break;
                        }
                }
            }

            return fullPath;
        }

        public static void SerializeXml(object oSerializationObject, string sFileName)
        {
            // Resolving with true (Delete) removes an existing file and creates the product
            // folders first, so Serializer always writes to the requested name.
            string FileName = GetFileName(sFileName, true);
            Serializer.SerializeXml(oSerializationObject, FileName);
        }

        public static void SerializeXml(object oSerializationObject, string sFileName, string productFolder, string subProductFolder)
        {
            // This overload skips ConfigAppDomain and builds
            // ApplicationData\productFolder\subProductFolder from its arguments, creating missing
            // levels one by one.
            string strProductFolder = Path.Combine(productFolder, subProductFolder);

            string StrApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            string docFolder = Path.Combine(StrApp, strProductFolder);

            if (!Directory.Exists(docFolder))
            {
                string[] Ordner = strProductFolder.Split('\\');
                string eFolder = StrApp;
                for (int i = 0; i <= Ordner.Length - 1; ++i)
                {
                    eFolder = eFolder + "\\" + Ordner[i];
                    if (!Directory.Exists(eFolder))
                        Directory.CreateDirectory(eFolder);
                }
            }

            // Delete mode removes any earlier file of that name before it is written again.
            string FileName = GetFullPath(docFolder, sFileName, FileExistsAction.Delete);

            Serializer.SerializeXml(oSerializationObject, FileName);
        }

        public static void DeleteFile(string sFileName)
        {
            // Resolving with true already removes an existing file, and it also creates the
            // product folders when they are missing; DeleteFile then acts on that same path.
            string FileName = GetFileName(sFileName, true);
            InputOutputUtilities.DeleteFile(FileName);
        }

        public static object DeserializeXml(System.Type oSerializationClass, string sFileName)
        {
            // None mode never changes the path, but GetFileName still creates the product folders
            // even though this is only a read. A missing file gives null; exceptions from
            // Serializer reach the caller.
            string FileName = GetFileName(sFileName, false);
            if (File.Exists(FileName))
                return Serializer.DeserializeXml(oSerializationClass, FileName);
            else
                return null;
        }

        public static object DeserializeXml(System.Type oSerializationClass, string sFileName, string productFolder, string subProductFolder)
        {
            string strProductFolder = Path.Combine(productFolder, subProductFolder);

            string StrApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            string docFolder = Path.Combine(StrApp, strProductFolder);

            // No folders are created on this path; with None the path is folder plus sFileName,
            // unchanged.
            string FileName = GetFullPath(docFolder, sFileName, FileExistsAction.None);

            if (File.Exists(FileName))
                return Serializer.DeserializeXml(oSerializationClass, FileName);
            else
                return null;
        }

        public static string GetFilePath(string sFileName, string productFolder, string subProductFolder)
        {
            string strProductFolder = Path.Combine(productFolder, subProductFolder);

            string StrApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            string docFolder = Path.Combine(StrApp, strProductFolder);

            // Builds the same path as the matching DeserializeXml overload, and does not check
            // whether the file or folder exists.
            return GetFullPath(docFolder, sFileName, FileExistsAction.None);
        }

        public static string GetFullPath(string folder, string FileName, FileExistsAction fileExistsAction)
        {
            string strProductFullFolder = folder;

            // Neither creates folders nor prepares the name; FileName may contain subfolders, but
            // indexed candidates below are combined with folder itself, not with those subfolders.
            string fullPath = strProductFullFolder + "\\" + FileName;

            if (File.Exists(fullPath))
            {
                int i;
                string generatedName;
                switch (fileExistsAction)
                {
                    case FileExistsAction.Delete:
                        {
                            // Delete file or folders
                            PelreLia.Revit.BID.ExtentionsLC.Utilities.InputOutputUtilities.DeleteFile(fullPath);
                            break;
                        }
                    case FileExistsAction.DeleteOrAddIndex:
                        {
                            try
                            {
                                File.Delete(fullPath);
                            }
                            catch (Exception)
                            {
                                i = 1;
                                do
                                {
                                    generatedName = Path.GetFileNameWithoutExtension(FileName) + i.ToString() + Path.GetExtension(FileName);
                                    fullPath = Path.Combine(strProductFullFolder, generatedName);
                                    i = i + 1;
                                }
                                while (File.Exists(fullPath));
                            }

                            break;
                        }
                    case FileExistsAction.AddIndex:
                        {
                            i = 1;
                            do
                            {
                                generatedName = Path.GetFileNameWithoutExtension(FileName) + i + Path.GetExtension(FileName);
                                fullPath = Path.Combine(strProductFullFolder, generatedName);
                                i = i + 1;
                            } while (File.Exists(fullPath));
                            break;
                        }
                }
            }

            return fullPath;
        }

        public static bool CheckWritePermissionsInApplicationDataFolder()
        {
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // The resource names are used directly, without ConfigAppDomain, so this can probe a
            // different folder than GetFileName resolves when configured values differ.
            string strProductFolder = Path.Combine(Properties.Resources.ApplicationData_Product, Properties.Resources.ApplicationData_SubProduct);
            string strProductFullFolder = Path.Combine(path, strProductFolder);
            // FileMode.Create overwrites any existing probe file, and the probe is deleted again;
            // failure to write or delete counts as no permission.
            string fullPath = strProductFullFolder + "\\test_Permissions.txt";

            if (Directory.Exists(strProductFullFolder))
            {
                try
                {
                    using (FileStream stream = new FileStream(fullPath, FileMode.Create))
                    {
                        using (TextWriter textWriter = new StreamWriter(stream))
                        {
                            textWriter.WriteLine("some text");
                        }
                    }
                    File.Delete(fullPath);
                }
                catch (UnauthorizedAccessException) // only thrown, when a folder is used that has no write access
                {
                    return false;
                }
                catch (Exception) // an default catch-all
                {
                    return false;
                }
            }
            else
            {
                // else test if we have permission to Application data folder
                fullPath = path + "\\test_Permissions.txt";
                // When the product folder is missing, write access to the ApplicationData root
                // itself is tested instead.
                try
                {
                    using (FileStream stream = new FileStream(fullPath, FileMode.Create))
                    {
                        using (TextWriter textWriter = new StreamWriter(stream))
                        {
                            textWriter.WriteLine("sometext");
                        }
                    }
                    File.Delete(fullPath);
                }
                catch (UnauthorizedAccessException) // only thrown, when a folder is used that has no write access
                {
                    return false;
                }
                catch (Exception) // an default catch-all
                {
                    return false;
                }
            }
            return true;
        }

        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {
            string fullPath = folder + "\\test_Permissions.txt";

            // A folder that does not exist is not probed, and the method returns true for it.
            if (Directory.Exists(folder))
            {
                try
                {
                    using (FileStream stream = new FileStream(fullPath, FileMode.Create))
                    {
                        using (TextWriter textWriter = new StreamWriter(stream))
                        {
                            textWriter.WriteLine("some text");
                        }
                    }
                    File.Delete(fullPath);
                }
                catch (UnauthorizedAccessException) // only thrown, when a folder is used that has no write access
                {
                    return false;
                }
                catch (Exception) // an default catch-all
                {
                    return false;
                }
            }
            return true;
        }

        public static object DeserializeXml(System.Type oSerializationClass, string sFileName, bool catchExceptions)
        {
            string FileName = "";
            // Any exception, whether from resolving the path or from deserializing, is swallowed
            // and gives null, the same result as a missing file, so callers cannot tell the two
            // apart.
            try
            {
                FileName = GetFileName(sFileName, false);
                if (System.IO.File.Exists(FileName))
                {
                    return Serializer.DeserializeXml(oSerializationClass, FileName);
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static object DeserializeXmlFromPath(System.Type oSerializationClass, string fullPath)
        {
            // The path is used as given: no folder is created and no name clash is handled; a
            // missing file gives null.
            if (System.IO.File.Exists(fullPath))
                return Serializer.DeserializeXml(oSerializationClass, fullPath);
            else
                return null;
        }

        public static void SetLibraryPaths(UIControlledApplication application, string displayName, string libraryPath)
        {
            // GetLibraryPaths returns a copy of the library path table, which takes effect only
            // when written back through SetLibraryPaths.
            var dict = application.ControlledApplication.GetLibraryPaths();
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                // Keys are compared with string Equals, which is case-sensitive, so "Lib" and
                // "lib" count as different entries.
                if (kvp.Key.Equals(displayName))
                {
                    // an entry with the displayName key already exists:
                    if (!kvp.Value.Equals(libraryPath))
                    {
                        // The collection is changed during the foreach, but the method returns
                        // right after, so the enumerator is never advanced again. An entry with
                        // the same path causes no write at all.
                        dict.Remove(kvp);

                        dict.Add(displayName, libraryPath);

                        application.ControlledApplication.SetLibraryPaths(dict);
                    }
                    return;
                }
            }
            // the entry is missing:
            dict.Add(displayName, libraryPath);
            // Reached only when no key matched, so the new entry is added and the table is written
            // back once.
            application.ControlledApplication.SetLibraryPaths(dict);
        }


        public static void RemoveLibraryPath(UIControlledApplication application, string displayName, string libraryPath)
        {

        }

        public static string GetFilePath(string sFileName)
        {
            // None mode returns the path whether the file exists or not, and creates the product
            // folders as a side effect.
            return GetFileName(sFileName, false);
        }

        /// <summary>
        /// Renames the file.
        /// </summary>
        /// <param name="pathOld">The path old.</param>
        /// <param name="pathNew">The path new.</param>
        public static void RenameFile(string pathOld, string pathNew)
        {
            try
            {
                // The old name is resolved with None and the new one with Delete, so an existing
                // target is removed before the copy.
                var pathOldRet = GetFileName(pathOld, false);
                var pathNewRet = GetFileName(pathNew, true);
                // Copy comes before Delete, so if copying fails the old file is left in place; if
                // only the delete fails, both files remain.
                System.IO.File.Copy(pathOldRet, pathNewRet);
                System.IO.File.Delete(pathOldRet);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets no sign that the rename failed.
                DebugUtilities.WriteLine(" RenameFile(string pathOld, string pathNew)  ", ex);
                return;
            }
        }

        public static void SerializeXmlWithPath(object oSerializationObject, string fullPath)
        {
            // The full path is passed straight through, with no folder creation or clash handling.
            Serializer.SerializeXml(oSerializationObject, fullPath);
        }

        public static string GetFolderPath(string productFolder, string subProductFolder)
        {
            // Composes the path without ConfigAppDomain and without creating it.
            string strFolder = Path.Combine(productFolder, subProductFolder);
            string StrApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            return Path.Combine(StrApp, strFolder);
        }

        public static void DeleteFileByFullPath(string fullPath)
        {
            try
            {
                // File.Delete does not throw for a missing file, and any other failure is ignored
                // here.
                System.IO.File.Delete(fullPath);
            }
            catch (Exception)
            { }
        }
    }
}
