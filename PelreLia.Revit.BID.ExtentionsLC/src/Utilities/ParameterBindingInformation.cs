/*
 * Pairs a Revit parameter Definition with the Binding that attaches it.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
	public class ParameterBindingInformation
	{
		public Binding BindingType { get; set; }
		public Definition DefinitionInfo { get; set; }

		/// <summary>
		/// Leaves both properties null until they are assigned.
		/// </summary>
		public ParameterBindingInformation()
		{
		}

		public ParameterBindingInformation(Binding bindingType, Definition definitionInfo)
		{
			BindingType = bindingType;
			DefinitionInfo = definitionInfo;
		}
	}
}
