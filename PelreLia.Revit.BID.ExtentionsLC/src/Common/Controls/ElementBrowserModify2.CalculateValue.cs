/*
 * Runs the Calculate Value command on the element browser grid. It resolves a target parameter and
 * target elements from the grid, then gathers one value per qualifying row for every candidate
 * source parameter with the same storage type, and passes that table to the CalculateValue dialog.
 * When the dialog returns OK, its calculated values are written into the target elements'
 * parameters and then into the grid cells of the first selected column, and the browser is
 * refreshed for the target parameter. Both the element writes and the cell writes match results to
 * targets purely by list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
	public partial class ElementBrowserModify2 : UserControl
	{
		/// <summary>
		/// Does nothing when the grid helper returns false or no target parameter name is obtained.
		/// Once a first selected row exists, any exception is reported in a message box instead of
		/// propagating.
		/// </summary>
		private void miCalculateValue_Click(object sender, EventArgs e)
		{
			string targetParameterName = null;
			List<Autodesk.Revit.DB.Element> targetElements = null;
			DataGridView dataGridView = bidBrowser.DataGridView;
			Category filterCategory = null;
			bool replaceFilterElementCategoryAndGetFilterCategoryValue = false;
			// The helper fills the category, parameter name, target elements and grid through its
			// ref arguments. Its out flag says whether the user still has to choose the parameter.
			if (Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out replaceFilterElementCategoryAndGetFilterCategoryValue, ref filterCategory, ref targetParameterName, ref targetElements, ref dataGridView, commandData.Application.ActiveUIDocument.Document, true))
			{
				if (replaceFilterElementCategoryAndGetFilterCategoryValue)
				{
					_ = Ac.Mui.Localization.GetString("globalCaptionSelectWhereToCopy");
					// Lets the user pick among the visible, non-read-only text parameters of the
					// filter category. An empty or whitespace result ends the handler at the next
					// check.
					targetParameterName = SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(commandData.Application.ActiveUIDocument.Document, filterCategory, "", ParameterType.Text, Ac.Mui.Localization.GetString("globalCaptionSelectWhereToCopy"));
				}
				if (string.IsNullOrWhiteSpace(targetParameterName))
				{
					return;
				}
				List<DataGridViewRow> selectedRows = GetSelectedRows();
				// A row qualifies when it is selected, its pinned cell holds no bool value, and
				// its editable cell holds the bool true. Rows failing any test are left out of
				// both reading and writing.
				List<DataGridViewRow> editableRows = selectedRows.Where((DataGridViewRow o) => o.Selected && !(o.Cells["ZALTEZAElementPinned"].Value is bool) && (o.Cells["ZALTEZAElementEditable"].Value is bool) && (bool)o.Cells["ZALTEZAElementEditable"].Value).ToList();
				// Taken from the unfiltered selection, so the first selected row supplies the
				// element and the selected column even when it does not itself qualify.
				DataGridViewRow firstRowSelected = GetSelectedRows().FirstOrDefault();
				// A single element is replaced by the elements of the qualifying rows, which are
				// then taken from every selected row of the grid, so values and elements match by index.
				if (targetElements.Count == 1)
				{
					editableRows = (from o in GetAllRows()
					where o.Selected && !(o.Cells["ZALTEZAElementPinned"].Value is bool) && (o.Cells["ZALTEZAElementEditable"].Value is bool) && (bool)o.Cells["ZALTEZAElementEditable"].Value
					select o).ToList();
					targetElements = editableRows.Select((DataGridViewRow o) => (GetBoundRow(o)["ZALTEZAElementHid"] as ElementInfoCS).Element).ToList();
				}
				if (firstRowSelected != null)
				{
					try
					{
						// Only the first column in which the first selected row has a selected
						// cell is used: targetColumnIndex locks onto it, and one cell per
						// qualifying row is collected from that column. For example, with columns
						// 3 and 5 selected and four qualifying rows, targetCells holds the four
						// cells of column 3.
						List<DataGridViewCell> targetCells = new List<DataGridViewCell>();
						int targetColumnIndex = -1;
						foreach (DataGridViewColumn gridColumn in bidBrowser.DataGridView.Columns)
						{
							foreach (DataGridViewRow editableRow in editableRows)
							{
								if (targetColumnIndex == -1 && firstRowSelected.Cells[gridColumn.Index].Selected)
								{
									targetColumnIndex = gridColumn.Index;
								}
								if (targetColumnIndex == gridColumn.Index && firstRowSelected.Cells[gridColumn.Index].Selected)
								{
									targetCells.Add(editableRow.Cells[gridColumn.Index]);
								}
							}
						}
						Element element = (GetBoundRow(firstRowSelected)["ZALTEZAElementHid"] as ElementInfoCS).Element;
						// The target parameter is looked up twice. The variable parameter is
						// reused as scratch by the source loop below, while
						// selectedParameterOriginal keeps the storage type used to choose the
						// sources and to build the dialog.
						Autodesk.Revit.DB.Parameter parameter = ElementInfoCS.GetParameter(element, targetParameterName);
						Parameter selectedParameterOriginal = ElementInfoCS.GetParameter(element, targetParameterName);
						Element objectTypeAsElement = ElementInfoCS.GetObjectTypeAsElement(element, null);
						if (objectTypeAsElement != null)
						{
							try
							{
								Autodesk.Revit.DB.Parameter typeParameter = ElementInfoCS.GetParameter(objectTypeAsElement, targetParameterName);
								if (typeParameter != null)
								{
									_ = ElementInfoCS.GetParameter(objectTypeAsElement, targetParameterName).StorageType;
									_ = ElementInfoCS.GetParameter(objectTypeAsElement, targetParameterName).StorageType;
								}
							}
							catch
							{
							}
						}
						// If the first selected row's element lacks the target parameter, no
						// dialog is shown and nothing is written.
						if (parameter != null)
						{
							List<List<object>> valuesByParameter = new List<List<object>>();
							List<KeyValuePair<string, object>> sourceParameters;
							// Candidate sources are the visible instance parameters of the filter
							// category, or of the element's own category when there is no filter,
							// limited to the target's storage type.
							if (filterCategory != null)
							{
								sourceParameters = SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, filterCategory, selectedParameterOriginal.StorageType, false);
							}
							else
							{
								sourceParameters = SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, element.Category, selectedParameterOriginal.StorageType, false);
							}
							object modelValue = null;
							// Builds valuesByParameter as one list per source parameter, each
							// holding one value per qualifying row in row order, so
							// valuesByParameter[k][r] is source k on row r.
							for (int k = 0; k <= sourceParameters.Count - 1; k++)
							{
								List<object> parameterValues = new List<object>();
								foreach (DataGridViewRow sourceRow in editableRows)
								{
									Element rowElement = (GetBoundRow(sourceRow)["ZALTEZAElementHid"] as ElementInfoCS).Element;
									// The instance parameter is preferred; when the element lacks
									// it, the parameter is looked up on the element's type.
									parameter = ElementInfoCS.GetParameter(rowElement, sourceParameters[k].Key);
									if (parameter == null)
									{
										Element rowTypeElement = MyElement.GetObjectTypeAsElement(rowElement);
										parameter = ElementInfoCS.GetParameter(rowTypeElement, sourceParameters[k].Key);
									}
									try
									{
										// The grid cell in the column named after the parameter's
										// definition is read first, so the value shown in the grid
										// is used. If reading it throws, for example because no
										// such column exists, the value is read from the model
										// instead, and null is stored as DBNull.Value.
										parameterValues.Add(sourceRow.Cells[parameter.Definition.Name].Value);
									}
									catch
									{
										modelValue = ElementInfoCS.GetParameterValue(parameter);
										if (modelValue == null)
										{
											modelValue = DBNull.Value;
										}
										parameterValues.Add(modelValue);
									}
								}
								valuesByParameter.Add(parameterValues);
							}
							PelreLia.Revit.BID.ExtentionsLC.CalculateValue.CalculateValue calculateValue = new PelreLia.Revit.BID.ExtentionsLC.CalculateValue.CalculateValue(sourceParameters, valuesByParameter, selectedParameterOriginal.StorageType);
							if (calculateValue.ShowDialog() == DialogResult.OK)
							{
								string parameterName = targetParameterName;
								// Only the first qualifying row's element is passed; editableRows must be
								// non-empty here or the indexer throws.
								List<Autodesk.Revit.DB.Element> elementList = new List<Autodesk.Revit.DB.Element> { (GetBoundRow(editableRows[0])["ZALTEZAElementHid"] as ElementInfoCS).Element };
								// Registers the target parameter with the browser's all-parameters
								// and selected-parameters lists before any values are written.
								AddToAllParametersIfNeeded(parameterName, elementList);
								AddToSelectedParameters(targetParameterName);
								List<object> selectedCalculatedValues = calculateValue.SelectedCalculatedValues;
								// Results are matched to targetElements by index, so the dialog must return
								// at least one value per element in targetElements.
								for (int i = 0; i < targetElements.Count; i++)
								{
									Autodesk.Revit.DB.Element targetElement = targetElements[i];
									Autodesk.Revit.DB.Parameter targetParameter = ElementInfoCS.GetParameter(targetElement, targetParameterName);
									if (targetParameter == null)
									{
										continue;
									}
									switch (targetParameter.StorageType)
									{
									case StorageType.Integer:
										try
										{
											// When the culture groups digits with a comma, commas
											// are stripped before parsing, so "1,234.6" becomes
											// 1234.6 and is stored as 1235. Math.Round uses
											// banker's rounding, so 2.5 becomes 2. A value that
											// does not parse leaves the parameter unchanged, and
											// any exception skips only this element.
											double number = 0.0;
											string valueText = selectedCalculatedValues[i].ToString();
											if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												valueText = valueText.Replace(",", "");
											}
											if (double.TryParse(valueText, out number))
											{
												number = Math.Round(number, 0);
												targetParameter.Set((int)number);
											}
											continue;
										}
										catch
										{
											continue;
										}
									case StorageType.Double:
										try
										{
											// Stored as parsed, without rounding; the same comma
											// stripping and skip-on-failure rules apply as for
											// integers.
											double number = 0.0;
											string valueText = selectedCalculatedValues[i].ToString();
											if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												valueText = valueText.Replace(",", "");
											}
											if (double.TryParse(valueText, out number))
											{
												targetParameter.Set(number);
											}
											continue;
										}
										catch
										{
											continue;
										}
									case StorageType.String:
										// Breaks out of the switch so the shared string write
										// after it runs; every other case continues to the next
										// element.
										break;
									case StorageType.ElementId:
										// A value that is not an ElementId is passed as null.
										targetParameter.Set(selectedCalculatedValues[i] as Autodesk.Revit.DB.ElementId);
										continue;
									// Other storage types are left unwritten.
									default:
										continue;
									}
									targetParameter.Set(selectedCalculatedValues[i] as string);
								}
								// Cells are filled by index from the same result list, so the grid
								// shows the new values before the refresh below.
								for (int l = 0; l < targetCells.Count; l++)
								{
									// At this point, parameter holds whatever the source loop
									// assigned last, or the target parameter if that loop assigned
									// nothing. Its storage type decides how each cell value is
									// converted.
									if (parameter == null)
									{
										targetCells[l].Value = selectedCalculatedValues[l];
										continue;
									}
									_ = parameter.StorageType;
									// Integer and double results are parsed as for the element
									// writes. A value that fails to parse or throws is copied into
									// the cell unchanged instead of being skipped.
									if (parameter.StorageType == StorageType.Integer)
									{
										try
										{
											double number = 0.0;
											string valueText = selectedCalculatedValues[l].ToString();
											if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												valueText = valueText.Replace(",", "");
											}
											if (double.TryParse(valueText, out number))
											{
												number = Math.Round(number, 0);
												targetCells[l].Value = (int)number;
											}
											else
											{
												targetCells[l].Value = selectedCalculatedValues[l];
											}
											continue;
										}
										catch
										{
											targetCells[l].Value = selectedCalculatedValues[l];
											continue;
										}
									}
									if (parameter.StorageType == StorageType.Double)
									{
										try
										{
											double number = 0.0;
											string valueText = selectedCalculatedValues[l].ToString();
											if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												valueText = valueText.Replace(",", "");
											}
											if (double.TryParse(valueText, out number))
											{
												targetCells[l].Value = number;
											}
											else
											{
												targetCells[l].Value = selectedCalculatedValues[l];
											}
											continue;
										}
										catch
										{
											targetCells[l].Value = selectedCalculatedValues[l];
											continue;
										}
									}
									targetCells[l].Value = selectedCalculatedValues[l];
								}
								// Reloads the browser data for the target parameter after all
								// writes.
								RefreshDataLIGHT(targetParameterName, null, true, true);
							}
						}
					}
					catch (Exception ex)
					{
						// An exception from gathering, the dialog or the writes ends the operation
						// here. Writes already made before it are not reverted by this handler.
						MessageBox.Show(ex.Message, Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
			}
		}
	}
}
