/*
 * Assigns sort marks to Revit elements. Every parameter the config uses becomes a DataTable
 * column, and expression columns join group-by and number-by values into text keys. The rows are
 * sorted and numbered within each group, then optionally sub-numbered within each group-and-number
 * pair. BuildMark joins the configured mark parts into the final mark, which is written to the
 * mark parameter. The current keys and numbers are saved in each element's stored data and read
 * back on the next run, so non-compact sorting can keep earlier numbers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.ElementData;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Controllers
{
	public class SMNumbering
	{
#region "SortMarkElements"

        public static void SortMarkElements(List<Element> elements, SMConfig config, out List<Element> sortedElements)
		{
			sortedElements = new List<Element>();

			//ziskame zoznam vsetkych parametrov na ktorych zavisi numbering
			SMParameters parametersNumbering = new SMParameters();
			// The AddIfNotContains calls merge all parameter lists without repeats, because each
			// parameter becomes a table column and DataTable rejects two columns with the same
			// name.
			parametersNumbering.AddRangeIfNotContains(config.ParamsGroupBy);
			parametersNumbering.AddRangeIfNotContains(config.ParamsNumberBy);
			if (config.EnableSubNumbering) {
				parametersNumbering.AddRangeIfNotContains(config.ParamsSubNumberBy);
			}
			parametersNumbering.AddRangeIfNotContains(config.ParamsSortBy);

			foreach (SMMarkPart item in config.Mark) {
				parametersNumbering.AddIfNotContains(item.Parameter);
			}

			parametersNumbering.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkNumber);
			if (config.EnableSubNumbering) {
				parametersNumbering.AddIfNotContains(config.PredefinedParameters.ParameterSortMarkSubNumber);
			}
			parametersNumbering.AddIfNotContains(config.PredefinedParameters.ParameterSortMark);

			//vytvorime DataTable v ktorom budeme sortovat a numerovat elementy
			DataTable table = new DataTable();

			// Keeps the element object in its row so it can be recovered after sorting copies the
			// rows into a new table.
			table.Columns.Add("Element", typeof(Element));

			foreach (SMParameter item in parametersNumbering) {
				table.Columns.Add(item.ID().Value, item.DisplaySystemType());
			}

			//SORT MARK GROUP ID
			//------------------

			string expr = "";
			foreach (SMParameter item in config.ParamsGroupBy) {
				if (!string.IsNullOrEmpty(expr)) {
					expr += " + '---' + ";
				}

				// ISNULL turns a missing value into the text NULL, so every row still gets a key;
				// for group values A and empty the key is A---NULL. With no group-by parameters
				// the expression stays empty, the column holds no values, and NumberTableRows
				// treats every row as group "".
				expr += "ISNULL([" + item.ID().Value + "],'NULL')";
			}
			table.Columns.Add("SortMarkGroupID", typeof(string), expr);

			//SORT MARK NUMBER ID
			//------------------

			expr = "";
			foreach (SMParameter item in config.ParamsNumberBy) {
				if (!string.IsNullOrEmpty(expr)) {
					expr += " + '---' + ";
				}
				expr += "ISNULL([" + item.ID().Value + "],'NULL')";
			}
			table.Columns.Add("SortMarkNumberID", typeof(string), expr);

			//SORT MARK SUB-GROUP ID
			//----------------------

			if (config.EnableSubNumbering) {
				// The sub-group is the pair of group key and number key, so sub-numbers restart at
				// 1 for every distinct numbered item within a group.
				expr = "ISNULL([SortMarkGroupID],'NULL') + '---' + ISNULL([SortMarkNumberID],'NULL')";
				table.Columns.Add("SortMarkSubGroupID", typeof(string), expr);

				expr = "";
				foreach (SMParameter item in config.ParamsSubNumberBy) {
					if (!string.IsNullOrEmpty(expr)) {
						expr += " + '---' + ";
					}
					expr += "ISNULL([" + item.ID().Value + "],'NULL')";
				}
				table.Columns.Add("SortMarkSubNumberID", typeof(string), expr);
			}

            //POMOCNE COLUMNY PRE ULOZENIE NEZAOKRUHLENEJ ID A NEZAOKRUHLENEHO CISLA

            Dictionary<string, string> columnsForNonRoundedData = new Dictionary<string, string>();

            // Maps each key column and result column to a Last- column holding the value saved by
            // the previous run; NumberTableRows compares the two to decide which numbers to keep.
            columnsForNonRoundedData["SortMarkGroupID"] = "Last-SortMarkGroupID";
            columnsForNonRoundedData["SortMarkNumberID"] = "Last-SortMarkNumberID";
            columnsForNonRoundedData[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value] = "Last-" + config.PredefinedParameters.ParameterSortMarkNumber.ID().Value;

            if (config.EnableSubNumbering)
            {
                columnsForNonRoundedData["SortMarkSubGroupID"] = "Last-SortMarkSubGroupID";
                columnsForNonRoundedData["SortMarkSubNumberID"] = "Last-SortMarkSubNumberID";
                columnsForNonRoundedData[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value] = "Last-" + config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value;
            }
            
            foreach (string item in columnsForNonRoundedData.Values )
            {
                table.Columns.Add(item, typeof(string));
            }
            
            //NACITANIE DAT + NACITANIE NEZAOKRUHLENYCH DAT
            //---------------------------------------------

            List<Document> linkedDocuments = new List<Document>();
            // The linked documents come from the first element's document, and that one list is
            // used for every element; with no elements the list stays empty.
            if (elements.Count > 0)
            {
                linkedDocuments = DocumentManager.GetLinkedDocuments(elements[0].Document);
            }

            SMParameterReader parameterReader = new SMParameterReader(elements);
            foreach (Element element in elements)
            {
                DataRow row = table.NewRow();
                row["Element"] = element;
                foreach (SMParameter item in parametersNumbering)
                {
                    var value = parameterReader.GetParameterValueAsDBValue(element, item, config, linkedDocuments);
                    row[item.ID().Value] = value;
                }

                //nacitanie poslednych nezaokruhlenych dat z elementu
                SMElementData data = SMElementData.Load(element, SMConfig.ElementDataParameterName);
                // Restores the values saved by the previous run for this category and mark
                // parameter; when nothing was saved, the Last- cells stay DBNull and those rows
                // get new numbers.
                if (data != null)
                {
                    string name = SMLastSortData.GetName(config.CategoryName, config.PredefinedParameters.ParameterSortMark.InternalName);
                    if (data.ContainsKey(name))
                    {
                        SMLastSortData lastSortData = SMLastSortData.DeSerialize(data[name]);
                        if (lastSortData != null)
                        {
                            foreach (string itemColumn in columnsForNonRoundedData.Values)
                            {
                                if (lastSortData.DataItems.ContainsKey(itemColumn))
                                {
                                    row[itemColumn] = lastSortData.DataItems.GetValue(itemColumn);
                                }
                            }
                        }
                    }
                }

                table.Rows.Add(row);
            }

			//SORTOVANIE DATATABLE
			//--------------------

			string sortExpr = "";
			// Rows sort by the ParamsSortBy columns first, then by every other numbering column,
			// all ascending, so ties on the sort columns are broken by the remaining columns.
			foreach (SMParameter item in config.ParamsSortBy) {
				if (!string.IsNullOrEmpty(sortExpr)) {
					sortExpr += ", ";
				}
				sortExpr += item.ID().Value + " ASC";
			}

			foreach (SMParameter item in parametersNumbering) {
				if (!config.ParamsSortBy.Contains(item)) {
					if (!string.IsNullOrEmpty(sortExpr)) {
						sortExpr += ", ";
					}
					sortExpr += item.ID().Value + " ASC";
				}
			}

			config.CorrectTableData(ref table, config.ParamsSortBy);

			DataView view = table.DefaultView;
			view.Sort = sortExpr;
			// ToTable copies the rows in sorted order, and numbering depends on this order because
			// each new key gets the next number in the order it first appears.
			table = view.ToTable();

			//NUMBERING - SORT MARK NUMBER
			//----------------------------
			NumberTableRows(
					  table, "SortMarkGroupID", "SortMarkNumberID", config.PredefinedParameters.ParameterSortMarkNumber.ID().Value, config.DoNotNumberTheOnlyItemInGroup, config.NonCompactSorting
				   , columnsForNonRoundedData["SortMarkGroupID"], columnsForNonRoundedData["SortMarkNumberID"], columnsForNonRoundedData[config.PredefinedParameters.ParameterSortMarkNumber.ID().Value]
				   );

			//NUMBERING - SORT MARK SUB-NUMBER
			//--------------------------------
			if (config.EnableSubNumbering) {
				NumberTableRows(
				          table, "SortMarkSubGroupID", "SortMarkSubNumberID", config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value, config.DoNotSubNumberTheOnlyItemInGroup, config.NonCompactSorting
				       , columnsForNonRoundedData["SortMarkSubGroupID"], columnsForNonRoundedData["SortMarkSubNumberID"], columnsForNonRoundedData[config.PredefinedParameters.ParameterSortMarkSubNumber.ID().Value]
				       );
			}

			//ZRAGOVANIE - SORT MARK
			//----------------------

			foreach (DataRow row in table.Rows) {
				// Runs after both numbering passes, because mark parts can read the number and
				// sub-number columns.
				string sortMark = BuildMark(config.Mark, row);
				//vypocitame vysledny mark a ulozime ho do parametra parameterSortMark
				row[config.PredefinedParameters.ParameterSortMark.ID().Value] = sortMark;
			}

			//ZAPIS HODNOT DO TABULKY
			//-----------------------

			foreach (DataRow row in table.Rows) {
                // An exception for one element is caught, so that element gets no saved data and
                // is not added to sortedElements, and the loop goes on with the next row.
                try
                {
                    //nacitam element, ku ktoremu sa viaze dany riadok tabulky
                    Element element = (Element)row["Element"];

                    //NASTAVIT PARAMETRE numbering pre element
                    SMParameterWriter.SetParameterValueFromDBValue(element, config.PredefinedParameters.ParameterSortMark, row[config.PredefinedParameters.ParameterSortMark.ID().Value]);

                    //NASTAVIT HODNOTY DO POMOCNYCH PARAMETROV V EXTENSIBLE STORAGE

                    //nastavime ekstenzibilny storage

                    //pripravime novy objekt do ktoreho ulozime data z riadku, ktore on potrebujeme
                    SMLastSortData lastSortData = new SMLastSortData(config.CategoryName, config.PredefinedParameters.ParameterSortMark.InternalName);
                    // Saves each current key and number under its Last- name, which is what the
                    // next run reads back during loading.
                    foreach (KeyValuePair<string, string> item in columnsForNonRoundedData)
                    {
                        lastSortData.DataItems.Add(new SMLastSortDataItem(item.Value, DBValueToString(row[item.Key])));
                    }

                    //nacitame ExtensibleStorage daneho elementu a upravime ho
                    SMElementData data = SMElementData.Load(element, SMConfig.ElementDataParameterName);
                    // An element with no stored data gets a new container; an existing container
                    // keeps its other entries, and only this mark's entry is replaced.
                    if (data == null)
                    {
                        data = new SMElementData();
                    }
                    data[lastSortData.GetName()] = lastSortData.Serialize();
                    data.Save(element, SMConfig.ElementDataParameterName);

                    //vypocitany element vlozi do vysledneho zoznamu 
                    sortedElements.Add(element);
                }
                catch
                {

                }
			}
		}
		#endregion


		/// <summary>
		/// Concatenates Prefix + value + Suffix for each mark part in order; a part whose cell is
		/// DBNull is left out entirely, prefix and suffix included. Integer parts are shifted so
		/// that stored number 1 shows as StartNr: with StartNr 1, Spaces 2 and number 3 the value
		/// is 3-1+1 = 3, padded to 03; with StartNr 0 it becomes 02.
		/// </summary>
		private static string BuildMark(SMMark mark, DataRow row)
		{
			string result = "";
			foreach (SMMarkPart item in mark) {
				    //value zodpoveda bud sorthmarke number ,sorthmark subnumber alebo inemu lubovolnemu. parametru
				    string value = DBValueToString(row[item.Parameter.ID().Value]);
                    
                    //SortMarkNumber nastaveny nejakym parametrom sa ospiskou na pismena
                    if (value != null)
                    {
                        // With Letters set, the stored integer is converted by NumberToLetter, so
                        // 3 becomes C.
                        if (item.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer & item.Letters ) {
                            value = NumberToLetter(Convert.ToInt32(value));
                        }
                    
                        // nasledujuca podmienka je vhodna hlavne pre zobrazenie - sort mark number, sort mark subnumber, pretoze tieto parametre 
                        //vzniknutim linkove modelu ovela neskor ako samotny sorthmark treba zobrazit v spravnom formate - napriklad 01,02,03,...99
                        //Tziže tieto parametre su typu Integer a chceme aby v skrary mali dany pocet medzier - spaces
                        if (item.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer & item.Spaces > 0 )
                        {
							int rawValue = DBValueToInteger(row[item.Parameter.ID().Value]);
							rawValue--;
							rawValue += item.StartNr;
                            value = Convert.ToString(rawValue);
                            value = value.PadLeft(item.Spaces, '0');
                        }
                        else if (item.Parameter.DisplayType == SMParameter.ParameterStorageType.Integer & !item.Letters)
                        {
							int rawValue = DBValueToInteger(row[item.Parameter.ID().Value]);
							rawValue--;
							rawValue += item.StartNr;
                            value = Convert.ToString(rawValue);
                        }
                    
                    result += item.Prefix + value + item.Suffix;
				}
			}
			return result;
		}

		/// <summary>
		/// Converts 1-based numbers to spreadsheet-style letters recursively: 1 is A and 26 is Z,
		/// 27 gives NumberToLetter(1) + 'A' = AA, and 28 gives AB; 0 gives an empty string.
		/// </summary>
		private static string NumberToLetter(int number)
		{
			if (number == 0) {
				return "";
			} else {
				return (NumberToLetter((number - 1) / 26) + ((char)(65 + (number - 1) % 26)));
			}
		}

		/// <summary>
		/// Gives each distinct numberByColumn key within a group a number, in sorted row order, and
		/// writes it to resultColumn. With nonCompactSorting, a first pass reuses the stored number
		/// for rows whose group and number keys both match the saved Last- keys. It also records
		/// the highest reused number per group, so new keys continue after it: if keys K1 and K3
		/// kept 1 and 3, a new key K2 gets 4, not 2.
		/// </summary>
		private static void NumberTableRows(DataTable table, string groupByColumn, string numberByColumn, string resultColumn, bool doNotNumberTheOnlyItemInGroup, bool nonCompactSorting
         
		, string lastGroupByColumn, string lastNumberByColumn, string lastResultColumn)

		{
			// numberRec maps a group key to its number keys and their assigned numbers;
			// currentNumbers holds the highest number used so far in each group.
			Dictionary<string, Dictionary<string, int>> numberRec = new Dictionary<string, Dictionary<string, int>>();
			Dictionary<string, int> currentNumbers = new Dictionary<string, int>();

			//Doplnenie zoznamu tych hodnot, ktore ostanu - pri non-compact sorting
			if (nonCompactSorting) {
				foreach (DataRow row in table.Rows) {
					string groupID = DBValueToString(row[groupByColumn]);
					if (groupID == null) {
						groupID = "";
					}

					string groupIDold = DBValueToString(row[lastGroupByColumn]);
					if (groupIDold == null) {
						groupIDold = "";
					}

					string numberByID = DBValueToString(row[numberByColumn]);
					if (numberByID == null) {
						numberByID = "";
					}

					string numberByIDold = DBValueToString(row[lastNumberByColumn]);
					if (numberByIDold == null) {
						numberByIDold = "";
					}

					// Only rows whose keys are unchanged since the last run keep their old number;
					// if several such rows share a key but stored different numbers, the last one
					// read wins.
					if (groupID == groupIDold & numberByID == numberByIDold) {
						if (!numberRec.ContainsKey(groupID)) {
							numberRec[groupID] = new Dictionary<string, int>();
						}

                        //nasledujuca podmienka sa inkluduje kvoli tomu, ze na zaciatku prace v projekte 
                        // pole v stlpci : Last-SortMarkNumberID nemusi obsahovat hodnotu
                        // preto ak nacitame null nezapiseme hodnotu 
                        if (!Information.IsDBNull(row[lastResultColumn]))
                        {
                            // The saved value is text, so it is parsed back to an integer; text
                            // that is not an integer makes int.Parse throw.
                            int value = int.Parse(row[lastResultColumn].ToString());
                            numberRec[groupID][numberByID] = value;
                            if (currentNumbers.ContainsKey(groupID))
                            {
                                if ((currentNumbers[groupID] < value))
                                {
                                    currentNumbers[groupID] = value;
                                }
                            }
                            else
                            {
                                currentNumbers[groupID] = value;
                            }
                        }

					}

				}
			}
			//------------------------------------------

			foreach (DataRow row in table.Rows) {
				string groupID = DBValueToString(row[groupByColumn]);
				if (groupID == null) {
					groupID = "";
				}

				string numberByID = DBValueToString(row[numberByColumn]);
				if (numberByID == null) {
					numberByID = "";
				}

				// Groups without reused numbers start at 0, so their first key gets 1; a key
				// already in numberRec keeps its number, so repeated rows share it.
				if (!currentNumbers.ContainsKey(groupID)) {
					currentNumbers[groupID] = 0;
				}

				if (!numberRec.ContainsKey(groupID)) {
					numberRec[groupID] = new Dictionary<string, int>();
				}

				if (!numberRec[groupID].ContainsKey(numberByID)) {
					currentNumbers[groupID] = currentNumbers[groupID] + 1;
					numberRec[groupID][numberByID] = currentNumbers[groupID];
				}
			}

			foreach (DataRow row in table.Rows) {
				string groupID = DBValueToString(row[groupByColumn]);
				if (groupID == null) {
					groupID = "";
				}

				string numberByID = DBValueToString(row[numberByColumn]);
				if (numberByID == null) {
					numberByID = "";
				}

				// When doNotNumberTheOnlyItemInGroup is set and a group has only one distinct key,
				// every row of that group gets DBNull, which BuildMark then leaves out of the
				// mark.
				if ((doNotNumberTheOnlyItemInGroup & numberRec[groupID].Count == 1)) {

					row[resultColumn] = DBNull.Value;
				} else {
					row[resultColumn] = numberRec[groupID][numberByID];
				}
			}

		}

		/// <summary>
		/// Returns null for DBNull so callers can tell an empty cell from an empty string; the
		/// numbering code maps null to "" and BuildMark skips that part.
		/// </summary>
		private static string DBValueToString(object value)
		{
			if (Information.IsDBNull(value)) {
				return null;
			} else {
				return Convert.ToString(value);
			}
		}

		/// <summary>
		/// DBNull reads as 0; BuildMark calls this only after checking that the cell is not DBNull.
		/// </summary>
		private static int DBValueToInteger(object value)
		{
			if (Information.IsDBNull(value)) {
				return 0;
			} else {
				return Convert.ToInt32(value);
			}
		}
	}
}
