/*
 * Finds Revit shared parameters through a document's parameter bindings, tests whether a parameter
 * definition is marked invisible, and checks whether a text value fits a parameter's storage type.
 * The shared-parameter search walks the binding map and then samples the first element of each
 * bound category to get a live Parameter, because the binding map holds only definitions. The
 * Parameter overload of IsParameterHidden delegates to the Definition overload.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class ParameterUtilities
    {
        /// <summary>
        /// Returns the shared Parameter found through the first binding whose definition name
        /// equals parameterName, or null. Any error outside the per-category lookup is logged and
        /// gives null.
        /// </summary>
        public static Parameter GetSharedParameterFromProject(Document document, string parameterName)
        {
            try
            {
                BindingMap bindingMap = document.ParameterBindings;
                DefinitionBindingMapIterator iterator = null;
                iterator = bindingMap.ForwardIterator();

                while (iterator.MoveNext())
                {
                    // Only the first matching name is examined. Once its categories have been
                    // tried the method returns, so a later binding with the same name is never
                    // reached.
                    if ((iterator.Key != null) && (iterator.Key.Name == parameterName))
                    {

                        CategorySet categories = null;
                        // A binding is either an instance binding or a type binding, and both
                        // expose the categories the parameter is attached to. Any other kind
                        // leaves categories null, and the method returns null.
                        InstanceBinding instanceBind = iterator.Current as InstanceBinding;
                        TypeBinding typeBind = null;
                        if (instanceBind != null)
                        {
                            categories = instanceBind.Categories;
                        }
                        else
                        {
                            typeBind = iterator.Current as TypeBinding;
                            if (typeBind != null)
                            {
                                categories = typeBind.Categories;
                            }
                        }
                        if (categories != null)
                        {
                            foreach (Category category in categories)
                            {
                                if (category.AllowsBoundParameters)
                                {
                                    try
                                    {
                                        // FirstElement returns null for a category with no
                                        // elements, and the exception that follows is caught so
                                        // the next category is tried. A parameter with the same
                                        // name that is not shared is passed over.
                                        FilteredElementCollector firstElementInCat = new FilteredElementCollector(document);                                        
                                        Parameter retVal = firstElementInCat.OfCategoryId(category.Id).FirstElement().get_Parameter(parameterName);
                                        if (retVal != null)
                                        {
                                            if (retVal.IsShared)
                                            {
                                                return retVal;
                                            }
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                        return null;
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugUtilities.WriteLine(" GetParametersDefinition(Autodesk.Revit.DB.BindingMap bm, string name, out CategorySet categories)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the Visible flag from internal or external definitions. A null definition or any
        /// other kind counts as visible, while an exception makes it count as hidden.
        /// </summary>
        public static bool IsParameterHidden(Definition parameterDefinition)
        {
            try
            {
                if (parameterDefinition is InternalDefinition)
                {
                    if (!((InternalDefinition)parameterDefinition).Visible)
                        return true;
                    return false;
                }
                else if (parameterDefinition is ExternalDefinition)
                {
                    if (!((ExternalDefinition)parameterDefinition).Visible)
                        return true;
                    return false;
                }
                else
                    return false;
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// A null parameter throws when its Definition is read, and the catch then reports it as
        /// hidden.
        /// </summary>
        public static bool IsParameterHidden(Parameter parameter)
        {
            try
            {
                return IsParameterHidden(parameter.Definition);
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// Returns false only when the text cannot be parsed for the target type. isDouble takes
        /// priority over storageType, so a Double parameter accepts any text unless isDouble is
        /// true. The storage types None, String, Double and ElementId reach no check and return
        /// true.
        /// </summary>
        public static bool ValidateValue(bool isDouble, StorageType storageType, ParameterType parameterType, string value)
        {
            if(isDouble)
            {
                double tmpD = 0;
                // Parsing follows the current culture's decimal and group separators.
                if (!double.TryParse(value, out tmpD))
                {
                    return false;
                }
            }
            else if (storageType != StorageType.None)
            {
                switch (storageType)
                {
                    case StorageType.Integer:
                        if (parameterType == ParameterType.YesNo)
                        {
                            // Yes/No values must be the word true or false, in any letter case, so
                            // "1" or "yes" fail.
                            if (!value.ToLower().Equals("true") && !value.ToLower().Equals("false"))
                            {
                                return false;
                            }                                
                        }
                        else
                        {
                            int tmpI = 0;
                            // Other integer parameters need whole-number text within the Int32
                            // range, so "3.0" fails.
                            if (!int.TryParse(value, out tmpI))
                            {
                                return false;
                            }
                        }
                      
                        break;
                    case StorageType.String:
                        
                        break;
                }
            }           
            return true;
        }
    }
}
