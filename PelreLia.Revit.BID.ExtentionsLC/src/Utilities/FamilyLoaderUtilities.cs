using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.IO;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{           
    /// <summary>
    /// Static helpers that load family files into a Revit document and report the outcome through a
    /// LoadFamilyResult passed by reference.
    /// </summary>
    public class FamilyLoaderUtilities
    {
        /// <summary>
        /// Callers read this code after a load call; it is only set on the paths that assign it, so
        /// a caller should reset it first.
        /// </summary>
        public enum LoadFamilyResult
        {
            Unknown = 0,
            /// <summary>
            /// Revit's load methods return false both when the family is already in the document
            /// and when the load fails; this value covers both cases.
            /// </summary>
            AlreadyExistsOrRevitFailed = 1,
            FileNotFound = 2,
            LibraryNotFound = 3,
            Loaded = 4,
            ErrorInvalidOperationException = 5,
            /// <summary>
            /// Set only by LoadFamilySymbol, when a matching symbol is already in the active
            /// document and no load is attempted.
            /// </summary>
            AlreadyExists = 6
        }

        /// <summary>
        /// Loads a FamilySymbol into the current document, or returns the matching one already in it.
        /// </summary>
        /// <param name="application">The Revit application object</param>
        /// <param name="FileName">The full path to the family file (typically an RFA)</param>
        /// <param name="SymbolName">The name of the FamilySymbol within the family file to be loaded</param>
        /// <param name="ShowMessage">Determines whether to display an error message when the file is not found</param>
        /// <param name="resultCode">A result code detailing what happened (returned by reference).</param>
        public static FamilySymbol LoadFamilySymbol(UIApplication application, string FileName, string SymbolName, bool ShowMessage, ref LoadFamilyResult resultCode)
        {
            FamilySymbol familySymbol = null;

            if (File.Exists(FileName))
            {
                try
                {
                    // This is a full scan of every FamilySymbol in the active document, so its
                    // cost grows with model size.
                    var elementClasses = new FilteredElementCollector(application.ActiveUIDocument.Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();

                    // A match needs both the symbol name and the family name to be equal to the
                    // file name without its extension. For example, "C:\Lib\Door.rfa" with symbol
                    // "900" matches only the symbol "900" of a family named "Door". The comparison
                    // is case-sensitive.
                    var alreadyFindSymbol = elementClasses.Where(symbol => symbol.Name == SymbolName && symbol.Family.Name == Path.GetFileNameWithoutExtension(FileName));

                    // Where is lazy and never returns null, so the null check is redundant;
                    // Count() and First() each run the filter again.
                    if (alreadyFindSymbol != null && alreadyFindSymbol.Count() > 0)
                    {
                        resultCode = FamilyLoaderUtilities.LoadFamilyResult.AlreadyExists;

                        return alreadyFindSymbol.First();
                    }

                    // Load the family in to the project
                    if (familySymbol == null &&
                        (application.ActiveUIDocument.Document.LoadFamilySymbol(FileName, SymbolName, out familySymbol)))
                    {
                        resultCode = FamilyLoaderUtilities.LoadFamilyResult.Loaded;

                        return familySymbol;
                    }

                    // The file existed but Revit did not load the symbol, so null is returned with
                    // this code.
                    resultCode = FamilyLoaderUtilities.LoadFamilyResult.AlreadyExistsOrRevitFailed;

                    return null;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    // Here resultCode is set but execution falls through to the final return,
                    // which gives null.
                    resultCode = FamilyLoaderUtilities.LoadFamilyResult.ErrorInvalidOperationException;
                }
                catch (System.Exception ex)
                {
                    // Other exceptions are only logged and resultCode is left as it was, so the
                    // caller sees whatever value it passed in.
                    DebugUtilities.WriteLine(" LoadFamilySymbol(Autodesk.Revit.UI.UIApplication application  ", ex);
                }
            }
            else
            {
                // No message is shown here when ShowMessage is false, so the caller must check
                // resultCode.
                resultCode = LoadFamilyResult.FileNotFound;

                if (ShowMessage)
                    MessageBox.Show(Localization.GetString("messageLoadFamily003", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());
            }

            // This is reached only after a caught exception or a missing file, and familySymbol is
            // still null on both paths.
            return familySymbol;
        }

        /// <summary>
        /// Loads a Family into the current document.
        /// </summary>
        /// <param name="application">The Revit application object</param>
        /// <param name="FileName">The full path to the family file (typically an RFA)</param>
        /// <param name="ShowMessage">Determines whether to display messages about the load result</param>
        /// <param name="resultCode">A result code detailing what happened (returned by reference).</param>
        public static Family LoadFamily(UIApplication application, string FileName, bool ShowMessage, ref LoadFamilyResult resultCode)
        {
            // The whole body is inside the try, so the file check and any message box are covered
            // by the same handlers.
            try
            {
                Family family = null;

                if (File.Exists(FileName))
                {
                    // Load the family in to the project
                    if (application.ActiveUIDocument.Document.LoadFamily(FileName, out family))
                    {
                        resultCode = LoadFamilyResult.Loaded;

                        if (ShowMessage)
                            MessageBox.Show(Localization.GetString("messageLoadFamily001", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());

                        return family;
                    }
                    else
                    {
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;

                        if (ShowMessage)
                            MessageBox.Show(Localization.GetString("messageLoadFamily002", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());
                    }
                }
                else
                {
                    resultCode = LoadFamilyResult.FileNotFound;

                    if (ShowMessage)
                        MessageBox.Show(Localization.GetString("messageLoadFamily003", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                resultCode = LoadFamilyResult.ErrorInvalidOperationException;
            }
            catch (System.Exception ex)
            {
                // The log text names LoadFamily and not the method that raised the exception.
                DebugUtilities.WriteLine(" LoadFamily(Autodesk.Revit.UI.UIApplication application  ", ex);
            }
            
            // Every path that does not return a loaded family ends here with null.
            return null;
        }

        /// <summary>
        /// Loads a Family into the current document using load options that overwrite an existing family.
        /// </summary>
        /// <param name="application">The Revit application object</param>
        /// <param name="FileName">The full path to the family file (typically an RFA)</param>
        /// <param name="ShowMessage">Determines whether to display messages about the load result</param>
        /// <param name="resultCode">A result code detailing what happened (returned by reference).</param>
        public static Family LoadFamilyOverwriteExisting(UIApplication application, string FileName, bool ShowMessage, ref LoadFamilyResult resultCode)
        {
            // Unlike LoadFamily, this method has no separate handler for the Revit
            // InvalidOperationException. Every exception is only logged and resultCode is left as
            // it was.
            try
            {
                Family family = null;

                if (File.Exists(FileName))
                {
                    // These options are passed so that Revit can take over a family that is
                    // already in the document instead of returning false.
                    var familyLoadOptions = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.Forms.ChartParser.SampleFamilyLoadOptions();

                    // Load the family in to the project
                    if (application.ActiveUIDocument.Document.LoadFamily(FileName, familyLoadOptions, out family))
                    {
                        resultCode = LoadFamilyResult.Loaded;

                        if (ShowMessage)
                            MessageBox.Show(Localization.GetString("messageLoadFamily001", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());

                        return family;
                    }
                    else
                    {
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;

                        if (ShowMessage)
                            MessageBox.Show(Localization.GetString("messageLoadFamily002", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());
                    }
                }
                else
                {
                    resultCode = LoadFamilyResult.FileNotFound;

                    if (ShowMessage)
                        MessageBox.Show(Localization.GetString("messageLoadFamily003", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" LoadFamily(Autodesk.Revit.UI.UIApplication application  ", ex);
            }

            return null;
        }


        /// <summary>
        /// Loads a Family into the given document using load options that overwrite an existing family.
        /// </summary>
        /// <param name="doc">The Revit document to load the family into</param>
        /// <param name="FileName">The full path to the family file (typically an RFA)</param>
        /// <param name="ShowMessage">Determines whether to display messages about the load result</param>
        /// <param name="resultCode">A result code detailing what happened (returned by reference).</param>
        public static Family LoadFamilyOverwriteExisting(Document doc, string FileName, bool ShowMessage, ref LoadFamilyResult resultCode)
        {
            // This overload takes the Document directly, so it does not depend on there being an
            // active UI document.
            try
            {
                Family family = null;

                if (File.Exists(FileName))
                {
                    var familyLoadOptions = new PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.Forms.ChartParser.SampleFamilyLoadOptions();

                    // Load the family in to the project
                    if (doc.LoadFamily(FileName, familyLoadOptions, out family))
                    {
                        resultCode = LoadFamilyResult.Loaded;

                        if (ShowMessage)
                            MessageBox.Show(Localization.GetString("messageLoadFamily001", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());

                        return family;
                    }
                    else
                    {
                        resultCode = LoadFamilyResult.AlreadyExistsOrRevitFailed;

                        if (ShowMessage)
                            MessageBox.Show(Localization.GetString("messageLoadFamily002", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());
                    }
                }
                else
                {
                    resultCode = LoadFamilyResult.FileNotFound;

                    if (ShowMessage)
                        MessageBox.Show(Localization.GetString("messageLoadFamily003", FileName), PelreLia.Revit.BID.ExtentionsLC.Common.ConfigAppDomain.GetComponentDisplayName());
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" LoadFamily(Autodesk.Revit.UI.UIApplication application  ", ex);
            }

            return null;
        }
    }
}
