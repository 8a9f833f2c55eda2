/*
 * Copies parameter values from a source element to a target element. A ParameterChanger records
 * which parameter names to copy, taken from the columns of the selected cells in a grid. Each
 * Change overload reads values from the source and writes them through ElementInfoCS, then
 * regenerates the target document. Failures on any single parameter are swallowed so the remaining
 * parameters are still processed. LinkedDocumentInformationManager gathers information about every
 * document reachable from the active one when it is created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
  public class ParameterChanger
  {
    private List<string> _paramNames;

    public ParameterChanger(DataGridView dataGridView)
    {
      _paramNames = new List<string>();
      // Several selected cells in the same column add its name only once, so each parameter is
      // copied at most once per call.
      foreach (DataGridViewCell dataGridViewCell in dataGridView.SelectedCells)
      {
        string name = dataGridView.Columns[dataGridViewCell.ColumnIndex].Name;
        if (!_paramNames.Contains(name))
        {
          _paramNames.Add(name);
        }
      }
    }

    /// <summary>
    /// Copies only the recorded names, and only when the source and target parameters share a
    /// storage type and parameter type, so values are not written into a parameter of a different
    /// kind.
    /// </summary>
    public void Change(Element elementFrom, Element ElementTo, bool addHostId)
    {
      try
      {
        foreach (string paramName in _paramNames)
        {
          try
          {
            Parameter parameterGetFrom = null;
            var objGetFrom = ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, paramName, ref parameterGetFrom);
            if (objGetFrom != null && parameterGetFrom != null)
            {
              Parameter parameterSetTo = ElementInfoCS.GetParameter(ElementTo, paramName);
              // ElementId values are skipped when this document check fails, because an id from
              // one document does not refer to the same element in another.
              if (!DocumentManager.IsActiveUIDocument(elementFrom.Document, ElementTo.Document) &&
                  (parameterGetFrom.StorageType == StorageType.ElementId || parameterSetTo.StorageType == StorageType.ElementId))
              {
                continue;
              }
              if (parameterSetTo != null &&
                    parameterGetFrom.StorageType == parameterSetTo.StorageType
                    && parameterGetFrom.Definition.ParameterType == parameterSetTo.Definition.ParameterType)
              {
                ElementInfoCS.SetParameterValue(ElementTo, paramName, objGetFrom);
              }
            }
          }
          catch (Exception ex)
          {
          }
        }

        try
        {
          if (addHostId)
          {
            // Writes the source element's integer id into the target's HostID parameter to link
            // the copy back to its source.
            var hostId = elementFrom.Id.IntegerValue;
            ElementInfoCS.SetParameterValue(ElementTo, GlobalConstantsBid.HostID, hostId);
          }
        }
        catch (Exception ex)
        {
        }
      }
      catch (Exception ex)
      {
      }

      try
      {
        // Regeneration runs after all writes, outside the main try, so it happens even when
        // copying failed partway.
        ElementTo.Document.Regenerate();
      }
      catch (Exception ex)
      {
      }

    }

    /// <summary>
    /// Copies the listed names without type checks and skips any name whose source value comes back
    /// null.
    /// </summary>
    public void Change(Element elementFrom, Element ElementTo, string[] names)
    {
      try
      {
        foreach (string paramName in names)
        {
          try
          {
            var objGetFrom = ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, paramName);
            if (objGetFrom != null)
            {
              ElementInfoCS.SetParameterValue(ElementTo, paramName, objGetFrom);
            }

          }
          catch (Exception ex)
          {
          }
        }
      }
      catch (Exception ex)
      {
      }

      try
      {
        ElementTo.Document.Regenerate();
      }
      catch (Exception ex)
      {
      }

    }

    /// <summary>
    /// Scans the target's parameters in the given group and fills each from the source parameter of
    /// the same name.
    /// </summary>
    public void Change(Element elementFrom, Element elementTo, BuiltInParameterGroup group)
    {
      try
      {
        foreach (Parameter paramSetTo in elementTo.Parameters)
        {
          try
          {
            if (paramSetTo.Definition.ParameterGroup == group)
            {
              var objGetFrom = ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, paramSetTo.Definition.Name);
              if (objGetFrom != null)
              {
                ElementInfoCS.SetParameterValue(elementTo, paramSetTo.Definition.Name, objGetFrom);
              }
            }
          }
          catch (Exception ex)
          {
          }
        }



      }
      catch (Exception ex)
      {
      }

      try
      {
        elementTo.Document.Regenerate();
      }
      catch (Exception ex)
      {
      }

    }

    public void Change_(Element elementFrom, Element elementTo, BuiltInParameterGroup group)
    {
      try
      {
        foreach (Parameter paramSetTo in elementTo.Parameters)
        {
          try
          {
            if (paramSetTo.Definition.ParameterGroup == group)
            {
              //параметр в котором предполагается номер предыдущего параметра

              string[] myNames = paramSetTo.Definition.Name.Split('#');

              if (myNames.Length > 1)
              {
                if (!string.IsNullOrEmpty(myNames[0]))
                {
                  string paramName = myNames[0];
                  var objGetFrom = ElementInfoCS.GetParameterValueInstaceOrType(elementFrom, paramName);
                  if (objGetFrom != null)
                  {
                    ElementInfoCS.SetParameterValue(elementTo, paramSetTo.Definition.Name, objGetFrom);
                  }
                }
              }
            }
          }
          catch (Exception ex)
          {
          }
        }



      }
      catch (Exception ex)
      {
      }

      try
      {
        elementTo.Document.Regenerate();
      }
      catch (Exception ex)
      {
      }

    }
  }

  public class LinkedDocumentInformationManager
  {
    public List<LinkedDocumentInformation> Items;
    private ExternalCommandData _commandData;
    private Document _documentMain;
    public LinkedDocumentInformationManager(ExternalCommandData commandData)
    {
      _commandData = commandData;
      // Captures the document that is active at construction time, and Items is filled from it
      // once, at that moment.
      _documentMain = commandData.Application.ActiveUIDocument.Document;
      Items = LinkedDocumentInformation.GetAllDocumentsInformation(_documentMain);
    }
  }
}
