/*
 * Builds a DataTable with one row per element. It first registers column definitions in
 * allParameters: fixed element fields, the typed columns of the incoming dataTable, and every
 * instance and type parameter found. Then it creates typed columns, fills each row from the
 * element's fields and parameter values, and finally overwrites matching rows with values taken
 * from dataTable by Id. allParameters, commonParameters and hiddenColumns are changed in place, so
 * callers see the added entries. When the progress bar is shown, cancelling makes the method
 * return null.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ac.Gui.Forms;
using Ac.Mui;
using Autodesk.Revit.DB;

using Exception = System.Exception;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
	/// <summary>
	/// Description of ElementsToDataTableSpecific.
	/// </summary>
	public class ElementsToDataTableSpecific
	{
		/// <summary>
		/// Decides whether the Progress window is shown and whether its cancel flag is checked
		/// during the build.
		/// </summary>
		bool showProgressBar;
		public ElementsToDataTableSpecific(bool showProgressBar)
		{
			this.showProgressBar = showProgressBar;
		}

		/// <summary>
		/// Returns a new table and leaves dataTable untouched; it only reads from dataTable, for
		/// column types and for values merged in by Id. Because the fixed entries below are
		/// inserted with Dictionary.Add, allParameters must not already hold any of those names, or
		/// Add throws.
		/// </summary>
		public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, DataTable dataTable, HashSet<string> notReadOnlySpecificParameters)
		{
			// wypelnienie tabeli danymi zawwierajacymi informacje o elementach

			DataTable myResult = new DataTable();

			// Hidden column holding the source ElementInfoCS, so a row can be traced back to its
			// element.
			myResult.Columns.Add("ZALTEZAElementHid", typeof(ElementInfoCS));
			hiddenColumns.Add("ZALTEZAElementHid");




			// Hidden column holding the per-row set of parameter names that are treated as
			// editable, built in the second pass below.
			myResult.Columns.Add("ZALTEZAElementHIDParameters", typeof(HashSet<string>));
			hiddenColumns.Add("ZALTEZAElementHIDParameters");



			// Pseudo-parameters for element fields that are not Revit parameters. They get columns
			// like real parameters and are filled from ElementInfoCS properties further down.
			allParameters.Add("Type", GlobalValuesBID.GetTypeParameterInfo());
			allParameters.Add("Document", new ParameterInfo("Document", StorageType.String, "globalCaptionDocument"));
			allParameters.Add("Id", new ParameterInfo("Id", StorageType.Integer, "globalCaptionId"));

			allParameters.Add("Category", new ParameterInfo("Category", StorageType.String, "globalCaptionCategory"));
			allParameters.Add("Phase", new ParameterInfo("Phase", StorageType.String, "globalCaptionPhase"));
			allParameters.Add("Family", new ParameterInfo("Family", StorageType.String, "globalCaptionFamily"));
			allParameters.Add("Level", new ParameterInfo("Level", StorageType.String, "globalCaptionLevel"));

			allParameters.Add("Department", new ParameterInfo("Department", StorageType.String, "globalCaptionDepartment"));
			allParameters.Add("Room Name", new ParameterInfo("Room Name", StorageType.String, "globalCaptionRoomName"));
			allParameters.Add("Room Number", new ParameterInfo("Room Number", StorageType.String, "globalCaptionRoomNumber"));

			allParameters.Add("Functionality", new ParameterInfo("Functionality", StorageType.String, "globalCaptionFunctionality"));
			allParameters.Add("Host Family", new ParameterInfo("Host Family", StorageType.String, "globalCaptionHostFamily"));
			allParameters.Add("Host Type", new ParameterInfo("Host Type", StorageType.String, "globalCaptionHostType"));
			allParameters.Add("Host Mark", new ParameterInfo("Host Mark", StorageType.String, "globalCaptionHostMark"));
			allParameters.Add("Host ID", new ParameterInfo("Host ID", StorageType.String, "globalCaptionHostID"));
			allParameters.Add("Space Name", new ParameterInfo("Space Name", StorageType.String, "globalCaptionSpaceName"));
			allParameters.Add("Space Number", new ParameterInfo("Space Number", StorageType.String, "globalCaptionSpaceNumber"));
			allParameters.Add("Zone Name", new ParameterInfo("Zone Name", StorageType.String, "globalCaptionZoneName"));

			if (showProgressBar)
			{
				Progress.Show(true);
				Progress.ProgressMargue();
				Progress.ShowCancelButton();
			}

			// Registers each column of the incoming table so that the result gets a column to
			// receive its values in the merge at the end. Only int, double, string and bool
			// columns are registered, and bool is stored as Integer. Names already known keep
			// their existing definition, and the id column is skipped in any letter case.
			for (int i = 0; i < dataTable.Columns.Count; i++)
			{
				if (dataTable.Columns[i].ColumnName.ToLower() != "id")  // bo getDefault wyjatkiem id
				{
					if (dataTable.Columns[i].DataType == typeof(int))
					{
						if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
						{
							allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, StorageType.Integer));
						}
					}
					else if (dataTable.Columns[i].DataType == typeof(double))
					{
						if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
						{
							allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, StorageType.Double));
						}
					}
					else if (dataTable.Columns[i].DataType == typeof(string))
					{
						if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
						{
							allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, StorageType.String));
						}
					}
					else if (dataTable.Columns[i].DataType == typeof(bool))
					{
						if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
						{
							allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, StorageType.Integer)); // uwaga na length dla notekspady
						}
					}
				}
			}

			HashSet<string> parameterNamesHash = new HashSet<string>();
			// Runs at most once. The final break always ends it, so cancellation can jump straight
			// to the cleanup after the loop. Without a progress bar the condition is always true.
			while (!showProgressBar || !Progress.WasTerminatedByUser)
			{
				foreach (ElementInfoCS element in elements)
				{
					// Starts from the fixed field names so they are never removed from
					// commonParameters by the filtering below.
					parameterNamesHash.Clear();
					parameterNamesHash.Add("Type");
					parameterNamesHash.Add("Document");
					parameterNamesHash.Add("Id");
					parameterNamesHash.Add("Category");
					parameterNamesHash.Add("Phase");
					parameterNamesHash.Add("Family");
					parameterNamesHash.Add("Level");
					parameterNamesHash.Add("Room Name");
					parameterNamesHash.Add("Room Number");
					parameterNamesHash.Add("Functionality");
					parameterNamesHash.Add("Host Family");
					parameterNamesHash.Add("Host Type");
					parameterNamesHash.Add("Host Mark");
					parameterNamesHash.Add("Host ID");
					parameterNamesHash.Add("Space Name");
					parameterNamesHash.Add("Space Number");
					parameterNamesHash.Add("Zone Name");
					foreach (Parameter parameter in element.Element.Parameters)
					{
						if (!allParameters.ContainsKey(parameter.Definition.Name))
						{
							// Instance parameters are registered with true and type parameters
							// with false, and the first definition seen for a name wins.
							allParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, true));
						}
						parameterNamesHash.Add(parameter.Definition.Name);
					}

					ElementId typeId = element.Element.GetTypeId();
					Element typeElement = ElementInfoCS.GetElement(element.Element.Document, typeId);

					if (typeElement != null)
					{
						foreach (Parameter parameter in typeElement.Parameters)
						{
							if (!allParameters.ContainsKey(parameter.Definition.Name))
							{
								allParameters.Add(parameter.Definition.Name, new ParameterInfo(parameter, false));
							}

							parameterNamesHash.Add(parameter.Definition.Name);
						}
					}
					// Keeps in commonParameters only names found on every element processed so
					// far. After the loop it holds the intersection across all elements. Keys are
					// copied to a list first because the dictionary is modified while iterating.
					foreach (string s in commonParameters.Keys.ToList())   
					{
						if (!parameterNamesHash.Contains(s))
						{
							commonParameters.Remove(s);
						}
					}
					if (showProgressBar && Progress.WasTerminatedByUser)
					{
						break;
					}	
				}
				if (showProgressBar && Progress.WasTerminatedByUser)
				{
					break;
				}	

				// One column per registered definition. Integer definitions become bool for Yes/No
				// parameters and for the two localized caption names, and int otherwise. ElementId
				// definitions become string because they are shown as the referenced element's
				// name. Any other storage type gets no column.
				foreach (ParameterInfo parameterInfo in allParameters.Values)
				{
					switch (parameterInfo.StorageType) // new rev.2014
					{
						case StorageType.Integer:
							if (parameterInfo.ParameterType == ParameterType.YesNo)
							{
								myResult.Columns.Add(parameterInfo.Name, typeof(bool));
							}
							else if (parameterInfo.Name.Equals(Localization.GetString("globalCaptionSelected")))
							{
								myResult.Columns.Add(parameterInfo.Name, typeof(bool));
							}
							else if (parameterInfo.Name.Equals(Localization.GetString("globalCaptionSWAllowJoins")))
							{
								myResult.Columns.Add(parameterInfo.Name, typeof(bool));
							}
							else myResult.Columns.Add(parameterInfo.Name, typeof(int));
							break;
						case StorageType.Double:
							myResult.Columns.Add(parameterInfo.Name, typeof(double));
							break;
						case StorageType.String:
							myResult.Columns.Add(parameterInfo.Name, typeof(string));
							break;
						case StorageType.ElementId:
							myResult.Columns.Add(parameterInfo.Name, typeof(string));
							break;
					}
				}

				Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();
				foreach (ElementInfoCS element in elements)
				{
					// Editable set for this row: the element's own non-read-only instance
					// parameters plus the caller's forced names. Type parameters are never added
					// to it.
					HashSet<string> hashSet = new HashSet<string>();

					parameters.Clear();
					foreach (Parameter parameter in element.Element.Parameters)
					{
						// Instance parameters are added before type parameters, so when both share
						// a name the instance value is the one written.
						if (!parameters.ContainsKey(parameter.Definition.Name))
						{
							parameters.Add(parameter.Definition.Name, parameter);

							if (!parameter.IsReadOnly)
							{
								hashSet.Add(parameter.Definition.Name);
							}
						}
					}

					foreach (string s in notReadOnlySpecificParameters) {
						hashSet.Add(s);
					}
					
					ElementId typeId = element.Element.GetTypeId();
					Element typeElement = ElementInfoCS.GetElement(element.Element.Document, typeId);

					if (typeElement != null)
					{
						foreach (Parameter parameter in typeElement.Parameters)
						{
							if (!parameters.ContainsKey(parameter.Definition.Name))
							{
								parameters.Add(parameter.Definition.Name, parameter);
							}
						}
					}

					// Cells not written below stay DBNull, for example parameters this element
					// does not have.
					DataRow row = myResult.NewRow();
					row["ZALTEZAElementHid"] = element;
					row["ZALTEZAElementHIDParameters"] = hashSet;
					row["Type"] = element.Element.Name;
					row["Document"] = element.Element.Document.Title;
					row["Id"] = element.Id;
					row["Category"] = element.Category;
					row["Phase"] = element.Phase;
					row["Family"] = element.Family;
					row["Level"] = element.Level;
					row["Department"] = element.Department;
					row["Room Name"] = element.RoomName;
					row["Room Number"] = element.RoomNumber;
					row["Functionality"] = element.Functionality;
					row["Host Family"] = element.HostFamily;
					row["Host Type"] = element.HostType;
					row["Host Mark"] = element.HostMark;
					row["Host ID"] = element.HostID;
					row["Space Name"] = element.SpaceName;
					row["Space Number"] = element.SpaceNumber;
					row["Zone Name"] = element.ZoneName;

					foreach (Parameter parameter in parameters.Values)
					{
						try
						{
							switch (parameter.StorageType) // new rev.2014
							{
								case StorageType.Integer:
									if (parameter.Definition.ParameterType == ParameterType.YesNo)
									{
										row[parameter.Definition.Name] = parameter.AsInteger() > 0 ? true : false;
									}
									else
									{
										row[parameter.Definition.Name] = parameter.AsInteger();
									}
									break;
								case StorageType.Double:
									// Converts from internal units to the parameter's display
									// unit, then rounds by magnitude. For example, 123.456 becomes
									// 123.5, 3.14159 becomes 3.14, and 0.123456 becomes 0.1235.
									// Values of 0.01 or less, including all negative values, keep
									// six decimals.
									double value = MyUnit.CovertFromAPI(parameter.DisplayUnitType, parameter.AsDouble());
									if (value > 10.0)
									{
										value = System.Math.Round(value, 1);
									}
									else if (value > 1.0)
									{
										value = System.Math.Round(value, 2);
									}
									else if (value > 0.01)
									{
										value = System.Math.Round(value, 4);
									}
									else
									{
										value = System.Math.Round(value, 6);
									}
									row[parameter.Definition.Name] = value;
									break;
								case StorageType.String:
									row[parameter.Definition.Name] = parameter.AsString();
									break;
								case StorageType.ElementId:
									ElementId elementId = parameter.AsElementId();
									// A null or negative id yields an empty string. ElementId
									// values are always dropped from the editable set, because the
									// cell holds a name rather than an id.
									if (elementId != null && elementId.IntegerValue >= 0)
									{
										Element element2 = ElementInfoCS.GetElement(element.Element.Document, elementId);
										row[parameter.Definition.Name] = element2.Name;
									}
									else
									{
										row[parameter.Definition.Name] = "";
									}
									hashSet.Remove(parameter.Definition.Name);
									break;
							}
						}
						catch (Exception)
						{
							// Any failure, such as a missing column or a failed lookup, leaves the
							// cell unset and marks the parameter as not editable for this row.
							hashSet.Remove(parameter.Definition.Name);
						}
					}

					myResult.Rows.Add(row);

					// Stops adding rows on cancel. The rows already added stay in the table.
					if (Progress.WasTerminatedByUser)
					{
						break;
					}
				}
				// Ends the single pass.
				break;
			}
		 
			if (showProgressBar)
			{
				Progress.Hide(true);
			}
			// For each row of the incoming table, finds every result row with the same Id and
			// copies all its non-id columns over. For example, an input row with ID 42 and Cost
			// 10.5 sets Cost to 10.5 in the result row whose Id is 42. Both Id values must be
			// boxed ints for the casts to succeed.
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{

				for (int j = 0; j < myResult.Rows.Count; j++)
				{
					if ((int)myResult.Rows[j]["Id"] == (int)dataTable.Rows[i]["ID"])

					
					{
						for (int k = 0; k < dataTable.Columns.Count; k++)
						{
							if (dataTable.Columns[k].ColumnName.ToLower() != "id")
							{
								myResult.Rows[j].SetField<object>(dataTable.Columns[k].ColumnName,
								                                  dataTable.Rows[i][dataTable.Columns[k].ColumnName]);
							}
						}
					}
				}
			}
			if (showProgressBar)
			{
				Progress.Hide();
			}
			// A cancelled build returns null instead of a partial table, so callers must check for
			// null.
			if (showProgressBar && Progress.WasTerminatedByUser)
			{
				return null;
			}

			return myResult;
		}
	}
}
