using System.Collections.Generic;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.ParameterDefinitions
{
    /// <summary>
    /// A category a parameter definition is bound to, as stored in the definitions file.
    /// </summary>
    public class Category
    {
        public BuiltInCategory Id;
    }

    /// <summary>
    /// One parameter of the definitions file (ParameterDefinitions): its name, type, group, the
    /// categories it is bound to and the value to write, in the unit ValueDUT.
    /// </summary>
    public class ParameterDefinition
    {
        public string Name;
        public ParameterType ParameterType;
        public BuiltInParameterGroup ParameterGroup = BuiltInParameterGroup.INVALID;
        public List<Category> Categories = new List<Category>();
        public string Value;
        public DisplayUnitType ValueDUT = DisplayUnitType.DUT_GENERAL;

        /// <summary>
        /// True when the parameter of that name bound in the document is a project parameter,
        /// False when it is a shared parameter, UseDefault when no such parameter is bound.
        /// </summary>
        public TriState IsProjectParameter(Document document, string name)
        {
            DefinitionBindingMapIterator iterator = document.ParameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                Definition definition = iterator.Key;
                if (definition != null && definition.Name == name)
                {
                    return definition is ExternalDefinition ? TriState.False : TriState.True;
                }
            }
            return TriState.UseDefault;
        }
    }
}
