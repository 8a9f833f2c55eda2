using System;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// The value of a parameter saved before an element is changed (its type replaced, the
    /// element rebuilt), to be written back afterwards to the parameter of the same definition.
    /// </summary>
    public class ParameterInformation
    {
        public Definition definition;

        private readonly StorageType _storageType;
        private readonly object _value;
        private readonly bool _hasValue;

        public ParameterInformation(Parameter parameter)
        {
            definition = parameter.Definition;
            _storageType = parameter.StorageType;
            _hasValue = parameter.HasValue;
            switch (_storageType)
            {
                case StorageType.Double:
                    _value = parameter.AsDouble();
                    break;
                case StorageType.Integer:
                    _value = parameter.AsInteger();
                    break;
                case StorageType.String:
                    _value = parameter.AsString();
                    break;
                case StorageType.ElementId:
                    _value = parameter.AsElementId();
                    break;
            }
        }

        /// <summary>
        /// Writes the value back to the element's parameter of the same definition (a built-in
        /// parameter by its id, any other by its name). With checkForHasValue a value that was
        /// never set is not written. A missing or read-only parameter is left alone.
        /// </summary>
        public void RestoreParameter(Element element, bool checkForHasValue = false)
        {
            if (checkForHasValue && !_hasValue)
            {
                return;
            }
            InternalDefinition internalDefinition = definition as InternalDefinition;
            Parameter parameter = internalDefinition != null && internalDefinition.BuiltInParameter != BuiltInParameter.INVALID
                ? element.get_Parameter(internalDefinition.BuiltInParameter)
                : element.get_Parameter(definition.Name);
            SetValue(parameter);
        }

        /// <summary>
        /// Writes the value back to the parameter of the same definition of the (new) type.
        /// </summary>
        public void RestoreParameterType(ElementType elementType)
        {
            RestoreParameter(elementType);
        }

        /// <summary>
        /// Writes the value back to the element's parameter of the same name.
        /// </summary>
        public void RestoreParameterByName(Element element)
        {
            SetValue(element.get_Parameter(definition.Name));
        }

        private void SetValue(Parameter parameter)
        {
            if (parameter == null || parameter.IsReadOnly || parameter.StorageType != _storageType)
            {
                return;
            }
            switch (_storageType)
            {
                case StorageType.Double:
                    parameter.Set((double)_value);
                    break;
                case StorageType.Integer:
                    parameter.Set((int)_value);
                    break;
                case StorageType.String:
                    parameter.Set((string)_value ?? String.Empty);
                    break;
                case StorageType.ElementId:
                    parameter.Set((ElementId)_value);
                    break;
            }
        }
    }
}
