/*
 * Lets the user fill one parameter of the grid's elements with values computed in the
 * CalculateValue dialog from other parameter values. The active handler first gets the target
 * parameter and element set from a shared helper. It then builds one value list per candidate
 * parameter, with each list in the same row order, and passes these lists to the dialog. On OK the
 * results are written back by position: first into the Revit parameter of each element in turn,
 * then into the cells of one grid column, and finally the grid is refreshed for that parameter.
 * The older handler makes the same dialog round trip using only grid cells and writes results to
 * cells alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Ac.Mui;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3 {
  public partial class ElementBrowser3 : UserControl {

    #region old
    /// <summary>
    /// Builds the dialog input straight from the grid: one value list per grid column, each holding
    /// one entry per selected row. The results are written back into the selected cells of a single
    /// column.
    /// </summary>
    private void miCalculateValue_Click_old( object sender, EventArgs e )
    {
      IEnumerable<DataGridViewCell> selectedCells = bidBrowser.DataGridView.SelectedCells.Cast<DataGridViewCell>();

      // The new-row placeholder is excluded so it never contributes a value or receives a result.
      var selectedCellsFiletered = selectedCells.Where( c => !c.OwningRow.IsNewRow );

      // Distinct makes a row with several selected cells count once, so every column list gets
      // exactly one entry per row.
      IEnumerable<DataGridViewRow> selectedRows = selectedCellsFiletered.Select( c => c.OwningRow ).Distinct(); ;

      // Name and value-type pairs describe the columns to the dialog and stay parallel to
      // columnValues, one entry per grid column.
      var columns = bidBrowser.DataGridView.Columns.Cast<DataGridViewColumn>().Select( c => new KeyValuePair<string, object>( c.Name, c.ValueType ) );

      List<List<object>> columnValues = new List<List<object>>();

      List<DataGridViewCell> selectedCellsForCalculatedValue = new List<DataGridViewCell>();

      // -1 means no target column yet. It becomes the first column, in column order, that has a
      // selected cell in any selected row. Selected cells in later columns are never written.
      int selectedCellColumnIndex = -1;

      foreach( DataGridViewColumn column in bidBrowser.DataGridView.Columns )
      {
        List<object> cellValues = new List<object>();

        foreach( DataGridViewRow row in selectedRows )
        {
          if( selectedCellColumnIndex == -1 )
          {
            if( row.Cells[column.Index].Selected )
            {
              selectedCellColumnIndex = column.Index;
            }
          }

          if( selectedCellColumnIndex == column.Index )
          {
            if( row.Cells[column.Index].Selected )
            {
              selectedCellsForCalculatedValue.Add( row.Cells[column.Index] );
            }
          }

          // Null cells contribute 0 instead of being skipped, so position k in every column list
          // still refers to the same row.
          if( !row.IsNewRow && row.Cells[column.Index].Value != null )
          {
            string cellValue = row.Cells[column.Index].Value.ToString();

            // In a culture whose group separator is a comma, "1,234.5" becomes "1234.5". Only the
            // quoted text branch uses this stripped string.
            if( CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == "," )
            {
              cellValue = cellValue.Replace( ",", "" );
            }

            if( row.Cells[column.Index].ValueType == typeof( double ) || row.Cells[column.Index].ValueType == typeof( int ) )
            {
              cellValues.Add( row.Cells[column.Index].Value );  
            }
            else
            {
              // Non-numeric values go to the dialog wrapped in double quotes. A cell holding Wall
              // is passed as "Wall" with the quote characters included.
              cellValues.Add( "\"" + cellValue + "\"" );
            }
          }
          else
          {
            cellValues.Add( 0 );  
          }
        }

        columnValues.Add( cellValues );
      }

      // This handler always asks the dialog for Double results, whatever the column types are.
      CalculateValue.CalculateValue calculateValue = new CalculateValue.CalculateValue( columns, columnValues, StorageType.Double );

      if( calculateValue.ShowDialog() == DialogResult.OK )
      {
        List<object> mathParseValues = calculateValue.SelectedCalculatedValues;

        // The i-th result goes to the i-th collected cell. A result list shorter than the cell
        // list makes the indexer throw.
        for( int i = 0; i < selectedCellsForCalculatedValue.Count; i++ )
        {
          selectedCellsForCalculatedValue[i].Value = mathParseValues[i];
        }
      }
    }
    #endregion old INSTANCE
    /// <summary>
    /// Computes values for one parameter across the working elements, writes them to the Revit
    /// parameters and then mirrors them into the grid.
    /// </summary>
    private void miCalculateValue_Click( object sender, EventArgs e )
    {
      string selectedParamName = null;
      List<Element> elems = null;

      DataGridView dataGridView = bidBrowser.DataGridView;

      bool datasetToBeChanged = false;
      Category selectedElementCategory = null;

      // The helper fills the out/ref arguments: the parameter name, the elements, the category,
      // and whether the parameter must still be chosen. When it returns false, nothing happens.
      if( Common.Controls.Modify2MenuCommands.CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED( out datasetToBeChanged, ref selectedElementCategory, ref selectedParamName, ref elems, ref dataGridView, wrapedCommandData.commandData.Application.ActiveUIDocument.Document, true ) )
      {
        #region getting selected parameter from Dialog
        if( datasetToBeChanged )
        {
          // The user picks a visible, writable text parameter of the category in a dialog, and
          // that name replaces whatever the helper returned.
          selectedParamName = Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters( wrapedCommandData.commandData.Application.ActiveUIDocument.Document, selectedElementCategory, "", ParameterType.Text, Localization.GetString( "globalCaptionSelectWhereToCopy" ) );
        }

        // A cancelled or empty choice returns before any parameter or cell is touched.
        if( String.IsNullOrWhiteSpace( selectedParamName ) )
        {
          return;
        }
        #endregion

        List<DataGridViewRow> originalSelectedRows = GetSelectedRows().Where( c => !c.IsNewRow ).ToList();

        DataGridViewRow firstRow = GetSelectedRows().FirstOrDefault();

        // With a single element the operation widens to the whole grid, using every element and
        // every non-new row.
        if( elems.Count == 1 )
        {
          elems = GetAllElementsAsElements();
          originalSelectedRows = GetAllRows().Where( c => !c.IsNewRow ).ToList();
        }

        // Without a selected row no target column can be found, so nothing is done.
        if( firstRow != null )
        {
          try
          {
            List<DataGridViewCell> selectedCellsForCalculatedValue = new List<DataGridViewCell>();

            // The target column is fixed from firstRow alone: the first column whose cell in
            // firstRow is selected. That column's cell from every working row is then collected,
            // selected or not. For example, if firstRow has columns 3 and 5 selected and the rows
            // are A, B and C, the cells collected are A[3], B[3] and C[3].
            int selectedCellColumnIndex = -1;

            foreach( var column in bidBrowser.DataGridView.Columns.Cast<DataGridViewColumn>() )
            {
              foreach( DataGridViewRow row in originalSelectedRows )
              {
                if( selectedCellColumnIndex == -1 )
                {
                  if( firstRow.Cells[column.Index].Selected )
                  {
                    selectedCellColumnIndex = column.Index;
                  }
                }

                if( selectedCellColumnIndex == column.Index )
                {
                  if( firstRow.Cells[column.Index].Selected )
                  {
                    selectedCellsForCalculatedValue.Add( row.Cells[column.Index] );
                  }
                }
              }
            }


            //Get first element in original selected rows
            Element elementToBeChanged = ( GetBoundRow( firstRow )["ZALTEZAElementHid"] as ElementInfoCS ).Element;

            //Get instance parameter clicked cell
            Parameter clickedCellParameter = ElementInfoCS.GetParameter( elementToBeChanged, selectedParamName );

            // calculateParameter stays bound to the first element's target parameter. Its
            // StorageType filters the candidate parameters and is passed to the dialog, while
            // clickedCellParameter is reassigned further on.
            Parameter calculateParameter = ( ElementInfoCS.GetParameter( elementToBeChanged, selectedParamName ) );
            //see if clicked cell parameter is calculable
            {
              //get parameter type object
              Element elementObjectType = ElementInfoCS.GetObjectTypeAsElement( elementToBeChanged, null );

              //if element is object type the get its parameter
              try
              {
                if( elementObjectType != null )
                {
                  Parameter objectTypeParameter = ElementInfoCS.GetParameter( elementObjectType, selectedParamName );

                  if( objectTypeParameter != null )
                  {
                    var test1 = ElementInfoCS.GetParameter( elementObjectType, selectedParamName ).StorageType;
                    var test2 = ElementInfoCS.GetParameter( elementObjectType, selectedParamName ).StorageType;
                  }
                }

              }
              catch { }
            }

            // If the first element lacks the target parameter, no dialog is shown.
            if( clickedCellParameter != null )
            {
              List<List<object>> columnValues = new List<List<object>>();

              List<KeyValuePair<string, object>> columnsKVP = new List<KeyValuePair<string, object>>();

              try
              {
                // Candidates are numeric grid columns whose parameter, looked up on the instance
                // and otherwise on its type element, has the same storage type as the target.
                columnsKVP = bidBrowser.dataGridView.Columns.Cast<DataGridViewColumn>().Where( c => c.ValueType == typeof( double ) || c.ValueType == typeof( int ) ).Select
                  (
                  c => new
                  {
                    name = c.Name,
                    parameter = ElementInfoCS.GetParameter( elementToBeChanged, c.Name ) ?? ElementInfoCS.GetParameter( this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document.GetElement( elementToBeChanged.GetTypeId() ), c.Name )
                  }
                  )
                  .Where( c => c.parameter != null && ( c.parameter.StorageType == calculateParameter.StorageType ) )
                .Select( c => new KeyValuePair<string, object>( c.name, c.parameter ) )
                .ToList();
              }
              //sometimes it will crash here
              catch
              {
                // On any failure the candidate list falls back to the target parameter alone.
                columnsKVP = new List<KeyValuePair<string, object>>();
                columnsKVP.Add( new KeyValuePair<string, object>( calculateParameter.Definition.Name, calculateParameter ) );
              }

              // The category lookup replaces the list built above. The helper's category is
              // preferred, otherwise the first element's category is used.
              if( selectedElementCategory != null )
              {
                columnsKVP = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue( this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, selectedElementCategory, calculateParameter.StorageType, false );
              }
              else
              {
                columnsKVP = PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParametersCalculateValue( this.wrapedCommandData.commandData.Application.ActiveUIDocument.Document, elementToBeChanged.Category, calculateParameter.StorageType, false );
              }

              object fakeNullValue = null;

              // One value list per candidate parameter, each ordered like originalSelectedRows, so
              // the dialog sees values from the same row at the same index in every list.
              for( int j = 0; j <= columnsKVP.Count - 1; j++ )
              {
                List<object> cellValues = new List<object>();

                foreach( DataGridViewRow row in originalSelectedRows )
                {
                  Element elementToGetParameterFrom = ( GetBoundRow( row )["ZALTEZAElementHid"] as ElementInfoCS ).Element;

                  clickedCellParameter = ElementInfoCS.GetParameter( elementToGetParameterFrom, columnsKVP[j].Key );

                  // Parameters missing on the instance are read from the element's type.
                  if( clickedCellParameter == null )
                  {
                    Element typeElem = MyElement.GetObjectTypeAsElement( elementToGetParameterFrom );
                    clickedCellParameter = ElementInfoCS.GetParameter( typeElem, columnsKVP[j].Key );
                  }

                  try
                  {
                    // The value is taken from the grid column named after the parameter's
                    // definition. If that column does not exist the indexer throws, and the catch
                    // reads the value from the parameter itself.
                    cellValues.Add( row.Cells[clickedCellParameter.Definition.Name].Value );
                  }
                  catch
                  {
                    fakeNullValue = ElementInfoCS.GetParameterValue( clickedCellParameter );

                    if( fakeNullValue == null )
                    {
                      // A null parameter value becomes DBNull.Value, so every row still adds
                      // exactly one entry.
                      fakeNullValue = DBNull.Value;
                    }
                    cellValues.Add( fakeNullValue );
                  }
                }

                columnValues.Add( cellValues );
              }

              CalculateValue.CalculateValue calculateValue = new CalculateValue.CalculateValue( columnsKVP, columnValues, calculateParameter.StorageType );

              if( calculateValue.ShowDialog() == DialogResult.OK )
              {
                #region MyRegion

                string selectedParameterName = selectedParamName;

                List<Element> el = new List<Element>();
                // Before writing, the target parameter is registered using the first row's element
                // and added to the selected parameters, so the grid can show it.
                el.Add( ( GetBoundRow( originalSelectedRows[0] )["ZALTEZAElementHid"] as ElementInfoCS ).Element ); // take the first element
                this.AddToAllParametersIfNeeded( selectedParameterName, el );

                this.AddToSelectedParameters( selectedParamName );


                #endregion

                // Results are consumed by position. The i-th result belongs to the i-th element
                // below and to the i-th collected cell further on.
                List<object> mathParseValues = calculateValue.SelectedCalculatedValues;
                int i = 0;

                //each based on selected elemetns and not selected rows
                foreach( Element elem in elems )
                {
                  // i advances for every element, including one without the parameter, so each
                  // result stays paired with its element's position in elems.
                  Parameter selectedParameterValueCopyFromCell = ElementInfoCS.GetParameter( elem, selectedParamName );

                  if( selectedParameterValueCopyFromCell != null )
                  {
                    StorageType st = selectedParameterValueCopyFromCell.StorageType;

                    if( st == StorageType.Integer )
                    {
                      try
                      {
                        double myVal = 0;
                        string stringValue = mathParseValues[i].ToString();
                        // In a culture whose group separator is a comma, "1,234" becomes "1234"
                        // before parsing.
                        if( CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == "," )
                        {
                          stringValue = stringValue.Replace( ",", "" );
                        }
                        if( Double.TryParse( stringValue, out myVal ) )
                        {
                          // Math.Round here rounds midpoints to even, so 2.5 gives 2, 3.5 gives 4
                          // and 3.6 gives 4. Unparsable results and exceptions from Set are
                          // swallowed, and the element is left unchanged.
                          myVal = Math.Round( myVal, 0 );
                          int myIntVal = (int)myVal;

                          selectedParameterValueCopyFromCell.Set( myIntVal );
                        }
                      }
                      catch
                      {
                      }
                    }

                    if( st == StorageType.Double )
                    {
                      try
                      {
                        double myVal = 0;
                        string stringValue = mathParseValues[i].ToString();
                        if( CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == "," )
                        {
                          stringValue = stringValue.Replace( ",", "" );
                        }
                        if( Double.TryParse( stringValue, out myVal ) )
                        {
                          selectedParameterValueCopyFromCell.Set( myVal );
                        }
                      }
                      catch
                      {
                      }
                    }

                    if( st == StorageType.String )
                    {
                      // as string yields null for a result that is not a string.
                      selectedParameterValueCopyFromCell.Set( mathParseValues[i] as string );
                    }

                    if( st == StorageType.ElementId )
                    {
                      // as ElementId yields null for a result that is not an ElementId.
                      selectedParameterValueCopyFromCell.Set( mathParseValues[i] as ElementId );
                    }
                  }

                  i++;
                }

                // Mirrors the results into the collected cells so the grid shows them. The
                // conversion follows the storage type of clickedCellParameter as it stands after
                // the gathering loop.
                for( int i2 = 0; i2 < selectedCellsForCalculatedValue.Count; i2++ )
                {
                  if( clickedCellParameter != null )
                  {
                    StorageType st = clickedCellParameter.StorageType;

                    if( st == StorageType.Integer )
                    {
                      try
                      {
                        double myVal = 0;
                        string stringValue = mathParseValues[i2].ToString();
                        if( CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == "," )
                        {
                          stringValue = stringValue.Replace( ",", "" );
                        }
                        if( Double.TryParse( stringValue, out myVal ) )
                        {
                          myVal = Math.Round( myVal, 0 );

                          // A result of "7.6" is stored in the cell as the integer 8.
                          selectedCellsForCalculatedValue[i2].Value = (int)myVal;
                        }
                        else
                        {
                          // A result that cannot be parsed is stored in the cell unchanged.
                          selectedCellsForCalculatedValue[i2].Value = mathParseValues[i2];
                        }
                      }
                      catch
                      {
                        selectedCellsForCalculatedValue[i2].Value = mathParseValues[i2];
                      }
                      continue;
                    }

                    if( st == StorageType.Double )
                    {
                      try
                      {
                        double myVal = 0;
                        string stringValue = mathParseValues[i2].ToString();
                        if( CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator == "," )
                        {
                          stringValue = stringValue.Replace( ",", "" );
                        }
                        if( Double.TryParse( stringValue, out myVal ) )
                        {
                          selectedCellsForCalculatedValue[i2].Value = myVal;
                        }
                        else
                        {
                          selectedCellsForCalculatedValue[i2].Value = mathParseValues[i2];
                        }
                      }
                      catch
                      {
                        selectedCellsForCalculatedValue[i2].Value = mathParseValues[i2];
                      }
                      continue;
                    }

                    // For String, ElementId and any other storage type, the result is copied into
                    // the cell as is.
                    selectedCellsForCalculatedValue[i2].Value = mathParseValues[i2];
                    continue;
                  }

                  // With no parameter to guide conversion, the raw result is stored.
                  selectedCellsForCalculatedValue[i2].Value = mathParseValues[i2];
                }

                // Reloads the grid data for the changed parameter after both write passes.
                this.RefreshDataLIGHT( selectedParamName );
              }

            }
          }
          catch( Exception exe )
          {
            // Any exception in the block is shown as an error message. Values already written
            // before the failure are not undone here.
            MessageBox.Show( exe.Message, Localization.GetString( "messageBoxCaptionMessage" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
          }
        }
      }
    }
  }
}
