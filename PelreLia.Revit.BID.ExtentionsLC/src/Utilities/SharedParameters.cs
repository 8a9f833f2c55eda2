using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Creates shared parameters in a shared-parameter file of the product's application-data
    /// folder and binds them to categories of a document. The outcome of the last call is kept
    /// in the static lists and texts below.
    /// </summary>
    public static class SharedParameters
    {
        public class Definition
        {
            public String Name;
            public ParameterType ParameterType;
            public CategorySet Categories;
            /// <summary>
            /// INVALID stays as the binding group unless a constructor sets one.
            /// </summary>
            public BuiltInParameterGroup ParameterGroup = BuiltInParameterGroup.INVALID;
            public bool Visible = true;
            /// <summary>
            /// Type parameter (type binding) instead of an instance parameter.
            /// </summary>
            public bool TypeParameter = false;

            public Definition(String name, ParameterType parameterType, CategorySet categories, bool visible)
            {
                this.Name = name;
                this.ParameterType = parameterType;
                this.Categories = categories;
                this.Visible = visible;
            }

            public Definition(String name, ParameterType parameterType, CategorySet categories, BuiltInParameterGroup parameterGroup)
                : this(name, parameterType, categories, true)
            {
                this.ParameterGroup = parameterGroup;
            }

            public Definition(String name, ParameterType parameterType, CategorySet categories, BuiltInParameterGroup parameterGroup, bool visible, bool typeParameter)
                : this(name, parameterType, categories, visible)
            {
                this.ParameterGroup = parameterGroup;
                this.TypeParameter = typeParameter;
            }
        }

        public static string tools4RevitSharedFile = "T4R_SharedParameters.txt";

        /// <summary>
        /// Names of the parameters created by the last CreateSharedParametersNew, one a line.
        /// </summary>
        public static string CreatedParameters = string.Empty;
        /// <summary>
        /// Names of the parameters that already existed at the last CreateSharedParametersNew,
        /// one a line.
        /// </summary>
        public static string ExistingParameters = string.Empty;
        /// <summary>
        /// What went wrong at the last call (a parameter of another type, a failed binding);
        /// empty when all went well.
        /// </summary>
        public static string ErrorMessage = string.Empty;
        /// <summary>
        /// Names found bound in the document at the last CheckSharedParameters.
        /// </summary>
        public static List<string> ExistingParametersList = new List<string>();
        /// <summary>
        /// Names still to be created (or to get categories) after the last CheckSharedParameters.
        /// </summary>
        public static List<string> NotCreatedParameters = new List<string>();

        /// <summary>
        /// Binds each definition to its categories in the document: a new parameter is written
        /// to the group of the shared-parameter file and bound; an existing one gets the
        /// categories it lacks; one of another type is left and reported.
        /// </summary>
        /// <param name="deleteIfExist">start from an empty shared-parameter file</param>
        /// <param name="showMessages">show the errors to the user as well</param>
        /// <param name="regenerate">regenerate the document afterwards</param>
        public static void CreateSharedParametersNew(Document document, string fileName, string groupName, Dictionary<string, Definition> paramDefs,
            bool deleteIfExist, bool showMessages, bool regenerate = false)
        {
            CreatedParameters = string.Empty;
            ExistingParameters = string.Empty;
            ErrorMessage = string.Empty;
            if (paramDefs == null || paramDefs.Count == 0)
            {
                return;
            }

            DefinitionGroup definitionGroup = GetDefinitionGroup(document, fileName, groupName, deleteIfExist);
            if (definitionGroup == null)
            {
                ErrorMessage = "Shared parameter file '" + fileName + "' cannot be opened.\n";
            }
            else
            {
                foreach (Definition paramDef in paramDefs.Values)
                {
                    try
                    {
                        CategorySet boundCategories;
                        Autodesk.Revit.DB.Definition existing = GetParametersDefinition(document.ParameterBindings, paramDef.Name, out boundCategories);
                        if (existing == null)
                        {
                            Autodesk.Revit.DB.Definition definition = GetOrCreateDefinition(definitionGroup, paramDef);
                            if (document.ParameterBindings.Insert(definition, NewBinding(document, paramDef, paramDef.Categories), paramDef.ParameterGroup))
                            {
                                CreatedParameters += paramDef.Name + "\n";
                            }
                            else
                            {
                                ErrorMessage += "Shared parameter '" + paramDef.Name + "' cannot be bound.\n";
                            }
                            continue;
                        }

                        if (existing.ParameterType != paramDef.ParameterType)
                        {
                            ErrorMessage += "Shared parameter '" + paramDef.Name + "' already exists and has a wrong type: it must be of type '" + paramDef.ParameterType + "'.\n";
                            continue;
                        }

                        CategorySet categories = new CategorySet();
                        bool addCategories = false;
                        if (boundCategories != null)
                        {
                            foreach (Category category in boundCategories)
                            {
                                categories.Insert(category);
                            }
                        }
                        foreach (Category category in paramDef.Categories)
                        {
                            if (category != null && !Contains(categories, category))
                            {
                                categories.Insert(category);
                                addCategories = true;
                            }
                        }
                        if (addCategories && !document.ParameterBindings.ReInsert(existing, NewBinding(document, paramDef, categories), paramDef.ParameterGroup))
                        {
                            ErrorMessage += "Unable to add categories to existing shared parameter '" + paramDef.Name + "'.\n";
                            continue;
                        }
                        ExistingParameters += paramDef.Name + "\n";
                    }
                    catch (Exception ex)
                    {
                        ErrorMessage += paramDef.Name + ": " + ex.Message + "\n";
                    }
                }
            }

            if (showMessages && !string.IsNullOrEmpty(ErrorMessage))
            {
                MessageBox.Show(ErrorMessage, Common.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            if (regenerate)
            {
                document.Regenerate();
            }
        }

        /// <summary>
        /// Sorts the definitions into those already bound in the document (ExistingParametersList)
        /// and those still to be created (NotCreatedParameters), and writes them to the group of
        /// the shared-parameter file. A bound parameter of another type is reported in
        /// ErrorMessage.
        /// </summary>
        /// <param name="deleteIfExist">start from an empty shared-parameter file</param>
        /// <param name="checkCategories">a bound parameter that lacks some of the categories counts as not created</param>
        public static void CheckSharedParameters(Document document, string fileName, string groupName, Dictionary<string, Definition> paramDefs,
            bool deleteIfExist, bool checkCategories)
        {
            ErrorMessage = string.Empty;
            ExistingParametersList = new List<string>();
            NotCreatedParameters = new List<string>();
            if (paramDefs == null || paramDefs.Count == 0)
            {
                return;
            }

            DefinitionGroup definitionGroup = GetDefinitionGroup(document, fileName, groupName, deleteIfExist);
            foreach (Definition paramDef in paramDefs.Values)
            {
                CategorySet boundCategories;
                Autodesk.Revit.DB.Definition existing = GetParametersDefinition(document.ParameterBindings, paramDef.Name, out boundCategories);
                if (existing == null)
                {
                    if (definitionGroup != null)
                    {
                        GetOrCreateDefinition(definitionGroup, paramDef);
                    }
                    NotCreatedParameters.Add(paramDef.Name);
                    continue;
                }
                if (existing.ParameterType != paramDef.ParameterType)
                {
                    ErrorMessage += "Shared parameter '" + paramDef.Name + "' already exists and has a wrong type: it must be of type '" + paramDef.ParameterType + "'.\n";
                    continue;
                }
                bool allCategories = true;
                if (checkCategories)
                {
                    foreach (Category category in paramDef.Categories)
                    {
                        if (category != null && (boundCategories == null || !Contains(boundCategories, category)))
                        {
                            allCategories = false;
                        }
                    }
                }
                if (allCategories)
                {
                    ExistingParametersList.Add(paramDef.Name);
                }
                else
                {
                    NotCreatedParameters.Add(paramDef.Name);
                }
            }
        }

        /// <summary>
        /// The definition bound in the document under the name, with the categories of its
        /// binding; null when no parameter of that name is bound.
        /// </summary>
        public static Autodesk.Revit.DB.Definition GetParametersDefinition(BindingMap parameterBindings, string name, out CategorySet categorySet)
        {
            categorySet = null;
            DefinitionBindingMapIterator iterator = parameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                Autodesk.Revit.DB.Definition definition = iterator.Key;
                if (definition != null && definition.Name == name)
                {
                    ElementBinding binding = iterator.Current as ElementBinding;
                    if (binding != null)
                    {
                        categorySet = binding.Categories;
                    }
                    return definition;
                }
            }
            return null;
        }

        /// <summary>
        /// The group of the shared-parameter file (in the product's application-data folder),
        /// created when missing. The application's shared-parameter file setting is put back
        /// afterwards.
        /// </summary>
        private static DefinitionGroup GetDefinitionGroup(Document document, string fileName, string groupName, bool deleteIfExist)
        {
            string fullName = ApplicationData.GetFileName(fileName, deleteIfExist);
            if (!File.Exists(fullName))
            {
                File.WriteAllText(fullName, string.Empty, Encoding.Unicode);
            }
            Autodesk.Revit.ApplicationServices.Application application = document.Application;
            string previousFileName = application.SharedParametersFilename;
            try
            {
                application.SharedParametersFilename = fullName;
                DefinitionFile definitionFile = application.OpenSharedParameterFile();
                if (definitionFile == null)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(groupName))
                {
                    groupName = Common.ConfigAppDomain.GetComponentDisplayName();
                }
                DefinitionGroup definitionGroup = definitionFile.Groups[groupName];
                if (definitionGroup == null)
                {
                    definitionGroup = definitionFile.Groups.Create(groupName);
                }
                return definitionGroup;
            }
            finally
            {
                application.SharedParametersFilename = previousFileName;
            }
        }

        private static Autodesk.Revit.DB.Definition GetOrCreateDefinition(DefinitionGroup definitionGroup, Definition paramDef)
        {
            Autodesk.Revit.DB.Definition definition = definitionGroup.Definitions[paramDef.Name];
            if (definition == null)
            {
                definition = definitionGroup.Definitions.Create(paramDef.Name, paramDef.ParameterType, paramDef.Visible);
            }
            return definition;
        }

        private static ElementBinding NewBinding(Document document, Definition paramDef, CategorySet categories)
        {
            if (paramDef.TypeParameter)
            {
                return document.Application.Create.NewTypeBinding(categories);
            }
            return document.Application.Create.NewInstanceBinding(categories);
        }

        private static bool Contains(CategorySet categories, Category category)
        {
            foreach (Category item in categories)
            {
                if (item.Id.IntegerValue == category.Id.IntegerValue)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
