/*
 * Defines the XML-serializable records for a field and group column filter, plus helpers that
 * store and interpret them. ElementFilter holds the full Fields and Groups lists and a file name
 * in SerializationName. SerializeSelected writes the checked ListView items under that name, and
 * SerializeAllFields writes every item under "all_" plus that name. The matching Deserialize
 * methods read these back through ApplicationData. ElementFilterSelected's static helpers instead
 * take a full path, use Serializer, change one property and write the file back. GroupUtils turns
 * selected field captions into combined ElementFieldGroups flags.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.Xml.Serialization;

  public class Field
  {
    public string Name;
    public string Caption;
    public string mlCode;
    public string Group;
    public List<string> GroupCollection;
    /// <summary>
    /// Starts as an empty list, so a newly built Field never has a null fieldOrderIndex;
    /// GroupCollection has no initializer and may be null, which GroupUtils checks for.
    /// </summary>
    public List<FieldOrderParameter> fieldOrderIndex = new List<FieldOrderParameter>();
  }

  public class Group
  {
    public string Name;
    public string mlCode;
  }

  public class ElementFilterSelected
  {
    public string UID;
    public string ConfigurationName;

    public List<string> Fields;
    public List<string> Groups;
    public List<int> Indexes;

    public int HiddenColumnsCount;

    /// <summary>
    /// Read-modify-write: loads the whole record from fullFileName, replaces only ConfigurationName
    /// and saves it to the same path. Any exception is logged and swallowed, including a
    /// NullReferenceException when the load yields no ElementFilterSelected, so the caller gets no
    /// signal that the file was left as it was.
    /// </summary>
    public static void SetConfigurationName(string fullFileName, string configurationName)
    {
      try
      {
        ElementFilterSelected content = PelreLia.Revit.BID.ExtentionsLC.Utilities.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName) as ElementFilterSelected;
        content.ConfigurationName = configurationName;
        PelreLia.Revit.BID.ExtentionsLC.Utilities.Serializer.SerializeXml(content, fullFileName);
      }
      catch (System.Exception exc)
      {
        PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  ", exc);
      }

    }

    /// <summary>
    /// Same read-modify-write pattern as SetConfigurationName, but it replaces UID instead.
    /// </summary>
    public static void SetConfigurationUID(string fullFileName, string configurationUID)
    {
      try
      {
        ElementFilterSelected content = PelreLia.Revit.BID.ExtentionsLC.Utilities.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName) as ElementFilterSelected;
        content.UID = configurationUID;
        PelreLia.Revit.BID.ExtentionsLC.Utilities.Serializer.SerializeXml(content, fullFileName);

      }
      catch (System.Exception exc)
      {
        PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" SetConfigurationName(string fullFileName, string configurationName)  ", exc);
      }

    }

    // selection
    public static ElementFilterSelected DeserializeXml(string fullFileName)
    {
        // Returns null both when loading throws and when the result is null; the as-cast also
        // yields null if the file holds some other type.
        try
        {
            object des = PelreLia.Revit.BID.ExtentionsLC.Utilities.Serializer.DeserializeXml(typeof(ElementFilterSelected), fullFileName);
            if (des != null)
            {
                return des as ElementFilterSelected;
            }            
        }
        catch (System.Exception exc)
        {
            PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" DeserializeXml(string fullFileName)  ", exc);
        }
        return null;
    }

    /// <summary>
    /// Public parameterless constructor, which XmlSerializer needs in order to create instances
    /// while deserializing.
    /// </summary>
    public ElementFilterSelected()
    {

    }
  }

  public class ElementFilter
  {
    public string SerializationName;

    public List<Field> Fields;
    public List<Group> Groups;

    /// <summary>
    /// Keeps the runtime selection out of the XML written for an ElementFilter; only
    /// SerializationName, Fields and Groups are stored.
    /// </summary>
    [XmlIgnore]
    public ElementFilterSelected Selection;

    public void Save() {}

    /// <summary>
    /// Does not read any file: the filter only carries filename as SerializationName, and Fields
    /// and Groups stay null until they are assigned.
    /// </summary>
    public static ElementFilter Load(string filename)
    {
      ElementFilter filter = new ElementFilter();
      filter.SerializationName = filename;
      return filter;
    }

    public ElementFilter()
    {

    }

    /// <summary>
    /// Linear scan using exact, case-sensitive string equality that returns the first match, or
    /// null when none matches; Fields must already be non-null.
    /// </summary>
    public Field GetField(string name)
    {
      foreach (Field field in this.Fields)
      {
        if (field.Name == name)
          return field;
      }
      return null;
    }

    public Group GetGroup(string name)
    {
      foreach (Group group in this.Groups)
      {
        if (group.Name == name)
          return group;
      }
      return null;
    }

    /// <summary>
    /// The direct cast throws InvalidCastException if the stored object is not an
    /// ElementFilterSelected; that exception is caught, logged and turned into null here.
    /// </summary>
    public ElementFilterSelected DeserializeSelected()
    {
            try
            {
                return (ElementFilterSelected)PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SerializationName);
            }
            catch (System.Exception exc)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" DeserializeSelected()  ", exc);

            }
            return null;
    }

    /// <summary>
    /// Reads the "all_" companion that SerializeAllFields writes; unlike DeserializeSelected, it
    /// has no try/catch, so exceptions reach the caller.
    /// </summary>
    public ElementFilterSelected DeserializeAllFields()
    {
      return (ElementFilterSelected)PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.DeserializeXml(typeof(ElementFilterSelected), "all_" + SerializationName);
    }

    /// <summary>
    /// Every item Tag must be a string, or the cast throws. Fields and Indexes stay parallel: if
    /// items 1 and 3 of four are checked, Fields = [tag1, tag3] and Indexes = [1, 3]. The new
    /// object leaves UID, ConfigurationName and HiddenColumnsCount at their defaults.
    /// </summary>
    public void SerializeSelected(ListView listViewFields, ListView listViewGroups)
    {
      var filterSelected = new ElementFilterSelected();
      filterSelected.Fields = new List<string>();
      filterSelected.Groups = new List<string>();
      filterSelected.Indexes = new List<int>();

      foreach (ListViewItem item in listViewFields.Items)
      {
          if(item.Checked)
          {
              filterSelected.Fields.Add((string)item.Tag);
              filterSelected.Indexes.Add(item.Index);
          }
      }

      foreach (ListViewItem item in listViewGroups.Items)
      {
          if(item.Checked)
              filterSelected.Groups.Add((string)item.Tag);
      }

      PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.SerializeXml(filterSelected, SerializationName);

    }

    public void SerializeSelected(ElementFilterSelected filterSelected)
    {
        PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.SerializeXml(filterSelected, SerializationName); 
    }

    /// <summary>
    /// Records every item whether or not it is checked; Indexes stays null because the positions
    /// are implied by list order.
    /// </summary>
    public void SerializeAllFields(ListView listViewFields, ListView listViewGroups)
    {
      var filterSelected = new ElementFilterSelected();
      filterSelected.Fields = new List<string>();
      filterSelected.Groups = new List<string>();
      foreach (ListViewItem item in listViewFields.Items)
        filterSelected.Fields.Add((string)item.Tag);

      foreach (ListViewItem item in listViewGroups.Items)
        filterSelected.Groups.Add((string)item.Tag);

        PelreLia.Revit.BID.ExtentionsLC.Utilities.ApplicationData.SerializeXml(filterSelected, "all_" + SerializationName);
    }
  }

  public static class GroupUtils
  {
    /// <summary>
    /// For each selected caption, collects the fields whose localized mlCode text equals the
    /// caption. It takes the first match's first GroupCollection entry, finds the groups with that
    /// Name, localizes the first one's mlCode and ORs the matching flag into the result. The result
    /// starts at Common, so Common is always set. Captions from Architectural and Cost fields give
    /// Common | Architectural | Cost. Any exception ends the loop but keeps the flags gathered so
    /// far.
    /// </summary>
    public static ElementInfoCS.ElementFieldGroups GetAgregattedGroupsFromFields(ElementFilterSelected elementFilterSelected, ElementFilter elementFilter)
    {
        ElementInfoCS.ElementFieldGroups agregatedFieldGroup = ElementInfoCS.ElementFieldGroups.Common;

        try
        {
            foreach (var fieldCaption in elementFilterSelected.Fields)
            {
                List<Field> selectedFields = new List<Field>();
                if (elementFilter.Fields != null)
                {
                    foreach (var columnHeaderItem in elementFilter.Fields)
                    {
                        if (columnHeaderItem != null && columnHeaderItem.mlCode != null)
                        {
                            try
                            {
                                // This inner catch means a failed lookup for one mlCode only skips
                                // that field rather than ending the whole scan.
                                if (Ac.Mui.Localization.GetString(columnHeaderItem.mlCode) == fieldCaption)
                                {
                                    selectedFields.Add(columnHeaderItem);
                                }
                            }
                            catch { }
                        }
                    }
                }

                if (selectedFields.Count > 0 && selectedFields[0].GroupCollection != null && selectedFields[0].GroupCollection.Count > 0)
                {
                    var selectedGroup = new List<Group>();
                    foreach (var group in elementFilter.Groups)
                    {
                        if (group != null &&
                            group.Name != null &&
                            selectedFields[0].GroupCollection[0] != null &&
                            group.mlCode != null &&
                            group.Name == selectedFields[0].GroupCollection[0])
                        {
                            selectedGroup.Add(group);
                        }
                    }

                    if (selectedGroup != null && selectedGroup.Count > 0)
                    {
                        var groupName = Ac.Mui.Localization.GetString(selectedGroup[0].mlCode);
                        GetAgregattedGroupFromGroupName(ref agregatedFieldGroup, groupName);
                    }
                }
            }
        }
        catch { }

        return agregatedFieldGroup;
    }

    /// <summary>
    /// Each localized caption is tested on its own rather than with else-if, so every matching
    /// check adds its flag. A name that matches none of them leaves agregatedFieldGroup unchanged.
    /// </summary>
    public static void GetAgregattedGroupFromGroupName(ref ElementInfoCS.ElementFieldGroups agregatedFieldGroup, string groupName)
    {
        if (groupName == Ac.Mui.Localization.GetString("globalCaptionArchitectural"))
        {
            agregatedFieldGroup |= ElementInfoCS.ElementFieldGroups.Architectural;
        }
        if (groupName == Ac.Mui.Localization.GetString("globalCaptionCommon"))
        {
            agregatedFieldGroup |= ElementInfoCS.ElementFieldGroups.Common;
        }
        if (groupName == Ac.Mui.Localization.GetString("globalCaptionHost"))
        {
            agregatedFieldGroup |= ElementInfoCS.ElementFieldGroups.Host;
        }
        if (groupName == Ac.Mui.Localization.GetString("globalCaptionMechanical"))
        {
            agregatedFieldGroup |= ElementInfoCS.ElementFieldGroups.Mechanical;
        }
        if (groupName == Ac.Mui.Localization.GetString("globalCaptionCosts"))
        {
            agregatedFieldGroup |= ElementInfoCS.ElementFieldGroups.Cost;
        }
        if (groupName == Ac.Mui.Localization.GetString("globalCaptionAssembly"))
        {
            agregatedFieldGroup |= ElementInfoCS.ElementFieldGroups.Assembly;
        }
    }
  }
}
