/*
 * Holds default virtual grid settings: throw, X and Y spacing, rounding step, minimum wall
 * distance and diffuser elevation. Space-based and wall-based grids each have their own XML file.
 * The Get methods read the matching file from application data, and when it is missing or
 * unreadable they build values chosen from the document's display unit system. The Set methods
 * write a settings object back to the same file. Read and write errors are swallowed silently.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
  using PelreLia.Revit.BID.ExtentionsLC.Utilities;

  public class VirtualGridInfoDefaults
  {
    #region Public properties
    #region Singltone - static
    /// <summary>
    /// Public, static and writable, so changing either name redirects both the Get and Set methods
    /// for that grid kind.
    /// </summary>
    public static string spaceXmlFileName = "VirtualGridDefaults.xml";
    public static string wallXmlFileName = "VirtualGridDefaultsWall.xml";
    #endregion

    #region _throw
    private double _throw;

    public double Throw
    {
      get { return _throw; }
      set { _throw = value; }
    }
    #endregion

    #region Distance
    /// <summary>
    /// These initial values apply to the parameterless constructor used by XML deserialization, and
    /// to a document whose unit system matches neither branch below.
    /// </summary>
    private double _distance_X = 10;

    public double Distance_X
    {
      get { return _distance_X; }
      set { _distance_X = value; }
    }

    private double _distance_Y = 10;

    public double Distance_Y
    {
      get { return _distance_Y; }
      set { _distance_Y = value; }
    }
    #endregion

    private double _distances_Round_To = 0.1666666666666;

    public double Distances_Round_To
    {
      get { return _distances_Round_To; }
      set { _distances_Round_To = value; }
    }

    private double _min_Distance_From_Wall;

    public double Min_Distance_From_Wall
    {
      get { return _min_Distance_From_Wall; }
      set { _min_Distance_From_Wall = value; }
    }

    private double _diffuser_Elevation = 9;

    public double Diffuser_Elevation
    {
      get { return _diffuser_Elevation; }
      set { _diffuser_Elevation = value; }
    }
    #endregion

    #region Constructors
    public VirtualGridInfoDefaults()
    {
    }

    /// <summary>
    /// With a null document the field initializers stand; otherwise imperial and metric documents
    /// each get separate space and wall presets.
    /// </summary>
    public VirtualGridInfoDefaults(Autodesk.Revit.DB.Document doc = null, bool wallBased = false)
    {
      if (doc != null)
      {
        // DisplayUnit.IMPERIAL
        if (doc.DisplayUnitSystem == Autodesk.Revit.DB.DisplayUnit.IMPERIAL)
        {
          if (wallBased == false)
          {
            Throw = 0 / 12.0;
            // Multiplies metre amounts by the metre-to-foot factor, so 4 gives about 13.12 and
            // 0.05 about 0.164, while throw and wall distance are set to 0.
            Distance_X = 4 * 3.2808398950099999;
            Distance_Y = 3 * 3.2808398950099999;
            Distances_Round_To = 0.05 * 3.2808398950099999;
            Min_Distance_From_Wall = 0.0 / 12.0;
            Diffuser_Elevation = 2.5 * 3.2808398950099999;
          }
          else
          {
            Throw = 0 / 12.0;
            Distance_X = 1 * 3.2808398950099999;
            Distance_Y = 1 * 3.2808398950099999;
            Distances_Round_To = 0.05 * 3.2808398950099999;
            Min_Distance_From_Wall = 0.0 / 12.0;
            Diffuser_Elevation = 0.0 / 12.0;
          }
        }
          // DisplayUnit.METRIC
        else if (doc.DisplayUnitSystem == Autodesk.Revit.DB.DisplayUnit.METRIC)
        {
          // Metric presets are plain numbers with no conversion; the space preset equals the field
          // initializers, and the wall preset differs only in spacings of 3 and an elevation of 0.
          if (wallBased == false)
          {
            Throw = 0 / 12.0;
            Distance_X = 10;
            Distance_Y = 10;
            Distances_Round_To = 0.1666666666666;
            Min_Distance_From_Wall = 0.0 / 12.0;
            Diffuser_Elevation = 9;
          }
          else
          {
            Throw = 0 / 12.0;
            Distance_X = 3;
            Distance_Y = 3;
            Distances_Round_To = 0.1666666666666;
            Min_Distance_From_Wall = 0.0 / 12.0;
            Diffuser_Elevation = 0.0 / 12.0;
          }
        }
      }
    }
    #endregion

    #region GetVirtualGridDefaultsSpace
    public static VirtualGridInfoDefaults GetVirtualGridDefaultsSpace(Autodesk.Revit.DB.Document doc = null)
    {
      VirtualGridInfoDefaults vgInfoDefaultSettings = null;

      try
      {
        // Any exception from reading or parsing the file is discarded and treated like a missing
        // file.
        vgInfoDefaultSettings = ApplicationData.DeserializeXml(typeof(VirtualGridInfoDefaults), spaceXmlFileName) as VirtualGridInfoDefaults;
      }

      catch { }

      if (vgInfoDefaultSettings != null)
      {
        return vgInfoDefaultSettings;
      }

      // The fallback passes wallBased false, so the document gets the space presets; it is not
      // written back to the file.
      return new VirtualGridInfoDefaults(doc);
    }
    #endregion

    #region GetVirtualGridDefaultsWall

    public static VirtualGridInfoDefaults GetVirtualGridDefaultsWall(Autodesk.Revit.DB.Document doc = null)
    {
      VirtualGridInfoDefaults vgInfoDefaultSettings = null;

      try
      {
        vgInfoDefaultSettings = ApplicationData.DeserializeXml(typeof(VirtualGridInfoDefaults), wallXmlFileName) as VirtualGridInfoDefaults;
      }

      catch { }

      if (vgInfoDefaultSettings != null)
      {
        return vgInfoDefaultSettings;
      }

      // Same fallback as the space case, but with the wall presets.
      return new VirtualGridInfoDefaults(doc,true);
    }
    #endregion

    #region SetVirtualGridDefaultsSpace
    /// <summary>
    /// A null argument is ignored and serialization errors are swallowed, so the caller gets no
    /// sign of a failed save.
    /// </summary>
    public static void SetVirtualGridDefaultsSpace(VirtualGridInfoDefaults defaultSetings)
    {
      if (defaultSetings != null)
      {
        try
        {
          ApplicationData.SerializeXml(defaultSetings, spaceXmlFileName);
        }
        catch { }
      }
    }
    #endregion

    #region SetVirtualGridDefaultsWall
    public static void SetVirtualGridDefaultsWall(VirtualGridInfoDefaults defaultSetings)
    {
      if (defaultSetings != null)
      {
        try
        {
          ApplicationData.SerializeXml(defaultSetings, wallXmlFileName);
        }
        catch { }
      }
    }
    #endregion
  }
}
