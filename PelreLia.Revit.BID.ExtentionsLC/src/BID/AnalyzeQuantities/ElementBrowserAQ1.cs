/*
 * Builds a read-only quantity analysis grid in which elements are grouped, not listed one per row.
 * The elements come from the caller or from a category prompt, and InitData turns them into a
 * per-element DataTable with type id and nest level columns. Agregate then sorts that table by the
 * controller's grouping fields and makes one "Groups" row per distinct combination, holding a
 * count and, for each selected parameter, a sum or a shared or varying value. It hands the result
 * to bidBrowser. InitData must run before any Agregate call, because Agregate reads
 * _allElementsTable and allParameters, which the button, configuration and refresh handlers reuse
 * to regroup without rebuilding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Xml.Serialization;

using ar = Autodesk.Revit;
using arDB = Autodesk.Revit.DB;
using arUI = Autodesk.Revit.UI;

using acGui = Ac.Gui.Forms;
using acMui = Ac.Mui;

using arCM = PelreLia.Revit.BID.ExtentionsLC.Common;
using arCMD = PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using arCMForms = PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using arDataSerializations = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using arUtils = PelreLia.Revit.BID.ExtentionsLC.Utilities;
using arSerials = PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using arDSUtil = PelreLia.Revit.BID.ExtentionsLC.Utilities.DataSetUtilities;

namespace PelreLia.Revit.BID.ExtentionsLC.BID.AnalyzeQuantities
{
    /// <summary>
    /// Element browser that shows aggregated groups of elements; its grid is set read-only in
    /// Agregate, and selecting elements in Revit is left empty.
    /// </summary>
    public class ElementBrowserAQ1 : arCMD.ElementBrowserModify2
	{
		/// <summary>
		/// Copied onto the browser's configure-grouping button every time Agregate shows data.
		/// </summary>
		public bool ButtonConfigureGroupingEnabled = true;

		/// <summary>
		/// Set after the first grid context menu is generated, so later Agregate calls don't
		/// generate it again.
		/// </summary>
		private bool _isMenuGenerated;
		/// <summary>
		/// Per-element table from InitData, kept so that Agregate can regroup it;
		/// bidBrowser_AfterConfigureParameter can replace it with a refilled table.
		/// </summary>
		private System.Data.DataTable _allElementsTable;
		public string selectedParametersFilePreffix = "spap_";  // selectedParameters added params for analyze quantities
		public string groupingFilePreffix = "groupingap_";  // grouping params for analyze quantities
		#region Event

		public event EventHandler SelectedCategoriesChanged;

		#endregion

		#region Constructors

		public ElementBrowserAQ1()
		{
		}

		#endregion

		#region Init

		/// <summary>
		/// Each call adds one more subscription to AfterConfigureQuantity, so calling Init twice
		/// runs the handler twice per event.
		/// </summary>
		public override bool Init(arUI.ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<arCM.ElementInfoCS> elements, HashSet<arCM.ElementInfoCS> selectedElements)
		{
			bidBrowser.AfterConfigureQuantity += new EventHandler(bidBrowser_AfterConfigureParameter);
			return InitNew(commandData, allDocuments, elements, selectedElements);
		}

		/// <summary>
		/// Resets the parameter state, works out the selected categories, then builds the tables
		/// through InitData; it returns false only when the category prompt is cancelled.
		/// </summary>
		public override bool InitNew(arUI.ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<arCM.ElementInfoCS> elements, HashSet<arCM.ElementInfoCS> selectedElements)
		{
			this.commandData = commandData;
			this.selectedElements = selectedElements;
			this._allDocuments = allDocuments;
			this._selectedCategories = new List<ar.DB.Category>();
			this.allParameters = new Dictionary<string, arCMD.ParameterInfo>();
			this.hiddenColumns = new HashSet<string>();
			this.commonParameters = new Dictionary<string, arCMD.ParameterInfo>(this.allParameters);
			if (elements.Count == 0)
			{
				// The progress window is hidden while the category dialog is open and shown again
				// once categories are chosen.
				if (acGui.Progress.IsShown)
					acGui.Progress.Hide();
				if (!InitFromEmptySelection(allDocuments, ref elements))
				{
					return false;
				}

				acGui.Progress.Show(false);
			}
			else
			{
				// Collects the category id of each element, skipping elements with no category;
				// Distinct below turns, say, three walls and two doors into two ids.
				var cats =
					from eli in elements
					let elem = eli.Element
					let cat =
						(elem.Category != null)
						? elem.Category
						: null
					let code =
						(cat != null)
						? elem.Category.Id.IntegerValue
						: 0
					where cat != null && code != 0
					select code;
				cats = cats.Distinct();
				this._selectedCategories = new List<arDB.Category>();
				foreach(int categoryId in cats)
				{
					// A built-in category id is looked up in the active document's categories.
					// Any other id falls back to the category of an element that carries it.
					arDB.BuiltInCategory bicCategory = (arDB.BuiltInCategory)categoryId;
					arDB.Category category = null;
					try { category = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(bicCategory); }
					catch { }
					if (category == null)
						category = elements.First(eli => eli.Element.Category != null && eli.Element.Category.Id.IntegerValue == categoryId).Element.Category;
					_selectedCategories.Add(category);
				}
			}
			_allElements = elements;
			// The sort handler is added on every InitNew call, like the Init subscription above.
			bidBrowser.SortDataEvent += new arCMD.BidBrowserModify2.SortDataEventHandler(SortData);
			// The element manager is created only on the first call and reused after that.
			if (_bem == null)
			{
				_bem = new arCMD.BidBrowserElementManagerModify2(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection);
				_bem.GenerateElementSelectionFunction();
			}
			return InitData(elements, allDocuments);
		}

		/// <summary>
		/// Вызывает форму выбора категорий для класса ElementBrowserAQ1
		/// </summary>
		/// <param name="allDocuments">List of all documents.</param>
		/// <param name="elements">List of elements</param>
		/// <returns>True or False</returns>
		protected override bool InitFromEmptySelection(List<ar.DB.Document> allDocuments, ref List<arCM.ElementInfoCS> elements)
		{
			GC.Collect();
			// When called from InitNew, _selectedCategories was just reset, so nothing is
			// preselected; from GenericButton1_Click the current categories are preselected.
			ModifyElementsCategories mCategories = new ModifyElementsCategories(commandData.Application.ActiveUIDocument.Document);
			mCategories.preselectedCategories = this._selectedCategories;
			mCategories.multiSelect = true;
			bool isCategoriesSelected = mCategories.PromptSelectCategory();
			if (isCategoriesSelected)
			{
				List<ar.DB.Category> categories = mCategories.selectedCategories;
				_selectedCategories = new List<ar.DB.Category>();
				// A successful selection replaces the element list with the elements of the chosen
				// categories. It returns true even when no category was picked.
				elements = new List<arCM.ElementInfoCS>();
				if (categories != null && categories.Count > 0)
				{
					foreach (ar.DB.Category item in categories)
					{
						try { _selectedCategories.Add(item); }
						catch {}
						// Appends the chosen category's elements from all documents into the new
						// element list through the ref parameter.
						arCM.DocumentManager.GetCategoryElementInfoCS(allDocuments, item, ref elements);
					}
					return true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Overload that prompts with a SelectCategoryModify2 form when no elements are given;
		/// every element it returns is also added to selectedElements, and cancelling returns
		/// false.
		/// </summary>
		public override bool Init(arUI.ExternalCommandData commandData, List<Autodesk.Revit.DB.Document> allDocuments, List<arCM.ElementInfoCS> elements, HashSet<arCM.ElementInfoCS> selectedElements, arCMForms.SelectCategoryModify2 form)
		{
			this.commandData = commandData;
			this.selectedElements = selectedElements;
			if (elements.Count == 0)
			{
				if (form == null)
					form = new arCMForms.SelectCategoryModify2(commandData);
				form.ShowDialog();
				if (form.DialogResult == DialogResult.OK)
				{
					elements = form.CategoryElements;
					foreach (var item in elements)
						selectedElements.Add(item);
				}
				else
					return false;
			}
			return InitData(elements, allDocuments);
		}

		/// <summary>
		/// Rebuilds the parameter dictionaries and the per-element table from scratch, adds the
		/// derived columns, and ends by calling Agregate.
		/// </summary>
		public bool InitData(List<arCM.ElementInfoCS> elements, List<ar.DB.Document> allDocuments)
		{
			if (allDocuments != null)
				_allDocuments = allDocuments;

			#region Initialize table background

			allParameters = new Dictionary<string, arCMD.ParameterInfo>();
			hiddenColumns = new HashSet<string>();
			// Copies the still-empty allParameters, so commonParameters starts empty and is filled
			// by BuildTable through ref.
			commonParameters = new Dictionary<string, arCMD.ParameterInfo>(this.allParameters);

			groupingParameters = new Dictionary<string, arCMD.ParameterInfo>();
			arCMD.ElementsToDataTable elementsToDataTable = new arCMD.ElementsToDataTable(false);
			GC.Collect();
			_allElementsTable = elementsToDataTable.BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, _allDocuments, false, true, ref groupingParameters);
			_allElementsTable.TableName = "Main";
			// The grouping fields are offered as columns too, so that they can stay among the chosen ones.
			foreach (string groupingField in new string[] { "Category", "Family", "Type" })
				if (groupingParameters.ContainsKey(groupingField) && !allParameters.ContainsKey(groupingField))
					allParameters.Add(groupingField, groupingParameters[groupingField]);
			GC.Collect();

			_allElementsTable.Columns.Add("res_ElementTypeFullId");	// contains element's _allElementsTable.row type id (not for elimanates)
			_allElementsTable.Columns.Add("res_NestLevel", typeof(int));	// Элемент nest
			// This column stays empty in the per-element table; Agregate writes the counts into
			// the Groups table's own column.
			_allElementsTable.Columns.Add("res_Quantity", typeof(Int32));	// Element count

			// Each row gets its element type's full id and its nest level; if anything throws,
			// that row's cells stay DBNull but the row is still counted.
			foreach (DataRow row in _allElementsTable.Rows)
			{
				try
				{
					arCM.ElementInfoCS eli = row["ZALTEZAElementHid"] as arCM.ElementInfoCS;
					arDB.Element objectTypeAsElement = arCM.ElementInfoCS.GetObjectTypeAsElement(eli.Element); // получает arDB.ElementType из элемента класса ElementInfoCS
					arCM.ElementInfoCS elementInfoCS2 = new arCM.ElementInfoCS(objectTypeAsElement, false);
					elementInfoCS2.SetFullId();
					row["res_ElementTypeFullId"] = elementInfoCS2.FullId;
					row["res_NestLevel"] = arCM.ElementInfoCS.GetNestLevel(eli.Element);  // находит NestLevel
				}
				catch {};
			}

			#endregion
			// Grouping and display happen only after both derived columns are filled, since
			// Agregate filters on res_ElementTypeFullId.
			Agregate(_allElementsTable);

			return true;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Groups the per-element table by the controller's selected fields, fills one result row
		/// per group and passes the result to bidBrowser.
		/// </summary>
		private void Agregate(System.Data.DataTable dtAllElements)
		{
			GC.Collect();

			// Allows one retry: the first failing sort deletes the controller's saved file and
			// reads the fields again, and a second failure returns without showing anything.
			bool pokusT1 = false;
			string[] columns;
			while(true)
			{
				string sortText = "";
				// With exactly one category, the default configuration is given that category's id
				// before the grouping fields are read.
				if (_selectedCategories != null && _selectedCategories.Count == 1)
				{
					arCMD.ElementInfoControlerModify2 ec = controler as arCMD.ElementInfoControlerModify2;
					if (ec != null && ec.DefaultConfiguration != null)
						ec.DefaultConfiguration.SetCategoryData(_selectedCategories[0].Id.IntegerValue);
				}
				columns = controler.GetFilterSelectedFields(out sortText, dtAllElements);
				// An empty sort text means no sort is applied, and the returned columns are used
				// as they are.
				if (sortText == "") break;
				try
				{
					dtAllElements.DefaultView.Sort = sortText;
					break;
				}
				catch (IndexOutOfRangeException ex)
				{
					if(!pokusT1)
					{
						string message = ex.Message; // для unit testing
						ElementInfoControlerAQ1 controler1 = controler as ElementInfoControlerAQ1;
						// If the controller is not an ElementInfoControlerAQ1, the loop stops and
						// grouping goes on with the columns already read.
						if (controler1 == null) break;
						controler1.DeleteFile();
						pokusT1 = true;
						continue;
					}
					else return;
				}
			}
			// Makes one row per distinct combination of the grouping columns, in the view's sort
			// order; five elements of two types grouped by Family and Type give two rows.
			var scr = dtAllElements.DefaultView.ToTable(true, columns); // Всегда создает новую таблицу из существующей
			scr.TableName = "Groups";
			// Null means no saved selection exists yet, so the file is rebuilt and read again.
			var selParameters = LoadSelectedParameters();
			//	может null possible  Loaded from last session only
			if (selParameters == null)
			{
				RefreshSelectedParameters(_specifiedParametersFileName);	// recreate file
				selParameters = LoadSelectedParameters();	// and reload
			}
			#region Create dynamic columns
			scr.Columns.Add("res_Quantity", typeof(Int32));	// Queantity 
			// Entries are added to allParameters so that the browser can describe these columns.
			if(!allParameters.ContainsKey("res_Quantity"))
				allParameters.Add("res_Quantity", GlobalValuesBID.GetQuantityParameterInfo());
			if (!allParameters.ContainsKey("res_NestLevel"))
				allParameters.Add("res_NestLevel", new arCMD.ParameterInfo("res_NestLevel", arDB.StorageType.Integer, "globalCaptionNestLevel"));
			if (!scr.Columns.Contains("ZALTEZAElementHid"))
				scr.Columns.Add("ZALTEZAElementHid", typeof(arCM.ElementInfoCS));
			foreach (arCMD.ParameterInfo pi in selParameters)
			{
				if (pi != null && !scr.Columns.Contains(pi.Name))
					scr.Columns.Add(pi.Name);
			}
			#endregion
			#region  Filling scriptRows

			DataView dv = null;
			System.Data.DataTable dtInspect = null;
			string valString_notThisParam  = Ac.Mui.Localization.GetString("globalCaptionVaries");
			// For each group row, a filter ANDs one condition per grouping column; Substring(5)
			// strips the leading " AND ", so at least one grouping column is needed.
			foreach (DataRow scriptRow in scr.Rows)
			{
				string dFilter = "";
				foreach (string grp in columns)
				{
					string str_addGrp = arDSUtil.GetString4RowFilter(grp, scriptRow[grp]);
					dFilter += " AND " + str_addGrp;
				}
				dFilter = dFilter.Substring(5);
				dv = new DataView(dtAllElements, dFilter, "", DataViewRowState.CurrentRows);
				// The group's count is the number of element rows that match the filter.
				scriptRow["res_Quantity"] = dv.Count;	// Writting count
				foreach (arCMD.ParameterInfo p in selParameters)
				{
					// Quantity is skipped because the count already fills it; parameters with no
					// column in the element table are left empty.
					if (p != null && p.mlCode != "globalCaptionQuantity"
						&& dv.Table.Columns.Contains(p.Name))
					{
						// A Total parameter is summed over the group, and values that fail to
						// convert are skipped: 2.5, 3 and an empty cell give 5.5.
						if (PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue.GetItemValueAsBoolean(p.KeyValueList, "Total"))
						{
							double val = 0;
							foreach (DataRowView row in dv)
							{
								try
								{
									val += Convert.ToDouble(row[p.Name]);
								}
								catch {}
							}
							scriptRow[p.Name] = val;
						}
						else
						{
							// Otherwise the distinct values decide: one value is copied, and two
							// or more (a DBNull counts as one) show the localized "varies"
							// caption.
							dtInspect = dv.ToTable(true, p.Name);
							if (dtInspect.Rows.Count == 1)
								scriptRow[p.Name] = dtInspect.Rows[0][p.Name];
							else scriptRow[p.Name] = valString_notThisParam;
						}
					}
				}
				// Only when every element in the group shares one type is that type, if it is in
				// the active document, stored as the row's element.
				dtInspect = dv.ToTable(true, "res_ElementTypeFullId");
				if (dtInspect.Rows.Count == 1)
				{
					arCM.ElementInfoCS eInfo = dv[0]["ZALTEZAElementHid"] as arCM.ElementInfoCS;
					arDB.ElementType elemType = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetObjectTypeAsElementType(eInfo.Element);
					if (elemType != null && arCM.DocumentManager.IsActiveUIDocument(commandData.Application, elemType.Document))
						scriptRow["ZALTEZAElementHid"] = new arCM.ElementInfoCS(elemType, true);
				}
			}
			#endregion
			_dataTable = scr;

			if (_dataTable == null) return;

			#region Display data

			// Grid columns follow the saved parameter order.
			selectedParameters = new List<string>();

			foreach (arCMD.ParameterInfo item in selParameters)
			{
				selectedParameters.Add(item.Name);
			}
			bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);
			bidBrowser.buttonConfigureGrouping.Enabled = ButtonConfigureGroupingEnabled;
			bidBrowser.dataGridView.ReadOnly = true;
			// A new element manager is built on each call, but the menu is generated only the
			// first time.
			arCMD.BidBrowserElementManagerModify2 _bem = new arCMD.BidBrowserElementManagerModify2(bidBrowser, "ZALTEZAElementHid", commandData, pnDynamicSection);
			if (!_isMenuGenerated)
			{
				_bem.GenerateMenuDl();
				_isMenuGenerated = true;
			}

			#endregion
			GC.Collect();
		}

		/// <summary>
		/// After the quantity configuration changes, grouping sources that were newly added are
		/// loaded into the element table, and the table is then regrouped; on any exception the
		/// current table is regrouped as it is.
		/// </summary>
		public void bidBrowser_AfterConfigureParameter(object sender, EventArgs e)
		{
			try
			{
				arDataSerializations.ElementFilterSelected selectedFilter;
				arDataSerializations.ElementFilter _filter;
				bidBrowser._controler.GetFilter(out _filter, out selectedFilter);
				arCM.ElementInfoCS.ElementFieldGroups newGroups = bidBrowser.GetNewlyAddedGroups(selectedFilter.Groups);
				if (newGroups != arCM.ElementInfoCS.ElementFieldGroups.None)
				{
					arCMD.ElementsToDataTable elementsToDataTable = new arCMD.ElementsToDataTable(false);
					Dictionary<string, arCMD.ParameterInfo> allParameters = new Dictionary<string, arCMD.ParameterInfo>();
					HashSet<string> columnsHidden = new HashSet<string>();
					Dictionary<string, arCMD.ParameterInfo> commonParameters = new Dictionary<string, arCMD.ParameterInfo>(allParameters);
					List<arCMD.ParameterInfo> selectedParameters = new List<arCMD.ParameterInfo>();
					_allElementsTable = elementsToDataTable.RefillDataTable(_allElements, columnsHidden, ref allParameters, ref commonParameters, this._allDocuments, true, _allElementsTable, newGroups, this._allDocuments);
				}
				Agregate(_allElementsTable);
			}
			catch (Exception)
			{
				Agregate(_allElementsTable);
			}
		}

		/// <summary>
		/// Ignores the list passed in and returns the default columns: quantity, then mark.
		/// </summary>
		public override List<arCMD.ParameterInfo> DefaultColumnsInitialization(List<arCMD.ParameterInfo> list)
		{
			list = new List<arCMD.ParameterInfo>();
			list.Add(GlobalValuesBID.GetQuantityParameterInfo());
			list.Add(GlobalValuesBID.GetMarkParameterInfo());
			return list;
		}

		public override void Init(string specifiedParametersFileName)
		{
			// The controller must exist before base.Init runs, so the base setup uses this
			// controller.
			controler = new arCMD.ElementInfoControlerModify2();
			base.Init(specifiedParametersFileName);
			// Changing values is hidden because the grid shows aggregated, read-only rows.
			var itemToHide = bidBrowser.GridContextMenu.Items["menuItemChangeValue"];
			itemToHide.Visible = false;
			bidBrowser.DataUpdate += new EventHandler(bidBrowser_DataUpdate);
		}

		private void bidBrowser_DataUpdate(object sender, EventArgs e)
		{
		}

		#region Generic

		/// <summary>
		/// UI state is collected before the dialog and restored after regrouping, and only when the
		/// dialog was confirmed.
		/// </summary>
		public override void GenericButton_Click(object sender, EventArgs e)
		{
			bool needRefreshData = false;
			bidBrowser.CollectUiData();

			RunGeneric(ref needRefreshData);

			if (needRefreshData)
			{
				Agregate(_allElementsTable);
				bidBrowser.SetUiData();
			}
		}

		/// <summary>
		/// Shows the parameter selection dialog; on OK it saves the chosen parameters with their
		/// Total flags, refreshes the browser, reapplies the earlier row filter and prunes the
		/// saved grouping.
		/// </summary>
		private void RunGeneric(ref bool needRefreshData)
		{
			SelectedParametersInfoList = null;
			// Taken before bidBrowser.Init below, which reloads the grid.
			var selectedElementsFromCurrentGridView = GetCurrentGridViewRows();

			arCMD.SelectElementsForm4Agregation form = new arCMD.SelectElementsForm4Agregation(allParameters, commonParameters, LoadSelectedParameters(), ref _allElementsTable);
			arUtils.FormsUtilities _formUtil = new arUtils.FormsUtilities();
			_formUtil.KeyFieldName = "Description";
			form.dgAvailable.KeyPress += _formUtil.DataGridView_SetCurrentCell;
			form.ShowDialog();

			if (form.DialogResult == DialogResult.OK)
			{
				needRefreshData = true;
				List<arCMD.ParameterInfo> pInfo = new List<arCMD.ParameterInfo>();
				foreach (System.Windows.Forms.DataGridViewRow pInfoRow in form.dgSelected.Rows)
				{
					arCMD.ParameterInfo pInfo1 = pInfoRow.Cells["ParameterInfo"].Value as arCMD.ParameterInfo;
					// Quantity is always saved as a total, whatever its checkbox shows.
					if (pInfo1.Name == "res_Quantity")
					{
						List<PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue> kV = new List<arSerials.KeyValue>();
						arSerials.KeyValue.AddItem(ref kV, "Total", true.ToString());
						pInfo1.KeyValueList = kV;
					}
					else
					{
						List<PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.KeyValue> kV = new List<arSerials.KeyValue>();
						bool totalValue = false;
						// An unset Total checkbox is stored as false.
						if (!(pInfoRow.Cells["Total"].Value is System.DBNull))
							totalValue = (bool)pInfoRow.Cells["Total"].Value;
						arSerials.KeyValue.AddItem(ref kV, "Total", totalValue.ToString());
						pInfo1.KeyValueList = kV;
					}
					pInfo.Add(pInfo1);
				}
				SaveSelectedParameters(pInfo);
				SelectedParametersInfoList = pInfo;
				selectedParameters = new List<string>(
					from x in pInfo
					select x.Name);

				AddSpecialColumns();

				#region s
				// apply selected parameters
				bidBrowser.Init(commandData, _dataTable, selectedParameters, controler);

				// Only rows whose element was among the grid's earlier rows are kept; if filtering
				// throws, the grid stays unfiltered.
				if (selectedElementsFromCurrentGridView != null && selectedElementsFromCurrentGridView.Count > 0)
				{
					try
					{
						bidBrowser.FilterRows(delegate(object row)
						{
							return selectedElementsFromCurrentGridView.Contains((arCM.ElementInfoCS)((System.Data.DataRow)row)["ZALTEZAElementHid"]);
						});
					}
					catch { }
				}
				#endregion

				ElementInfoControlerAQ1 controler1 = controler as ElementInfoControlerAQ1;
				if (controler1 != null)
				{
					// Grouping fields that are no longer among the selected parameters, nor columns
					// of the elements' table, are removed from the saved grouping. This keeps the
					// next sort from naming a missing column.
					var notInParamInfo = controler1.CheckFilterSelected4Delete(pInfo);
					if (notInParamInfo.Count > 0)
					{
						string sortText1 = "";
						// Reads the saved grouping fields with no table, so that the kept ones can
						// be written back.
						string[] allParamsInStart = controler1.GetFilterSelectedFields(out sortText1, null);
						List<string> paramsStay = new List<string>();
						foreach (string fieldName in allParamsInStart)
						{
							// A field is dropped only when it is both flagged and absent from the
							// element table; a flagged field that is still a column stays.
							if (!notInParamInfo.Contains(fieldName) || _allElementsTable.Columns.Contains(fieldName))
							{
								paramsStay.Add(fieldName);
							}
						}
						ElementInfoControlerAQ1.SerializeSelected(paramsStay);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Unsubscribes itself, so this runs once per subscription, and it clears the selected
		/// elements.
		/// </summary>
		public override void bidBrowser_TreeAfterSelect(object sender, EventArgs args)
		{
			bidBrowser.TreeAfterSelect -= bidBrowser_TreeAfterSelect;
			selectedElements.Clear();
		}

		/// <summary>
		/// Prompts for categories again; inside FormAnalyseQuantities1 it selects those categories'
		/// elements in Revit and closes the form with RefreshData, and otherwise it rebuilds the
		/// tables in place; cancelling does nothing.
		/// </summary>
		public override void GenericButton1_Click(object sender, EventArgs e)
		{
			bidBrowser.CollectUiData();
			if (InitFromEmptySelection(_allDocuments, ref _allElements))
			{
				FormAnalyseQuantities1 form = FindForm() as FormAnalyseQuantities1;
				if (form != null)
				{
					PelreLia.Revit.BID.ExtentionsLC.Utilities.SelectionUtils.SelectElementsInDocument(commandData.Application.ActiveUIDocument, _selectedCategories, true);
					form.ExitCode = FormAnalyseQuantities1.ExitCodes.RefreshData;
					form.Close();
				}
				else
				{
					InitData(_allElements, _allDocuments);
					bidBrowser.SetUiData();
				}
			}
		}

		/// <summary>
		/// Sorting is passed to the shared numeric sort utility.
		/// </summary>
		private void SortData(object sender, arCM.EventHandlers.BidBrowserSortDataEventArgs e)
		{
			arUtils.Utilities.SortDataNumeric(this, e);
		}

		#region Selection of element

		public override void SelectAllElementsInRevit()
		{
		}

		public override void SelectGridViewElementsInRevit()
		{
		}

		#endregion
		/// <summary>
		/// Regroups with the current configuration before the base refresh runs.
		/// </summary>
		public override void RefreshConfiguration()
		{
			Agregate(_allElementsTable);
			base.RefreshConfiguration();
		}
		public override void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
		}

		#endregion
	}
}
