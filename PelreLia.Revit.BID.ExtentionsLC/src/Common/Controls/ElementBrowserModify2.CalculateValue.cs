using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
	public partial class ElementBrowserModify2 : global::System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Handles the grid's "calculate value" menu item: picks a target parameter, feeds the
		/// calculator dialog one value list per source parameter across the editable selected rows,
		/// then writes the chosen results to the elements and the grid cells. Any exception inside
		/// the main block is shown in a message box rather than propagated.
		/// </summary>
		private void miCalculateValue_Click(object sender, EventArgs e)
		{
			string text3 = null;
			List<Autodesk.Revit.DB.Element> list5 = null;
			global::System.Windows.Forms.DataGridView dataGridView = bidBrowser.DataGridView;
			global::Autodesk.Revit.DB.Category filterCategory = null;
			bool replaceFilterElementCategoryAndGetFilterCategoryValue = false;
			// Nothing happens unless this returns true; it fills the filter category, the target
			// parameter name and the element list used for writing.
			if (global::PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out replaceFilterElementCategoryAndGetFilterCategoryValue, ref filterCategory, ref text3, ref list5, ref dataGridView, commandData.Application.ActiveUIDocument.Document, true))
			{
				// When the helper asks for it, the user picks the target from the visible,
				// writable text parameters of the filter category instead.
				if (replaceFilterElementCategoryAndGetFilterCategoryValue)
				{
					_ = global::Ac.Mui.Localization.GetString("globalCaptionSelectWhereToCopy");
					text3 = global::PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(commandData.Application.ActiveUIDocument.Document, filterCategory, "", global::Autodesk.Revit.DB.ParameterType.Text, global::Ac.Mui.Localization.GetString("globalCaptionSelectWhereToCopy"));
				}
				// A cancelled or empty choice ends the command before any row or element is
				// touched.
				if (string.IsNullOrWhiteSpace(text3))
				{
					return;
				}
				List<global::System.Windows.Forms.DataGridViewRow> selectedRows2 = GetSelectedRows();
				// A row qualifies only when its pinned cell holds no bool and its editable cell
				// holds the bool true.
				List<global::System.Windows.Forms.DataGridViewRow> list6 = selectedRows2.Where((global::System.Windows.Forms.DataGridViewRow o) => o.Selected && !(o.Cells["ZALTEZAElementPinned"].Value is bool) && (o.Cells["ZALTEZAElementEditable"].Value is bool) && (bool)o.Cells["ZALTEZAElementEditable"].Value).ToList();
				global::System.Windows.Forms.DataGridViewRow firstRowSelected = GetSelectedRows().FirstOrDefault();
				// A single element is replaced by the elements of the qualifying rows, which are
				// then taken from every selected row of the grid, so values and elements match by index.
				if (list5.Count == 1)
				{
					list6 = (from o in GetAllRows()
					where o.Selected && !(o.Cells["ZALTEZAElementPinned"].Value is bool) && (o.Cells["ZALTEZAElementEditable"].Value is bool) && (bool)o.Cells["ZALTEZAElementEditable"].Value
					select o).ToList();
					list5 = list6.Select((global::System.Windows.Forms.DataGridViewRow o) => (GetBoundRow(o)["ZALTEZAElementHid"] as ElementInfoCS).Element).ToList();
				}
				// The first selected row decides which column receives results and which element
				// supplies the parameter types.
				if (firstRowSelected != null)
				{
					try
					{
						List<global::System.Windows.Forms.DataGridViewCell> list7 = new List<global::System.Windows.Forms.DataGridViewCell>();
						int num2 = -1;
						// The target column is the first column whose cell is selected in the
						// first selected row. Only that column's cells from qualifying rows are
						// collected, once per qualifying row.
						foreach (global::System.Windows.Forms.DataGridViewColumn item in bidBrowser.DataGridView.Columns)
						{
							foreach (global::System.Windows.Forms.DataGridViewRow item2 in list6)
							{
								if (num2 == -1 && firstRowSelected.Cells[item.Index].Selected)
								{
									num2 = item.Index;
								}
								if (num2 == item.Index && firstRowSelected.Cells[item.Index].Selected)
								{
									list7.Add(item2.Cells[item.Index]);
								}
							}
						}
						global::Autodesk.Revit.DB.Element element = (GetBoundRow(firstRowSelected)["ZALTEZAElementHid"] as ElementInfoCS).Element;
						Autodesk.Revit.DB.Parameter parameter = ElementInfoCS.GetParameter(element, text3);
						global::Autodesk.Revit.DB.Parameter selectedParameterOriginal = ElementInfoCS.GetParameter(element, text3);
						Element objectTypeAsElement = ElementInfoCS.GetObjectTypeAsElement(element, null);
						if (objectTypeAsElement != null)
						{
							try
							{
								Autodesk.Revit.DB.Parameter parameter2 = ElementInfoCS.GetParameter(objectTypeAsElement, text3);
								if (parameter2 != null)
								{
									_ = ElementInfoCS.GetParameter(objectTypeAsElement, text3).StorageType;
									_ = ElementInfoCS.GetParameter(objectTypeAsElement, text3).StorageType;
								}
							}
							catch
							{
							}
						}
						// Without the target parameter on the first element, no dialog is shown
						// and nothing is written.
						if (parameter != null)
						{
							List<List<object>> list8 = new List<List<object>>();
							List<global::System.Collections.Generic.KeyValuePair<string, object>> list9;
							if (filterCategory != null)
							{
								list9 = global::PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, filterCategory, selectedParameterOriginal.StorageType, false);
							}
							else
							{
								list9 = global::PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue(commandData.Application.ActiveUIDocument.Document, element.Category, selectedParameterOriginal.StorageType, false);
							}
							object obj = null;
							// Builds one list per source parameter, holding one value per
							// qualifying row in row order, so the dialog receives parameters by
							// rows.
							for (int k = 0; k <= list9.Count - 1; k++)
							{
								List<object> list10 = new List<object>();
								foreach (global::System.Windows.Forms.DataGridViewRow item3 in list6)
								{
									global::Autodesk.Revit.DB.Element element2 = (GetBoundRow(item3)["ZALTEZAElementHid"] as ElementInfoCS).Element;
									parameter = ElementInfoCS.GetParameter(element2, list9[k].Key);
									// A parameter missing on the instance is looked up on its type
									// element.
									if (parameter == null)
									{
										Element objectTypeAsElement2 = MyElement.GetObjectTypeAsElement(element2);
										parameter = ElementInfoCS.GetParameter(objectTypeAsElement2, list9[k].Key);
									}
									try
									{
										// The grid cell's value is preferred. When no column bears
										// the parameter name, the indexer throws and the value is
										// read from the model, with null stored as DBNull.
										list10.Add(item3.Cells[parameter.Definition.Name].Value);
									}
									catch
									{
										obj = ElementInfoCS.GetParameterValue(parameter);
										if (obj == null)
										{
											obj = global::System.DBNull.Value;
										}
										list10.Add(obj);
									}
								}
								list8.Add(list10);
							}
							global::PelreLia.Revit.BID.ExtentionsLC.CalculateValue.CalculateValue calculateValue = new global::PelreLia.Revit.BID.ExtentionsLC.CalculateValue.CalculateValue(list9, list8, selectedParameterOriginal.StorageType);
							if (calculateValue.ShowDialog() == DialogResult.OK)
							{
								string parameterName = text3;
								// Only the first qualifying row's element is passed; list6 must be
								// non-empty here or the indexer throws.
								List<Autodesk.Revit.DB.Element> elementList = new List<Autodesk.Revit.DB.Element> { (GetBoundRow(list6[0])["ZALTEZAElementHid"] as ElementInfoCS).Element };
								AddToAllParametersIfNeeded(parameterName, elementList);
								AddToSelectedParameters(text3);
								List<object> selectedCalculatedValues = calculateValue.SelectedCalculatedValues;
								// Results are matched to list5 by index, so the dialog must return
								// at least one value per element in list5.
								for (int num3 = 0; num3 < list5.Count; num3++)
								{
									Autodesk.Revit.DB.Element item4 = list5[num3];
									Autodesk.Revit.DB.Parameter parameter3 = ElementInfoCS.GetParameter(item4, text3);
									if (parameter3 == null)
									{
										continue;
									}
									switch (parameter3.StorageType)
									{
									case global::Autodesk.Revit.DB.StorageType.Integer:
										try
										{
											double result = 0.0;
											string text = selectedCalculatedValues[num3].ToString();
											// Group separators are stripped only when the culture
											// uses a comma, so "1,234" parses as 1234. Text that
											// does not parse leaves the parameter unchanged.
											if (global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												text = text.Replace(",", "");
											}
											if (double.TryParse(text, out result))
											{
												// Values are rounded before the integer cast, so 2.5
												// becomes 2 under banker's rounding, then 2.
												result = global::System.Math.Round(result, 0);
												parameter3.Set((int)result);
											}
											continue;
										}
										catch
										{
											continue;
										}
									case global::Autodesk.Revit.DB.StorageType.Double:
										try
										{
											double result2 = 0.0;
											string text2 = selectedCalculatedValues[num3].ToString();
											if (global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												text2 = text2.Replace(",", "");
											}
											if (double.TryParse(text2, out result2))
											{
												parameter3.Set(result2);
											}
											continue;
										}
										catch
										{
											continue;
										}
									// String storage breaks out of the switch to the Set call
									// below the switch; every other case continues.
									case global::Autodesk.Revit.DB.StorageType.String:
										break;
									case global::Autodesk.Revit.DB.StorageType.ElementId:
										parameter3.Set(selectedCalculatedValues[num3] as Autodesk.Revit.DB.ElementId);
										continue;
									default:
										continue;
									}
									parameter3.Set(selectedCalculatedValues[num3] as string);
								}
								// Grid cells are matched to results by the same index. Here
								// parameter is the last source parameter resolved in the loop
								// above, and its storage type decides how the cell value is
								// converted.
								for (int l = 0; l < list7.Count; l++)
								{
									if (parameter == null)
									{
										list7[l].Value = selectedCalculatedValues[l];
										continue;
									}
									_ = parameter.StorageType;
									if (parameter.StorageType == global::Autodesk.Revit.DB.StorageType.Integer)
									{
										try
										{
											double result3 = 0.0;
											string text5 = selectedCalculatedValues[l].ToString();
											if (global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												text5 = text5.Replace(",", "");
											}
											if (double.TryParse(text5, out result3))
											{
												result3 = global::System.Math.Round(result3, 0);
												list7[l].Value = (int)result3;
											}
											else
											{
												// Unparsable text is shown as returned rather than
												// dropped, unlike the element write.
												list7[l].Value = selectedCalculatedValues[l];
											}
											continue;
										}
										catch
										{
											list7[l].Value = selectedCalculatedValues[l];
											continue;
										}
									}
									if (parameter.StorageType == global::Autodesk.Revit.DB.StorageType.Double)
									{
										try
										{
											double result4 = 0.0;
											string text4 = selectedCalculatedValues[l].ToString();
											if (global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == ",")
											{
												text4 = text4.Replace(",", "");
											}
											if (double.TryParse(text4, out result4))
											{
												list7[l].Value = result4;
											}
											else
											{
												list7[l].Value = selectedCalculatedValues[l];
											}
											continue;
										}
										catch
										{
											list7[l].Value = selectedCalculatedValues[l];
											continue;
										}
									}
									list7[l].Value = selectedCalculatedValues[l];
								}
								// Refreshes the grid for the target parameter after both the
								// elements and the cells have been updated.
								RefreshDataLIGHT(text3, null, true, true);
							}
						}
					}
					catch (global::System.Exception ex)
					{
						global::System.Windows.Forms.MessageBox.Show(ex.Message, global::Ac.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
			}
		}
	}
}
