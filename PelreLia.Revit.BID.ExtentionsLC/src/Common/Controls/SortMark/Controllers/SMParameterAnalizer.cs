/*
 * Builds the list of parameters a user can pick for sorting or marking a set of Revit elements.
 * CollectParameters first reduces the elements to one representative per object type (and per
 * rebar shape) with GetElementsWithUniqueObjectTypes. It then gathers each representative's
 * instance and type parameters with CollectElementPublicParameters, and runs
 * CollectCheckPredefinedParams to update DisplayName and Exists in place on configured parameter
 * objects. Room and from/to-room entries are added with Exists forced true, and RemoveNotExisting
 * runs once at the end, after every flag has been set.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controllers
{
    class SMParameterAnalizer
    {
        /// <summary>
        /// Keeps the first element seen for each object type and drops later ones, so parameters
        /// are read once per type. Elements whose object type is null are always kept. Rebar is
        /// also split by shape: a rebar with a shape is kept if its type or its shape is new, and a
        /// rebar without a shape is always kept. Example: rebars A(T1,S1), B(T1,S2), C(T1,S1),
        /// D(T2,S1) give A, B and D; C is dropped because T1 and S1 were both already recorded.
        /// Input order decides which element represents a type.
        /// </summary>
        public static List<Element> GetElementsWithUniqueObjectTypes(List<Element> elements)
        {
            var uniqueElements = new List<Element>();
            // Shared by the rebar and non-rebar branches, so a rebar and another element with the
            // same type element count as one type.
            var checkedObjectTypesOfElements = new ElementSet();
            var checkedRebarShapes = new ElementSet();
            foreach (var element in elements)
            {
                var objectType = ElementInfoCS.GetObjectTypeAsElement(element);
                if (objectType != null)
                {
                    if (element is Autodesk.Revit.DB.Structure.Rebar)
                    {
                        var rebar = element as Autodesk.Revit.DB.Structure.Rebar;
                        if (rebar.RebarShape != null)
                        {
                            if (!checkedObjectTypesOfElements.Contains(objectType))
                            {
                                uniqueElements.Add(element);
                                checkedObjectTypesOfElements.Insert(objectType);

                                // The shape is recorded even when the type is new, so a later
                                // rebar of an already seen type with this shape is skipped.
                                if (!checkedRebarShapes.Contains(rebar.RebarShape))
                                {
                                    checkedRebarShapes.Insert(rebar.RebarShape);
                                }
                            }
                            else
                            {
                                if (!checkedRebarShapes.Contains(rebar.RebarShape))
                                {
                                    uniqueElements.Add(element);
                                    checkedRebarShapes.Insert(rebar.RebarShape);
                                }
                                else
                                {
                                    // skip
                                }
                            }
                        }
                        else
                        {
                            uniqueElements.Add(element);
                        }
                    }
                    else
                    {
                        if (!checkedObjectTypesOfElements.Contains(objectType))
                        {
                            uniqueElements.Add(element);
                            checkedObjectTypesOfElements.Insert(objectType);
                        }
                        else
                        {
                            // skip
                        }
                    }
                }
                else
                {
                    uniqueElements.Add(element);
                }
            }
            return uniqueElements;
        }

        /// <summary>
        /// Starts from the config's built-in parameters, adds the storable parameters found on the
        /// representative elements and their types through AddRangeIfNotContains, adds room
        /// entries, and finally prunes with RemoveNotExisting.
        /// </summary>
        public static SMParameters CollectParameters(SMConfig config, List<Element> elements)
        {
            // Localized labels with English fallbacks; they become the prefix of every DisplayName
            // built below, e.g. "Type: Width".
            string prefix = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Instance", "Instance");
            string prefixType = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Type", "Type");
            string prefixFamily = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Family", "Family");
            string prefixHost = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Host", "Host");
            string prefixSpace = Ac.Mui.Localization.GetString("SortMark_ParameterPrefix_Space", "Space");

            List<Element> elementsWithUniqueObjectTypes = GetElementsWithUniqueObjectTypes(elements);

            var buildInParameters = config.GetBuildInParameters();
            
            var possibleParameters = new SMParameters();
            possibleParameters.Add(config.PredefinedParameters.ParameterSortMark);

            var result = new SMParameters();
            // Built-in parameters go into result before the loop, while
            // CollectCheckPredefinedParams later edits DisplayName and Exists on the same objects
            // held by buildInParameters.
            result.AddRangeIfNotContains(buildInParameters);
            foreach (var element in elementsWithUniqueObjectTypes)
            {
                result.AddRangeIfNotContains(CollectElementPublicParameters(config, element, SMParameter.ParameterSource.Instance, prefix, prefixType, prefixFamily, prefixHost, prefixSpace));
                var objectType = ElementInfoCS.GetObjectTypeAsElement(element);
                if (objectType != null)
                {
                    result.AddRangeIfNotContains(CollectElementPublicParameters(config, objectType, SMParameter.ParameterSource.Type, prefix, prefixType, prefixFamily, prefixHost, prefixSpace));
                }
                // Runs once per representative element, and Exists is only ever set to true there,
                // so a built-in parameter found on any one element stays marked.
                CollectCheckPredefinedParams(element, buildInParameters, prefix, prefixType, prefixFamily, prefixHost, prefixSpace);

                CollectCheckPredefinedParams(element, possibleParameters, prefix, prefixType, prefixFamily, prefixHost, prefixSpace);

                #region Check Room names
                // Room number and name are offered for every element kind; SMParameterReader
                // resolves their values later and returns null where no room or space is found.
                config.PredefinedParameters.ParameterRoomNumber.Exists = true;
                result.AddIfNotContains(config.PredefinedParameters.ParameterRoomNumber);
                config.PredefinedParameters.ParameterRoomName.Exists = true;
                result.AddIfNotContains(config.PredefinedParameters.ParameterRoomName);
                #endregion

                #region Check FromRoom and ToRoom names by element type
                // From/to-room entries are added only when at least one representative is a
                // FamilyInstance, which matches the reader, since it answers them only for
                // FamilyInstance elements.
                if (element is Autodesk.Revit.DB.FamilyInstance)
                {
                    config.PredefinedParameters.ParameterFromRoomNumber.Exists = true;
                    result.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomNumber);
                    config.PredefinedParameters.ParameterFromRoomName.Exists = true;
                    result.AddIfNotContains(config.PredefinedParameters.ParameterFromRoomName);
                    config.PredefinedParameters.ParameterToRoomNumber.Exists = true;
                    result.AddIfNotContains(config.PredefinedParameters.ParameterToRoomNumber);
                    config.PredefinedParameters.ParameterToRoomName.Exists = true;
                    result.AddIfNotContains(config.PredefinedParameters.ParameterToRoomName);
                }
                #endregion
            }
            // Must stay after the loop so that every Exists flag is final before pruning.
            result.RemoveNotExisting();
            return result;
        }

        /// <summary>
        /// Wraps each parameter of element whose storage is String, Integer, Double or ElementId
        /// (so StorageType.None is excluded) and whose definition name is not "Level" in a new
        /// SMParameter with Exists true. CollectParameters passes only Instance and Type; the other
        /// switch branches build host and space labels such as "Instance: Host - Width".
        /// </summary>
        private static SMParameters CollectElementPublicParameters(SMConfig config, Element element, SMParameter.ParameterSource source, string prefixInstance, string prefixType, string prefixFamily, string prefixHost, string prefixSpace)
        {
            var parameters = new SMParameters();

            foreach (Autodesk.Revit.DB.Parameter parameter in element.Parameters)
                if ((parameter.StorageType == StorageType.String || parameter.StorageType == StorageType.Integer
                    || parameter.StorageType == StorageType.Double || parameter.StorageType == StorageType.ElementId) && parameter.Definition.Name != "Level")
                {
                    var param = new SMParameter();
                    param.Type = SMParameter.ParameterType.Parameter;
                    param.InternalName = parameter.Definition.Name;
                    param.Source = source;
                    switch (param.Source)
                    {
                        case SMParameter.ParameterSource.Instance:
                            param.DisplayName = prefixInstance + ": " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.Type:
                            param.DisplayName = prefixType + ": " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.Family:
                            param.DisplayName = prefixFamily + ": " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.FromHost:
                            param.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.FromHostType:
                            param.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameter.Definition.Name;
                            break;
                        case SMParameter.ParameterSource.FromSpace:
                            param.DisplayName = prefixInstance + ": " + prefixSpace + " - " + parameter.Definition.Name;
                            break;
                    }
                    // These casts require SMParameter.ParameterStorageType to share numeric values
                    // with Revit's StorageType. ElementId parameters are displayed as String,
                    // which SMParameterReader turns into the referenced element's name.
                    param.StorageType = (SMParameter.ParameterStorageType)parameter.StorageType;
                    param.DisplayType = (SMParameter.ParameterStorageType)((parameter.StorageType == StorageType.ElementId) ? StorageType.String : parameter.StorageType);
                    param.Exists = true;
                    parameters.Add(param);
                }
            return parameters;
        }

        /// <summary>
        /// For each candidate, finds the element that param.Source points to (the element, its
        /// type, its family, its host, the host's type or its space) and looks the parameter up by
        /// name or by BuiltInParameter. When the parameter exists with the same storage type, it
        /// refreshes DisplayName with the localized prefix and sets Exists. Candidates with no
        /// matching element or parameter are left unchanged.
        /// </summary>
        private static void CollectCheckPredefinedParams(Element element, SMParameters parametersToCheck, string prefixInstance, string prefixType, string prefixFamily, string prefixHost, string prefixSpace)
        {
            foreach (var param in parametersToCheck)
            {
                var element1 = default(Element);
                switch (param.Source)
                {
                    case SMParameter.ParameterSource.Instance:
                        element1 = element;
                        break;
                    case SMParameter.ParameterSource.Type:
                        element1 = ElementInfoCS.GetObjectTypeAsElement(element); 
                        break;
                    case SMParameter.ParameterSource.Family:
                        if (element is Autodesk.Revit.DB.FamilyInstance)
                        {
                            var instance = element as Autodesk.Revit.DB.FamilyInstance;
                            if (instance.Symbol != null)
                            {
                                element1 = instance.Symbol.Family;
                            }
                        }
                        break;
                    case SMParameter.ParameterSource.FromHost:
                        var hostInfo = ElementInfoCS.GetHostData(element);
                        element1 = hostInfo.HostElement;
                        break;
                    case SMParameter.ParameterSource.FromHostType:
                        var hostInfo2 = ElementInfoCS.GetHostData(element);
                        if (hostInfo2.HostElement != null)
                        {
                            element1 = ElementInfoCS.GetObjectTypeAsElement(hostInfo2.HostElement);
                        }
                        break;
                    case SMParameter.ParameterSource.FromSpace:
                        ElementInfoCS spaceInfo = new ElementInfoCS(element, true);
                        element1 = spaceInfo.Space;
                        break;
                }
                if (element1 != null)
                {
                
                    Parameter parameter = null;
                    switch (param.Type)
                    {
                        case SMParameter.ParameterType.Parameter:
                            parameter = element1.get_Parameter(param.InternalName);
                            break;
                        case SMParameter.ParameterType.BuildInParameter:
                            // Enum.Parse throws if InternalName is not a BuiltInParameter member
                            // name, so built-in entries must store the enum name.
                            var builtInParameter = (BuiltInParameter)(System.Enum.Parse(typeof(BuiltInParameter), param.InternalName));
                            parameter = element1.get_Parameter(builtInParameter);
                            break;
                    }
                    // example: Revit.Door.Lock in ceiling doesn't find
                    if (parameter != null && (int)param.StorageType == (int)parameter.StorageType)
                    {
                        // Reached only when the parameter exists and its storage type matches when
                        // compared as int; a same-named parameter with a different storage type
                        // does not count as existing.
                        switch (param.Source)
                        {
                            case SMParameter.ParameterSource.Instance:
                                param.DisplayName = prefixInstance + ": " + parameter.Definition.Name;
                                break;
                            case SMParameter.ParameterSource.Type:
                                param.DisplayName = prefixType + ": " + parameter.Definition.Name;
                                break;
                            case SMParameter.ParameterSource.Family:
                                param.DisplayName = prefixFamily + ": " + parameter.Definition.Name;
                                break;
                            case SMParameter.ParameterSource.FromHost:
                                param.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameter.Definition.Name;
                                break;
                            case SMParameter.ParameterSource.FromHostType:
                                param.DisplayName = prefixInstance + ": " + prefixHost + " - " + parameter.Definition.Name;
                                break;
                            case SMParameter.ParameterSource.FromSpace:
                                param.DisplayName = prefixInstance + ": " + prefixSpace + " - " + parameter.Definition.Name;
                                break;
                        }
                        param.Exists = true;
                    }
                }
            }
        }
    }
}
