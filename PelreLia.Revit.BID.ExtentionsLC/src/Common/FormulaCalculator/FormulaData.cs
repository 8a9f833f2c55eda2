/*
 * Holds a formula definition for a Revit parameter (target parameter name, the parameter holding
 * serialized data, the formula text, variables and normative data) and moves it to and from
 * elements as XML stored in a parameter. Calculate connects these pieces. It loads the
 * FormulaCalculator file and requires exactly one definition for the requested parameter. Then,
 * for each element, it reads that element's own stored FormulaData, feeds each normative item to
 * CalculateValue, and writes a single double result into the parameter named by the stored data's
 * ParameterName. Elements with no stored XML, XML that deserializes to null, or anything other
 * than one result are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Normatives;
using System.Xml.Serialization;
using System.Reflection;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;



namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormulaCalculator
{

    public class FormulaData
    {
        public string ParameterName;
        public string FormulaDataParameterName;
        public string Formula;
        public List<Variable> Variables;
        public NormativeData NormativeData;

        /// <summary>
        /// Variables is always a new empty list, not a copy. NormativeData is deep-copied item by
        /// item only when includeNormativeData is true, otherwise it stays null; that path needs
        /// this.NormativeData and its items to be non-null.
        /// </summary>
        public FormulaData Clone(bool includeNormativeData)
        {
            var newItem = new FormulaData();
            newItem.ParameterName = this.ParameterName;
            newItem.FormulaDataParameterName = this.FormulaDataParameterName;
            newItem.Formula = this.Formula;
            newItem.Variables = new List<Variable>();
            if (includeNormativeData)
            {
                newItem.NormativeData = new NormativeData();
                newItem.NormativeData.NormativeDataItems = new List<NormativeDataItem>();
                foreach (var it in this.NormativeData.NormativeDataItems)
                {
                    newItem.NormativeData.NormativeDataItems.Add(new NormativeDataItem(it));
                }
            }
            return newItem;

        }



    

        /// <summary>
        /// Writes this object's XML into the element's parameter named by FormulaDataParameterName.
        /// Returns SetParameterValue's result, or false if an exception is logged.
        /// </summary>
        public bool Serialize(Autodesk.Revit.DB.Element element)
        {
            try
            {
                var xml = Serializer.SerializeXml(this);
                return ElementInfoCS.SetParameterValue(element, FormulaDataParameterName, xml);
                

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Serialize(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return false;
        }
        /// <summary>
        /// Returns null when the parameter is empty or when reading or deserializing throws.
        /// </summary>
        public static FormulaData Deserialize(Autodesk.Revit.DB.Element element, string parameterName)
        {

            try
            {
                var xml = ElementInfoCS.GetParameterValueString(element, parameterName);
                if (!string.IsNullOrEmpty(xml))
                {
                    return Serializer.DeserializeXml(xml, typeof(FormulaData)) as FormulaData;
                }


            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" Deserialize(Autodesk.Revit.DB.Element element, string parameterName)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Keeps every definition whose ParameterName matches exactly (case-sensitive) and can
        /// return several or none.
        /// </summary>
        public static List<FormulaData> GetFormulaData(Assembly assembly, Autodesk.Revit.DB.Document document, string FileName, string parameterName)
        {
            var fileName = ProgramData.GetFullPath(assembly, document, FileName);
            var calc = Serializer.DeserializeXml(typeof(FormulaCalculator), fileName) as FormulaCalculator;
            return calc.FormulaDataList.Where(item => item.ParameterName == parameterName).ToList();

        }

        public static void Calculate(Assembly assembly, Autodesk.Revit.DB.Document document, string FileName, string parameterName, List<Autodesk.Revit.DB.Element> elements)
        {
            var datas = GetFormulaData(assembly, document, FileName, parameterName);
            // No definition, or more than one, means no element is changed.
            if (datas.Count != 1) { return; }
            var data = datas[0];
            // From the file definition only the data parameter's name is used. The formula and
            // values come from each element's own stored XML.
            var dataParameterName = data.FormulaDataParameterName;
            foreach(var element in elements)
            {
                var s =  ElementInfoCS.GetParameterValueString(element, dataParameterName);
                if (string.IsNullOrEmpty(s)){continue;}
                var f = Serializer.DeserializeXml(s, typeof(FormulaData)) as FormulaData;
                
                    if (f == null) { continue; }
                    var parameters = new Dictionary<string, object>();
                    var values = new List<List<object>>();
                    // Each normative item becomes one named parameter with a one-value list. For
                    // example, A=2 and B=3 give parameters {A, B} with values [[2], [3]]. A
                    // repeated name makes Dictionary.Add throw, and nothing in Calculate catches
                    // that.
                    foreach(var i in (f.NormativeData != null && f.NormativeData.NormativeDataItems != null) ? f.NormativeData.NormativeDataItems : new List<NormativeDataItem>())
                    {
                        parameters.Add(i.Name, null);
                        var value = new List<object>();
                        value.Add(i.Value);
                        values.Add(value);
                    }

                    var formulaCalc = new CalculateValue.CalculateValue(parameters, values, Autodesk.Revit.DB.StorageType.Double);
                    formulaCalc.TextBoxParametersCalculateFormula.Text = f.Formula;
                    formulaCalc.Calculate();

                    var vals = formulaCalc.SelectedCalculatedValues;
                    // Only a single calculated value is converted to double and written. Zero or
                    // several leave the element unchanged.
                    if(vals.Count == 1)
                    {
                        var val = Convert.ToDouble(vals[0]);
                        ElementInfoCS.SetParameterValue(element, f.ParameterName, val);
                    }
                
            }
        }


        /// <summary>
        /// Returns the first normative item with an exactly matching name, or null when none
        /// matches. A missing NormativeData or item list is caught, logged, and also yields null.
        /// </summary>
        public NormativeDataItem GetItem(string name)
        {
            try
            {
                foreach(var it in this.NormativeData.NormativeDataItems)
                {
                    if(it.Name == name)
                    {
                        return it;

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            
            return null;
        }

    }
}
