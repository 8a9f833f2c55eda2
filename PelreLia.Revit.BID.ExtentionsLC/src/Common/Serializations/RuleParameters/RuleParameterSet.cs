/*
 * Holds a named, XML-serialisable list of RuleParameter entries and moves their values between
 * text, Revit API units, data tables and a grid. Parameters are found by a linear scan on Name,
 * and most lookups return the first match. ToDataTable builds the rows that Refresh(DataTable)
 * later reads back by the Name column, while Refresh(control) reads grid rows by position. Values
 * live as text in ValueString, and unit-typed doubles also keep ValueDouble, converted with
 * MyUnit. Sets loaded through Init or the resource-aware Deserialize get their DataType or data
 * sources rebuilt; the plain Deserialize returns the raw object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using System.Xml.Serialization;

using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
	/// <summary>
	/// Most members catch and log or swallow exceptions and fall back to a default, so a failure
	/// usually shows up as a default value rather than an error.
	/// </summary>
	public class RuleParameterSet
	{
		public string Name;
		public string Caption;
		public List<RuleParameter> RuleParameters;
		public int CaptionWidth;
		public int ValueWidth;
		public string SerializationName;
		/// <summary>
		/// Deserialize gives its Resource a ResourceManager only when both Value and BaseName are
		/// non-empty and a manager with that base name is found.
		/// </summary>
		public RuleParameterSetResourceManager Resource;
		/// <summary>
		/// GetPictureSort returns this list itself, so changes made by a caller affect this set.
		/// </summary>
		public List<string> PictureSort;
		public SizeAc VisualisationSize;

		/// <summary>
		/// Names the empty schema copy that AddRuleParameter1 adds next to the data, and the table
		/// name that Deserialize passes to SetData; both uses read this one static value.
		/// </summary>
		[XmlIgnore]
		public static string Selected_TableName = "Selected";

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; RuleParameters stays null here,
		/// so ToString throws and the guarded lookups return their defaults until the list is
		/// filled.
		/// </summary>
		public RuleParameterSet()
		{
		}

		public override string ToString()
		{
			// Builds "Caption=Value;" for each parameter, e.g. two parameters give
			// "Width=200;Height=300;".
			string result = "";
			foreach (RuleParameter rp in RuleParameters)
			{
				result = result + rp.Caption + "=" + rp.ValueString + ";";
			}
			return result;
		}

		/// <summary>
		/// The default also passes through CovertToAPI, so a missing parameter yields the default
		/// converted to API units.
		/// </summary>
		public double GetValueDouble(Document document, UnitType unitType, string name, double defauldValue)
		{
			double value = GetValueDouble(name, defauldValue);
			return MyUnit.CovertToAPI(value, document, unitType);
		}

		public double GetValueDouble(string name, double defauldValue = 0d)
		{
			double value = defauldValue;
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (rp.Name == name)
					{
						value = Convert.ToDouble(rp.ValueString);
						return value;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetValueDouble(string name, double defauldValue)  ", ex, this);
			}
			return value;
		}

		/// <summary>
		/// Returns the stored ValueDouble of the first match instead of parsing ValueString, so it
		/// gives the converted number that Refresh writes rather than the displayed text.
		/// </summary>
		public double GetValueDouble1(string name, double defauldValue)
		{
			double value = defauldValue;
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (rp.Name == name)
					{
						return rp.ValueDouble;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetValueDouble1(string name, double defauldValue)  ", ex, this);
			}
			return value;
		}

		/// <summary>
		/// Same lookup as GetValueDouble, but a failure is swallowed without logging, e.g. "2.5"
		/// fails ToInt32 and the default comes back.
		/// </summary>
		public int GetValueInteger(string name, int defauldValue)
		{
			int value = defauldValue;
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (rp.Name == name)
					{
						value = Convert.ToInt32(rp.ValueString);
						return value;
					}
				}
			}
			catch (Exception)
			{
			}
			return value;
		}

		public string GetValueString(string name)
		{
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (rp.Name == name)
					{
						return rp.ValueString;
					}
				}
			}
			catch (Exception)
			{
			}
			// Null means "not found" and "list missing", and also comes back when a parameter
			// stores null, so callers cannot tell these apart.
			return null;
		}

		/// <summary>
		/// The loop does not stop at a match, so the last parameter with the name wins; text other
		/// than "True"/"False" (any case) throws, which stops the loop and keeps the value held so
		/// far.
		/// </summary>
		public bool GetValueBoolean(string name)
		{
			bool value = false;
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (rp.Name == name)
					{
						value = Convert.ToBoolean(rp.ValueString);
					}
				}
			}
			catch (Exception)
			{
			}
			return value;
		}

		/// <summary>
		/// Column order must match the object array added per row, and Refresh later filters on the
		/// Name column and reads the Value column.
		/// </summary>
		public DataTable ToDataTable(Document document = null)
		{
			DataTable table = new DataTable();
			table.Columns.Add("Name");
			table.Columns.Add("RuleParameter", typeof(RuleParameter));
			table.Columns.Add("Caption");
			table.Columns.Add("Value");
			foreach (RuleParameter rp in RuleParameters)
			{
				DataRow row = table.Rows.Add(new object[] { rp.Name, rp, rp.Caption, rp.ValueString });
				try
				{
					// For unit-typed doubles, the Value cell shows ValueDouble converted back from
					// API units and rounded to three places, e.g. 1234.56789 becomes "1234.568";
					// if conversion fails, the row keeps ValueString.
					if (document != null && rp.DataType.Equals(typeof(double)) && rp.UnitType.HasValue)
					{
						UnitType unitType = rp.UnitType.Value;
						double converted = MyUnit.CovertFromAPI(document, unitType, rp.ValueDouble);
						row["Value"] = Math.Round(converted, 3).ToString();
					}
				}
				catch
				{
				}
			}
			return table;
		}

		/// <summary>
		/// Doubles single quotes so the name stays one RowFilter literal, e.g. "a'b" becomes
		/// "a''b"; null becomes "" and then matches rows with an empty name.
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			return value == null ? "" : value.Replace("'", "''");
		}

		/// <summary>
		/// Each parameter is updated only when exactly one current row has its Name, so missing or
		/// duplicated rows leave it unchanged; an empty table returns at once, and any other error
		/// ends the method silently, keeping the updates already made.
		/// </summary>
		public void Refresh(DataTable oDataTable, Document document = null)
		{
			try
			{
				if (oDataTable.Rows.Count == 0)
					return;
				DataView view = null;
				foreach (RuleParameter rp in RuleParameters)
				{
					view = null;
					view = new DataView(oDataTable, "[Name]='" + EscapeFilterValue(rp.Name) + "'", "", DataViewRowState.CurrentRows);
					if (view != null && view.Count == 1)
					{
						rp.ValueString = view[0]["Value"].ToString();
						try
						{
							if (document != null && rp.DataType.Equals(typeof(double)) && rp.UnitType.HasValue)
							{
								try
								{
									UnitType unitType = rp.UnitType.Value;
									// ValueDouble is converted from the new text back into API
									// units; if the text does not parse, the value is reset to 0.
									rp.ValueDouble = MyUnit.CovertToAPI(Convert.ToDouble(rp.ValueString), document, unitType);
								}
								catch
								{
									try
									{
										rp.ValueDouble = 0d;
									}
									catch
									{
									}
								}
							}
							// Data sources of type DataSet are skipped; other sources get their
							// selection set from the row's Value text.
							if (rp.DataSource != null && rp.DataSource.DataSourceType != DataSourceDataType.DataSet)
							{
								rp.DataSource.SetSelectedDisplayName(view[0]["Value"].ToString());
							}
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The table needs an IsValueChanged column holding "True" for edited rows; without it the
		/// DataView constructor throws and the method exits quietly. Only ValueString is copied,
		/// not ValueDouble or the data source selection.
		/// </summary>
		public void RefreshOnlyChangedData(DataTable oDataTable)
		{
			try
			{
				if (oDataTable.Rows.Count == 0)
					return;
				DataView view = null;
				foreach (RuleParameter rp in RuleParameters)
				{
					view = null;
					string filter = " [Name]='" + EscapeFilterValue(rp.Name) + "' AND [IsValueChanged]='" + true.ToString() + "'    ";
					view = new DataView(oDataTable, filter, "", DataViewRowState.CurrentRows);
					if (view != null && view.Count == 1)
					{
						rp.ValueString = view[0]["Value"].ToString();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Pairs parameter i with grid row i, so the grid must list parameters in the same order
		/// and have at least as many rows; a shorter grid or a null Value cell throws, which is
		/// logged and returns false.
		/// </summary>
		public bool Refresh(RuleParameterSetControl control, Document doc)
		{
			try
			{
				System.Windows.Forms.DataGridView grid = control.dataGrid;
				for (int i = 0; i < RuleParameters.Count; i++)
				{
					RuleParameter rp = RuleParameters[i];
					System.Windows.Forms.DataGridViewRow row = grid.Rows[i];
					// A red Value cell marks input rejected by the editor and aborts with a
					// message; parameters earlier in the loop have already been updated by then.
					if (row.Cells[GlobalConstantsBid.Value_ColumnName].Style.BackColor == System.Drawing.Color.Red)
					{
						MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageWrongData"), System.Windows.Forms.MessageBoxIcon.Exclamation);
						return false;
					}
					RuleParameter rowParameter = row.Cells["RuleParameter"].Value as RuleParameter;
					// A row whose hidden RuleParameter cell names a different parameter is skipped
					// and leaves rp unchanged.
					if (rowParameter != null && rowParameter.Name == rp.Name)
					{
						rp.ValueString = row.Cells["Value"].Value.ToString();
						if (rp.UnitType.HasValue)
						{
							UnitType unitType = rp.UnitType.Value;
							double value = 0d;
							try
							{
								// Unit-typed values must parse as numbers, or the user is warned
								// and false is returned.
								value = Convert.ToDouble(rp.ValueString);
							}
							catch
							{
								MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageWrongData"), System.Windows.Forms.MessageBoxIcon.Exclamation);
								return false;
							}
							double converted = value;
							try
							{
								// If conversion fails, the unconverted number is stored in
								// ValueDouble.
								converted = MyUnit.CovertToAPI(value, doc, unitType);
							}
							catch
							{
							}
							rp.ValueDouble = converted;
						}
						if (rp.DataSource != null)
						{
							// FormattedValue is the text the cell displays, e.g. a combo box's
							// display member rather than its bound value.
							rp.DataSource.SelectedDisplayName = row.Cells["Value"].FormattedValue.ToString();
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" Refresh(RuleParameterSetControl control)  ", ex, this);
			}
			return false;
		}

		/// <summary>
		/// Appends ".xml" to the given name; write errors are logged, not thrown.
		/// </summary>
		public void Serialize(string serializationName)
		{
			try
			{
				ApplicationData.SerializeXml(this, serializationName + ".xml");
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  Serialize(string serializationName)  ", ex, this);
			}
		}

		/// <summary>
		/// Uses the file name exactly as given, with no extension added.
		/// </summary>
		public void Serialize2FileName(string fileName)
		{
			try
			{
				ApplicationData.SerializeXml(this, fileName);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  Serialize(string fileName)  ", ex, this);
			}
		}

		/// <summary>
		/// Uses the SerializationName field and, unlike the other overloads, discards errors
		/// without logging.
		/// </summary>
		public void Serialize()
		{
			try
			{
				ApplicationData.SerializeXml(this, SerializationName + ".xml");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Reads serializationName + ".xml" and restores each DataType from DataTypeString;
		/// Type.GetType yields null for names it cannot resolve. Any failure, including a missing
		/// file, returns null.
		/// </summary>
		public static RuleParameterSet Init(string serializationName)
		{
			try
			{
				RuleParameterSet rps = ApplicationData.DeserializeXml(typeof(RuleParameterSet), serializationName + ".xml") as RuleParameterSet;
				foreach (RuleParameter rp in rps.RuleParameters)
				{
					rp.DataType = Type.GetType(rp.DataTypeString);
				}
				return rps;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("RuleParameterSet Init(string serializationName)", ex);
			}
			return null;
		}

		/// <summary>
		/// Creates the list on first use and lets SetValueDouble store the value; group defaults to
		/// null here but to "" in the next overload, which matters because DeleteGroup matches
		/// groups by equality.
		/// </summary>
		public RuleParameter AddRuleParameter(Document document, string name, string caption, UnitType unitType, double value, bool useRevitRounding = false, bool readOnly = false, string group = null)
		{
			if (RuleParameters == null)
			{
				RuleParameters = new List<RuleParameter>();
			}
			RuleParameter rp = new RuleParameter();
			rp.Name = name;
			rp.Caption = caption;
			rp.ReadOnly = readOnly;
			rp.Group = group;
			rp.SetValueDouble(document, unitType, value, useRevitRounding);
			RuleParameters.Add(rp);
			return rp;
		}

		public void AddRuleParameter(Document document, string name, string caption, UnitType unitType, double value, string format, bool useRevitRounding = false, bool readOnly = false, string group = "")
		{
			if (RuleParameters == null)
			{
				RuleParameters = new List<RuleParameter>();
			}
			RuleParameter rp = new RuleParameter();
			rp.Group = group;
			rp.Format = format;
			rp.Name = name;
			rp.Caption = caption;
			rp.ReadOnly = readOnly;
			rp.SetValueDouble(document, unitType, value, useRevitRounding);
			RuleParameters.Add(rp);
		}

		/// <summary>
		/// The table is looked up under the parameter's own name, so a DataSet without such a table
		/// passes null on.
		/// </summary>
		public void AddRuleParameter(string name, string caption, DataSet dataSet, string DisplayName, string ValueName, string SortName, string ObjectValueName, string SelectedDisplayName = "")
		{
			DataTable table = dataSet.Tables[name];
			AddRuleParameter(name, caption, table, DisplayName, ValueName, SortName, ObjectValueName, SelectedDisplayName);
		}

		/// <summary>
		/// Unlike the double and string overloads, this one does not create a missing list, so it
		/// throws when RuleParameters is null.
		/// </summary>
		public void AddRuleParameter(string name, string caption, DataTable dt, string DisplayName, string ValueName, string SortName, string ObjectValueName, string SelectedDisplayName = "")
		{
			RuleParameter rp = new RuleParameter();
			rp.Name = name;
			rp.Caption = caption;
			rp.DataSource = new DataSourceData(dt, DisplayName, ValueName, SortName, ObjectValueName);
			rp.DataSource.SelectedDisplayName = SelectedDisplayName;
			rp.SetDataType(typeof(DataSourceData));
			RuleParameters.Add(rp);
		}

		/// <summary>
		/// Works on a copy of dt in a new DataSet, so later changes to dt are not seen. The empty
		/// clone gets its own name because a DataSet does not accept two tables with the same name.
		/// </summary>
		public RuleParameter AddRuleParameter1(string name, string caption, DataTable dt, string DisplayName, string ValueName, string SortName, string ObjectValueName, string SelectedDisplayName = "")
		{
			RuleParameter rp = new RuleParameter();
			DataSet dataSet = new DataSet("Data");
			dataSet.Tables.Add(dt.Copy());
			DataTable selected = dt.Clone();
			selected.TableName = Selected_TableName;
			dataSet.Tables.Add(selected);
			rp.Name = name;
			rp.Caption = caption;
			rp.DataSource = new DataSourceData(dataSet, DisplayName, ValueName, SortName, ObjectValueName);
			rp.SetDataType(typeof(DataSourceData));
			RuleParameters.Add(rp);
			return rp;
		}

		/// <summary>
		/// Finds the data-source row whose ValueName column equals ValueString and returns its
		/// ObjectValueName column; zero or several rows go on to any later parameter with the same
		/// name.
		/// </summary>
		public object GetValueObject(string name)
		{
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (rp.Name == name && rp.DataSource != null && rp.DataSource.DataTable != null)
					{
						DataView view = DataSetUtilities.GetDataView(rp.DataSource.DataTable, rp.DataSource.ValueName, rp.ValueString);
						if (view.Count == 1)
						{
							return view[0][rp.DataSource.ObjectValueName];
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetValueObject(string name)  ", ex);
			}
			return null;
		}

		/// <summary>
		/// Only "FamilyType" and "FamilyNameAndType" are recognised; any other key, a null element,
		/// or an element whose document path differs from document's returns "".
		/// </summary>
		public static string GetDefaultElementName(Document document, Element element, string returnData)
		{
			try
			{
				string typeName = string.Empty;
				string familyName = string.Empty;
				string familyAndTypeName = string.Empty;
				Space space = null;
				if (element != null && document.PathName == element.Document.PathName)
				{
					string categoryName = element.Category.Name;
					ElementInfoCS.GetFamilyAndTypeInfo(element, ref familyName, ref typeName, ref familyAndTypeName, ref space);
				}
				if (returnData == "FamilyType")
				{
					return typeName;
				}
				if (returnData == "FamilyNameAndType")
				{
					return familyAndTypeName;
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetDefaultElementName(Element element, string returnData)  ", ex);
			}
			return string.Empty;
		}

		public List<string> GetPictureSort()
		{
			return PictureSort;
		}

		public RuleParameter GetRuleParameter(string ruleParameterName)
		{
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (rp.Name == ruleParameterName)
					{
						return rp;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetRuleParameter(string ruleParameterName)  ", ex, this);
			}
			return null;
		}

		/// <summary>
		/// List.Remove drops the first equal entry and does nothing when the parameter is absent.
		/// </summary>
		public void RemoveRuleParameter(RuleParameter ruleParameter)
		{
			try
			{
				RuleParameters.Remove(ruleParameter);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" RemoveRuleParameter(RuleParameter ruleParameter)  ", ex, this);
			}
		}

		/// <summary>
		/// Copies Name, SerializationName and the two widths, and adds the same RuleParameter
		/// objects, not copies, in the order the names are given. Unknown names are skipped, and no
		/// file is written when none match.
		/// </summary>
		public static void Serialize(string fileName, RuleParameterSet sourceRuleParameterSet, string[] ruleParametersNames)
		{
			try
			{
				RuleParameterSet rps = new RuleParameterSet();
				rps.RuleParameters = new List<RuleParameter>();
				rps.CaptionWidth = sourceRuleParameterSet.CaptionWidth;
				rps.Name = sourceRuleParameterSet.Name;
				rps.SerializationName = sourceRuleParameterSet.SerializationName;
				rps.ValueWidth = sourceRuleParameterSet.ValueWidth;
				foreach (string parameterName in ruleParametersNames)
				{
					RuleParameter rp = sourceRuleParameterSet.GetRuleParameter(parameterName);
					if (rp != null)
					{
						rps.RuleParameters.Add(rp);
					}
				}
				if (rps != null && rps.RuleParameters != null && rps.RuleParameters.Count > 0)
				{
					ApplicationData.SerializeXml(rps, fileName + ".xml");
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" Serialize(string fileName, RuleParameterSet sourceRuleParameterSet, string[] ruleParametersNames)  ", ex);
			}
		}

		/// <summary>
		/// If reading VisualisationSize fails, the error is logged and a 0×0 size is returned.
		/// </summary>
		public System.Drawing.Size GetSize()
		{
			try
			{
				return new System.Drawing.Size(VisualisationSize.Width, VisualisationSize.Height);
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" GetSize()  ", ex, this);
			}
			return new System.Drawing.Size(0, 0);
		}

		/// <summary>
		/// Rebinds the Value combo cell of the first row whose parameter has this name, then
		/// selects the first table row not below value minus 0.001. E.g. value 100 with rows 80,
		/// 99.9995, 125 selects 99.9995, so the table should be sorted ascending; if no row
		/// qualifies, the cell keeps its old value.
		/// </summary>
		public static void SetDataSource(System.Windows.Forms.DataGridView dgv, string parameterName, DataTable dt, double value)
		{
			try
			{
				foreach (System.Windows.Forms.DataGridViewRow row in dgv.Rows)
				{
					RuleParameter rp = row.Cells["RuleParameter"].Value as RuleParameter;
					if (rp != null && rp.Name == parameterName)
					{
						System.Windows.Forms.DataGridViewComboBoxCell cell = row.Cells["Value"] as System.Windows.Forms.DataGridViewComboBoxCell;
						if (cell != null)
						{
							double minValue = value - 0.001;
							cell.DataSource = null;
							cell.DataSource = dt;
							cell.DisplayMember = GlobalConstantsBid.Display_ColumnName;
							cell.ValueMember = GlobalConstantsBid.Value_ColumnName;
							foreach (DataRow dataRow in dt.Rows)
							{
								double rowValue = Convert.ToDouble(dataRow[GlobalConstantsBid.Value_ColumnName]);
								if (rowValue >= minValue)
								{
									cell.Value = dataRow[GlobalConstantsBid.Value_ColumnName];
									break;
								}
							}
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		/// <summary>
		/// Selects the first row's value, then valueSt if some row's valueMember text equals it
		/// exactly. E.g. rows "A","B" with valueSt "C" leave "A" selected; an empty table throws
		/// after rebinding and is only logged.
		/// </summary>
		public static void SetDataSource(System.Windows.Forms.DataGridView dgv, string parameterName, DataTable dt, string valueSt, string displayMember, string valueMember)
		{
			try
			{
				foreach (System.Windows.Forms.DataGridViewRow row in dgv.Rows)
				{
					RuleParameter rp = row.Cells["RuleParameter"].Value as RuleParameter;
					if (rp != null && rp.Name == parameterName)
					{
						System.Windows.Forms.DataGridViewComboBoxCell cell = row.Cells["Value"] as System.Windows.Forms.DataGridViewComboBoxCell;
						if (cell != null)
						{
							cell.DataSource = null;
							cell.DataSource = dt;
							cell.DisplayMember = displayMember;
							cell.ValueMember = valueMember;
							cell.Value = dt.Rows[0][valueMember].ToString();
							foreach (DataRow dataRow in dt.Rows)
							{
								if (dataRow[valueMember].ToString() == valueSt)
								{
									cell.Value = valueSt;
									break;
								}
							}
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		public void DeleteGroup(string name)
		{
			try
			{
				// Matches are collected first so removal does not change the list while the query
				// runs; a null and an empty group do not match each other.
				List<RuleParameter> groupParameters = RuleParameters.Where(item => item.Group == name).ToList();
				if (groupParameters.Count > 0)
				{
					for (int i = groupParameters.Count - 1; i >= 0; i--)
					{
						RemoveRuleParameter(groupParameters[i]);
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		/// <summary>
		/// Returning right after the removal avoids continuing a foreach over a list that has just
		/// changed, which would throw; only the first parameter with the name is removed.
		/// </summary>
		public void RemoveRuleParameter(string parameterName)
		{
			try
			{
				foreach (RuleParameter rp in RuleParameters)
				{
					if (parameterName == rp.Name)
					{
						RemoveRuleParameter(rp);
						return;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine(" aaaa  ", ex);
			}
		}

		/// <summary>
		/// Stores the flag as "True" or "False", which GetValueBoolean parses back; the list must
		/// already exist.
		/// </summary>
		public RuleParameter AddRuleParameterBoolean(string name, string caption, bool value)
		{
			RuleParameter rp = new RuleParameter();
			rp.Name = name;
			rp.Caption = caption;
			rp.ValueString = value.ToString();
			rp.SetDataType(typeof(bool));
			RuleParameters.Add(rp);
			return rp;
		}

		/// <summary>
		/// Reads the file name as given and, unlike Init and the other overload, does not restore
		/// DataType or rebind data sources.
		/// </summary>
		public static RuleParameterSet Deserialize(string fileName)
		{
			try
			{
				return ApplicationData.DeserializeXml(typeof(RuleParameterSet), fileName) as RuleParameterSet;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("  Deserialize(string fileName)  ", ex);
			}
			return null;
		}

		/// <summary>
		/// When rps is passed, no file is read and that set is completed in place. Each parameter
		/// restores its data with SetDataFromSerialization; a data source is rebound to the table
		/// named by its DataTableName, and a failure there, such as a null dataTables, skips only
		/// that parameter.
		/// </summary>
		public static RuleParameterSet Deserialize(string serializationName, List<ResourceManager> listResourceManager, DataSet dataTables, Document document, RuleParameterSet rps = null)
		{
			try
			{
				RuleParameterSet result = rps;
				if (result == null)
				{
					result = ApplicationData.DeserializeXml(typeof(RuleParameterSet), serializationName + ".xml") as RuleParameterSet;
				}
				if (result == null)
				{
					return null;
				}
				if (result.Resource != null && !string.IsNullOrEmpty(result.Resource.Value) && !string.IsNullOrEmpty(result.Resource.BaseName))
				{
					ResourceManager resourceManager = ResourcesUtilities.GetResourceManager(listResourceManager, result.Resource.BaseName);
					if (resourceManager != null)
					{
						result.Resource.Resource = resourceManager;
					}
				}
				foreach (RuleParameter rp in result.RuleParameters)
				{
					rp.SetDataFromSerialization(document);
					if (rp.DataSource != null)
					{
						DataTable table = null;
						try
						{
							table = dataTables.Tables[rp.DataSource.DataTableName];
							if (table != null)
							{
								rp.DataSource.SetData(table, Selected_TableName);
							}
						}
						catch
						{
						}
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				DebugUtilities.WriteLine("   Deserialize(string serializationName)  ", ex);
			}
			return null;
		}

		/// <summary>
		/// Opens a modal editor on this instance, so edits made in the form affect this set.
		/// </summary>
		public void EditData()
		{
			FormRuleParameters form = new FormRuleParameters(this, Caption, false, null);
			form.ShowDialog();
		}

		public RuleParameter AddRuleParameter(string name, string caption, string value)
		{
			if (RuleParameters == null)
			{
				RuleParameters = new List<RuleParameter>();
			}
			RuleParameter rp = new RuleParameter();
			rp.Name = name;
			rp.Caption = caption;
			rp.ValueString = value;
			rp.SetDataType(typeof(string));
			RuleParameters.Add(rp);
			return rp;
		}

		/// <summary>
		/// GetRuleParameter returns null for an unknown name, which then throws here to the caller.
		/// </summary>
		public void UpdateRuleParameterDataSource(string name, string caption)
		{
			RuleParameter rp = GetRuleParameter(name);
			rp.UpdateDataSource(caption);
		}
	}
}
