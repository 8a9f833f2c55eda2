/*
 * Loads named groups of rule parameter sets from XML, either from an application-data file or from
 * a string. After a file load it wires each set to its runtime resources. The document-aware
 * Deserialize reattaches the ResourceManager that XML cannot carry, lets each parameter rebuild
 * its document data, and feeds any bound table from the supplied DataSet. GetRuleParameterSet then
 * finds sets by name. Serialize writes the same shape back, and every public method logs or
 * swallows its exceptions and returns null or does nothing on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Xml.Serialization;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
  public class RuleParameterSetSet
  {
    public List<RuleParameterSet> Items;
    public string Name;
    public string ConfigurationPrefix;
    public string Caption;

    public RuleParameterSetSet()
    {
    }

    /// <summary>
    /// Returns the first item whose Name equals name exactly (ordinal, case-sensitive), or null
    /// when none matches; a null Items list throws inside the try and also ends in null.
    /// </summary>
    public RuleParameterSet GetRuleParameterSet(string name)
    {
      try
      {
        foreach (var item in Items)
        {
          if (item.Name == name)
          {
            return item;
          }
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" GetRuleParameterSet(string name)  ", ex, this);
      }
      return null;
    }

    public static RuleParameterSetSet Deserialize(string serializationName, List<ResourceManager> listResourceManager,
                                                  DataSet dataTables, Document document,
                                                  RuleParameterSetSet rps = null)
    {
      try
      {
        // A caller-supplied set skips the file read, so an already deserialized object can be
        // rewired against another document or table source.
        RuleParameterSetSet ruleParameterSetSet = rps;

        if (ruleParameterSetSet == null)
        {
          ruleParameterSetSet = ApplicationData.DeserializeXml(typeof (RuleParameterSetSet), serializationName + ".xml") as RuleParameterSetSet;
        }

        if (ruleParameterSetSet != null)
        {
          // A null Items list throws here, and the whole call logs and returns null.
          foreach (var rp in ruleParameterSetSet.Items)
          {
            if (null != rp.Resource)
            {
              //<RuleParameterSetResourceManager Value="red_sphere" BaseName="InsertElements.ByCategory.Rules.Symbols.Resources" />
              if (!string.IsNullOrEmpty(rp.Resource.Value) && !string.IsNullOrEmpty(rp.Resource.BaseName))
              {
                // Runs only when both Value and BaseName are filled; if no manager with that base
                // name is in the list, Resource stays unset and GetImageDefault later returns
                // null.
                ResourceManager rm = ResourcesUtilities.GetResourceManager(listResourceManager, rp.Resource.BaseName);
                if (rm != null)
                {
                  rp.Resource.Resource = rm;
                } 
              }
            }

            foreach (var rpp in rp.RuleParameters)
            {
              // Runs for every parameter before the data-source step, so a parameter without a
              // DataSource still gets its document data.
              rpp.SetDataFromSerialization(document);

              if (rpp.DataSource != null)
              {
                System.Data.DataTable dataTable = null;
                try
                {
                  // The DataTableCollection string indexer yields null for an unknown name, which
                  // skips SetData; a null DataSet throws, and the empty catch drops only this
                  // parameter's binding.
                  dataTable = dataTables.Tables[rpp.DataSource.DataTableName];
                  if (dataTable != null)
                  {
                    rpp.DataSource.SetData(dataTable, RuleParameterSet.Selected_TableName);
                  }
                }
                catch { }
              }
            }
          }
          return ruleParameterSetSet;
        }
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine("   Deserialize(string serializationName)  ", ex);
      }
      return null;
    }

    public void Serialize(string serializationName)
    {
      try
      {
        ApplicationData.SerializeXml(this, serializationName + ".xml");
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine("   Serialize()  ", ex);
      }
    }

    public static RuleParameterSetSet Deserialize(string s)
    {
      try
      {
        return Serializer.DeserializeXml(s, typeof (RuleParameterSetSet)) as RuleParameterSetSet;
      }
      catch (Exception ex)
      {
        DebugUtilities.WriteLine(" Deserialize(string s)  ", ex);
      }
      return null;
    }
  }

  public class RuleParameterSetResourceManager
  {
    /// <summary>
    /// Excluded from XML, so only Value and BaseName survive a round trip and the manager must be
    /// looked up again by BaseName after loading.
    /// </summary>
    [XmlIgnore]
    public ResourceManager Resource;
    public string Value;
    public string BaseName;

    public RuleParameterSetResourceManager()
    {
    }

    /// <summary>
    /// BaseName is read from the supplied manager, so a null Resource throws here.
    /// </summary>
    public RuleParameterSetResourceManager(string Value, ResourceManager Resource)
    {
      this.Value = Value;
      this.BaseName = Resource.BaseName;
      this.Resource = Resource;
    }

    /// <summary>
    /// Enumerates the current-culture resource set, creating it if needed and falling back to
    /// parent cultures, and returns the first entry whose key equals Value and whose value is an
    /// Image; a non-image match is skipped, and no match or an unset Resource gives null.
    /// </summary>
    public System.Drawing.Image GetImageDefault()
    {
      try
      {
        ResourceSet resourceSet = Resource.GetResourceSet(CultureInfo.CurrentCulture, true, true);

        foreach (var r in resourceSet)
        {
          var dictionaryEntry = (System.Collections.DictionaryEntry)r;
          if (dictionaryEntry.Key.ToString() == Value)
          {
            var image = dictionaryEntry.Value as System.Drawing.Image;
            if (image != null)
            {
              return image;
            }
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
