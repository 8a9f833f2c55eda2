/*
 * Makes sure a set of shared parameters is defined in a shared parameter file and bound to the
 * requested categories in a Revit project. CreateSharedParameters opens or creates the file and
 * group, reads the document's existing bindings for the requested names, and asks CheckBindings
 * whether any lacks categories; if so it makes one more pass through the DeleteIfExist path. It
 * then binds new parameters via InsertParameterBindings, adds missing categories to existing ones
 * and warns on type clashes. After adding to the active document it can repeat this in a project
 * made from a template named in an ini file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Ac.Gui.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    class MySharedParameters_vz
    {
        /// <summary>
        /// Holds the requested name, type, group, instance-or-type flag, visibility and categories;
        /// it shares its name with Revit's Definition, which is why the Revit type is written fully
        /// qualified in this class.
        /// </summary>
        public class Definition
        {
            public String Name;
            public ParameterType ParameterType;
            /// <summary>
            /// INVALID is kept when a constructor without a group is used, and is passed as is to
            /// ParameterBindings.Insert.
            /// </summary>
            public BuiltInParameterGroup ParameterGroup = BuiltInParameterGroup.INVALID;
            /// <summary>
            /// True unless the six-argument constructor says otherwise, so parameters get instance
            /// bindings by default.
            /// </summary>
            public Boolean InstanceParameter = true;
            public bool Visible = true;
            public CategorySet Categories;

            public Definition(String Name, ParameterType ParameterType, CategorySet Categories)
            {
                this.Name           = Name;
                this.ParameterType  = ParameterType;
                this.Categories     = Categories;
                this.Visible        = true;
            }
            //******************************************************************************
            public Definition(String Name, ParameterType ParameterType, CategorySet Categories, bool Visible)
            {
                this.Name           = Name;
                this.ParameterType  = ParameterType;
                this.Categories     = Categories;
                this.Visible        = Visible;
            }
            public Definition(String Name, ParameterType ParameterType, BuiltInParameterGroup ParameterGroup, CategorySet Categories, bool Visible)
            {
                this.Name = Name;
                this.ParameterType = ParameterType;
                this.ParameterGroup = ParameterGroup;
                this.Categories = Categories;
                this.Visible = Visible;
            }
            public Definition(String Name, ParameterType ParameterType, BuiltInParameterGroup ParameterGroup, Boolean InstanceParameter, CategorySet Categories, bool Visible)
            {
                this.Name = Name;
                this.ParameterType = ParameterType;
                this.ParameterGroup = ParameterGroup;
                this.InstanceParameter = InstanceParameter;
                this.Categories = Categories;
                this.Visible = Visible;
            }
        }

        /// <summary>
        /// Create DefinitionGroup
        /// </summary>
        private static DefinitionGroup CreateParametersDefinitionGroup(UIApplication app, string FileName, string GroupName, Dictionary<string, Definition> paramDefs, ref bool DeleteIfExist)
        {
            // The first pass uses the overload that rereads the file and empties it on a
            // visibility clash; after CheckBindings fails, DeleteIfExist is true and the overload
            // passing that flag to ApplicationData.GetFileName is used. The ref flag is only read
            // here.
            DefinitionFile definitionFile = null;
            if (!DeleteIfExist)
            {
                definitionFile = AccessOrCreateExternalSharedParameterFile(app, FileName, paramDefs);
            }
            else
            {
                definitionFile = AccessOrCreateExternalSharedParameterFile(app, FileName, DeleteIfExist);
            }
            if(definitionFile==null)
            {
                return null;
            }

            DefinitionGroups groups = definitionFile.Groups;
                        
            // The indexer gives null for an unknown group name, so a missing group is created and
            // then fetched again by name.
            DefinitionGroup oDefinitionGroup = groups[GroupName];
            if (oDefinitionGroup == null)
            {
                groups.Create(GroupName);
                oDefinitionGroup = groups[GroupName];
            }

            return oDefinitionGroup;
        }

        /// <summary>
        /// Create shared parameters
        /// </summary>
        public static void CreateSharedParameters(UIApplication app, String FileName, String GroupName, Dictionary<string, Definition> paramDefs, Document oDocument = null, bool RecreateParameterList = true)
        {
            Common.FormProgressThread.ProgressComment("Creating shared parameters file");
            bool DeleteIfExist = false;
            bool needAdd = false;
            DefinitionGroup oDefinitionGroup = null;
            Dictionary<string, CategorySet> definitionsNameVsCategorySetDic = null;
            Dictionary<string, Dictionary<int, ElementBinding>> bindingsDic = null;
            Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> definitionsDic = null;

            // Runs at most twice: the second pass sets needAdd, which makes the break condition
            // true whatever CheckBindings returns.
            while (true)
            {

                oDefinitionGroup = CreateParametersDefinitionGroup(app, FileName, GroupName, paramDefs, ref DeleteIfExist);
                if (oDefinitionGroup == null)
                {
                    return;
                }

                // Rebuilt each pass and keyed by paramDef.Name, while the binding scan tests the
                // keys of paramDefs, so each key must equal its Definition's Name or the lookups
                // below throw KeyNotFoundException.
                definitionsNameVsCategorySetDic = new Dictionary<string, CategorySet>();
                bindingsDic = new Dictionary<string, Dictionary<int, ElementBinding>>();
                definitionsDic = new Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>>();

                foreach (var paramDef in paramDefs.Values)
                {
                    definitionsNameVsCategorySetDic[paramDef.Name] = new CategorySet();
                    bindingsDic[paramDef.Name] = new Dictionary<int, ElementBinding>();
                    definitionsDic[paramDef.Name] = new Dictionary<int, Autodesk.Revit.DB.Definition>();
                }

                Common.FormProgressThread.ProgressComment("Checking shared parameters");

                DefinitionBindingMapIterator iter = null;
                // With no target document the active UI document is read, so one must be open.
                if (oDocument == null) {
                    iter = app.ActiveUIDocument.Document.ParameterBindings.ForwardIterator();
                }
                else
                {
                    iter = oDocument.ParameterBindings.ForwardIterator();
                }

                while (iter.MoveNext())
                {

                    Binding binding     = iter.Current as Binding;

                    Autodesk.Revit.DB.Definition itrDef   = iter.Key;
                    string itrName      = itrDef.Name;
                    if (paramDefs.ContainsKey(itrName) && binding is ElementBinding)
                    {
                        ElementBinding curElemBindng = binding as ElementBinding;

                        foreach (Category bindCat in curElemBindng.Categories)
                        {
                            // Categories from every binding of one name are merged into one set
                            // without duplicates, later used to find what is still missing.
                            if (!definitionsNameVsCategorySetDic[itrName].Contains(bindCat))
                            {
                                definitionsNameVsCategorySetDic[itrName].Insert(bindCat);
                            }
                        }
                        // The inner dictionaries act as lists indexed by count, so several
                        // definitions sharing a name land at 0, 1, 2; only entry 0 is type-checked
                        // later.
                        bindingsDic[itrName][bindingsDic[itrName].Count] = binding as ElementBinding;
                        definitionsDic[itrName][definitionsDic[itrName].Count] = itrDef;
                    }
                }


                Common.FormProgressThread.ProgressComment("Creating shared parameters");
                // Example: a parameter bound to Walls but requested for Walls and Doors makes
                // CheckBindings false, so the group is reopened with DeleteIfExist true and the
                // bindings are read again; needAdd then forces the exit.
                if (needAdd || CheckBindings(paramDefs, bindingsDic, definitionsDic, definitionsNameVsCategorySetDic)) break;
                else
                {
                    DeleteIfExist = true;
                    needAdd = true;
                    continue;
                }
            }

            bool added = false;
            foreach (var paramDef in paramDefs.Values)
            {
                if (bindingsDic[paramDef.Name].Count > 0)
                {
                    // Only the first definition found with this name is compared; a mismatch shows
                    // a message and leaves that parameter untouched.
                    if (definitionsDic[paramDef.Name][0].ParameterType != paramDef.ParameterType)
                    {
                        Microsoft.VisualBasic.Interaction.MsgBox("Shared parameter '" + paramDef.Name + "' already exists and has a wrong type.\r\n'" + paramDef.Name + "' must be type of '" + paramDef.ParameterType + "'.\r\nDelete this parameter and run configuration one more time.", Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Error");                     
                        continue;
                    }

                    string addCatStr = "";
                    bool addCats = false;

                    Definition curDef = paramDef;
                    CategorySet catSet = app.Application.Create.NewCategorySet();
                    foreach (Category cat in paramDef.Categories)
                    {
                                        
                        // catSet gathers only requested categories not yet bound under this name;
                        // with none, the parameter is skipped.
                        if (!definitionsNameVsCategorySetDic[paramDef.Name].Contains(cat))
                        {
                            addCatStr += cat.Name + "\r\n";
                            addCats = true;
                            catSet.Insert(cat);
                        }
                    }
                    if (!addCats) continue;

                    bool result = false;
                    try
                    {
                        // A copy of the caller's Definition holds only the newly added categories.
                        curDef = new Definition(paramDef.Name, paramDef.ParameterType, paramDef.ParameterGroup, paramDef.InstanceParameter, catSet, paramDef.Visible);

                        // The binding is inserted with only the missing categories; an exception
                        // is swallowed and, like a false result, leads to the message listing
                        // those categories.
                        result = InsertParameterBindings(app, oDocument, oDefinitionGroup, curDef);
                        added = true;
             
                    }
                    catch (Exception )
                    {

                    }
                    finally
                    {
                        if (!result)
                        {
                            Microsoft.VisualBasic.Interaction.MsgBox("Unable to add categories to existing shared parameter.\r\nShared parameter '" + paramDef.Name + "' already exists.\r\n\r\nDelete parameter and run configuration one more time or add these categories to parameter:\r\n" + addCatStr, Microsoft.VisualBasic.MsgBoxStyle.Exclamation, "Error");                       
                        }
                    }
                }
                else
                {
                    // Unbound names get a binding over all their requested categories; an
                    // exception here is not caught and leaves CreateSharedParameters.
                    InsertParameterBindings(app, oDocument, oDefinitionGroup, paramDef);
                    added = true;
                }
            }

            Common.FormProgressThread.ProgressComment("");
            try
            {
                // Only after an active-document run that added something; the recursive call
                // passes a document, so it never repeats this step.
                if (RecreateParameterList && added && oDocument == null)
                {
                    string iniName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                    // Swaps the extension of the executable path, so host.exe becomes host.ini in
                    // the same folder.
                    iniName = iniName.Substring(0, iniName.LastIndexOf(".") + 1) + "ini";
                    if (System.IO.File.Exists(iniName))
                    {
                        IniReader ini = new IniReader(iniName);
                        string TemplateFileName = ini.ReadString("Directories", "DefaultTemplate", "");
                        if (!String.IsNullOrEmpty(TemplateFileName))
                        {
                            // A relative template name is resolved against the ini's folder;
                            // Path.Combine keeps an absolute one as given.
                            TemplateFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(iniName), TemplateFileName);
                            if (System.IO.File.Exists(TemplateFileName))
                            {
                                // The new project receives the same parameters and is closed
                                // without saving; any exception in this block is swallowed.
                                oDocument = app.Application.NewProjectDocument(TemplateFileName);
                                CreateSharedParameters(app, FileName, GroupName, paramDefs, oDocument);
                                oDocument.Close(false);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { }
        }

        //******************************************************************************
        static Boolean CheckBindings(Dictionary<String, Definition> paramDefs, 
                                     Dictionary<string, Dictionary<int, ElementBinding>> pBindings, 
                                     Dictionary<string, Dictionary<int, Autodesk.Revit.DB.Definition>> pDefs, 
                                     Dictionary<string, CategorySet> pCatsBinded)
        {
            // Returns false once a parameter bound with the requested type lacks a requested
            // category; unbound names and type clashes pass here and are handled by the caller.
            foreach (var paramDef in paramDefs.Values)
            {
                if ((pBindings[paramDef.Name].Count > 0) && (pDefs[paramDef.Name][0].ParameterType == paramDef.ParameterType))
                {
                    bool addCats = false;
                    string addCatStr = "";
                    foreach (Category cat in paramDef.Categories)
                    {
                        if (!pCatsBinded[paramDef.Name].Contains(cat))
                        {
                            addCatStr += cat.Name + "\r\n";
                            addCats = true;
                        }
                    }

                    if (addCats)
                    {
                        return false;
                    }
                }
            }
            return true;
            
        }

        //******************************************************************************
        static Boolean InsertParameterBindings(UIApplication app, Document doc, DefinitionGroup informationCollection, Definition paramDef)
        {
            // An existing definition with this name is reused as is, so ParameterType and Visible
            // only apply when the name is new to the group.
            Autodesk.Revit.DB.Definition definition = informationCollection.Definitions[paramDef.Name];
            if (definition == null)
            {
                informationCollection.Definitions.Create(paramDef.Name, paramDef.ParameterType, paramDef.Visible);
                definition = informationCollection.Definitions[paramDef.Name];
            }
            ElementBinding oElementBinding = null;
            if (paramDef.InstanceParameter)
            {
                oElementBinding = app.Application.Create.NewInstanceBinding(paramDef.Categories);
            }
            else
            {
                oElementBinding = app.Application.Create.NewTypeBinding(paramDef.Categories);
            }
            Boolean result = false;
            // A null doc means the active document, as in CreateSharedParameters.
            if (doc == null)
            {
                result = app.ActiveUIDocument.Document.ParameterBindings.Insert(definition, oElementBinding, paramDef.ParameterGroup);
            }
            else
            {
                result = doc.ParameterBindings.Insert(definition, oElementBinding, paramDef.ParameterGroup);
            }
            return result;
        }

        public static DefinitionFile AccessOrCreateExternalSharedParameterFile(Autodesk.Revit.ApplicationServices.Application app, string SharedParameterFileName)
        {
            DefinitionFile result = null;
            // An empty Unicode file is written when none exists, then the application-wide
            // SharedParametersFilename is replaced and not restored.
            string fullName = ApplicationData.GetFileName(SharedParameterFileName, false);
            Microsoft.VisualBasic.Devices.Computer computer = new Microsoft.VisualBasic.Devices.Computer();
            if (!computer.FileSystem.FileExists(fullName))
            {
                computer.FileSystem.WriteAllText(fullName, string.Empty, false, System.Text.Encoding.Unicode);
            }
            app.SharedParametersFilename = fullName;
            result = app.OpenSharedParameterFile();
            return result;
        }

        public static DefinitionFile AccessOrCreateExternalSharedParameterFile(UIApplication app, string SharedParameterFileName, bool DeleteIfExist)
        {
            DefinitionFile result = null;
            // Same as the overload above except that DeleteIfExist is passed to
            // ApplicationData.GetFileName when resolving the path.
            string fullName = ApplicationData.GetFileName(SharedParameterFileName, DeleteIfExist);
            Microsoft.VisualBasic.Devices.Computer computer = new Microsoft.VisualBasic.Devices.Computer();
            if (!computer.FileSystem.FileExists(fullName))
            {
                computer.FileSystem.WriteAllText(fullName, string.Empty, false, System.Text.Encoding.Unicode);
            }
            app.Application.SharedParametersFilename = fullName;
            result = app.Application.OpenSharedParameterFile();
            return result;
        }

        public static DefinitionFile AccessOrCreateExternalSharedParameterFile(UIApplication app, string SharedParameterFileName, Dictionary<String, Definition> paramDefs)
        {
            DefinitionFile result = null;
            string fullName = ApplicationData.GetFileName(SharedParameterFileName, false);
            Microsoft.VisualBasic.Devices.Computer computer = new Microsoft.VisualBasic.Devices.Computer();
            if (!computer.FileSystem.FileExists(fullName))
            {
                computer.FileSystem.WriteAllText(fullName, string.Empty, false, System.Text.Encoding.Unicode);
            }
            else
            {
                // Rows are parsed only after the first line starting with *PARAM, compared
                // case-insensitively; the header itself is not parsed because the flag is set
                // after the row check.
                Boolean readOnSharedParameters = false;
                StreamReader fileReader = new StreamReader(fullName);
                string lineText = null;
                do
                {
                    lineText = fileReader.ReadLine();
                    if (lineText == null)
                    {
                        break;
                    }
                    if (readOnSharedParameters)
                    {
                        string[] values = lineText.Split("\t".ToCharArray());
                        // A row of exactly seven tab-separated fields whose third is Width and
                        // seventh is 1 gives name Width, visible true. A flag other than 0 or 1
                        // counts as not visible, and non-numeric text makes Convert.ToInt32 throw
                        // out of this method.
                        if (values.Length == 7)
                        {
                            Boolean visExist = false;
                            int vis = System.Convert.ToInt32(values[6]);
                            if (vis == 0)
                            {
                                visExist = false;
                            }
                            else
                            {
                                if (vis == 1)
                                {
                                    visExist = true;
                                }
                            }
                            string name = values[2];
                            if (paramDefs.ContainsKey(name))
                            {
                                // One stored visibility that differs from the request empties the
                                // file at the path GetFileName gives for true and stops reading,
                                // so definitions inserted later are created anew with
                                // paramDef.Visible.
                                if (visExist != paramDefs[name].Visible)
                                {
                                    fileReader.Close();
                                    fullName = ApplicationData.GetFileName(SharedParameterFileName, true);
                                    computer.FileSystem.WriteAllText(fullName, string.Empty, false, System.Text.Encoding.Unicode);
                                    break;
                                }
                            }
                        }
                    }
                    if (lineText.Length >= 6 && lineText.Substring(0, 6).ToUpper() == "*PARAM")
                    {
                        readOnSharedParameters = true;
                    }
                }
                while (lineText != null);
                fileReader.Close();
            }
            // The chosen path, possibly the emptied file, becomes the application's shared
            // parameter file.
            app.Application.SharedParametersFilename = fullName;
            result = app.Application.OpenSharedParameterFile();
            return result;
        }
    }
}
