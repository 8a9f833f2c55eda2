/*
 * Plain holder types: ElementFaceList wraps a list of ElementFace records, each pairing a Revit
 * element with one of its faces, a material name and an optional point on that face.
 * ZaltezaCheckPointRoom pairs a point with a spatial element.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses
{
  public class ElementFaceList
  {
    
    /// <summary>
    /// Public and created in the constructor, so callers can read or replace it directly; Add only
    /// appends and does not check for duplicates.
    /// </summary>
    public List<ElementFace> ElementFaces;

    public ElementFaceList()
    {
        ElementFaces = new List<ElementFace>();
    }

    public void Add(ElementFace ef)
    {
        ElementFaces.Add(ef);
    }

    public void Add(Element element, Face face,string materialName)
    {
      
        ElementFaces.Add(new ElementFace(element, face,materialName));
    }
    

         

  }

  
  public class ElementFace
  {
    
     public Face face;
     public Element element;
     public string materialName;
     public XYZ pointOnFace;

     /// <summary>
     /// pointOnFace defaults to null, and the three-argument Add on ElementFaceList always leaves
     /// it null.
     /// </summary>
     public ElementFace(Element element,Face face, string materialName , XYZ pointOnFace = null)
     {
         this.element = element;
         this.face = face;
         this.materialName = materialName;
         this.pointOnFace = pointOnFace;
     }
    
      
  }

  public class ZaltezaCheckPointRoom
  {
      public XYZ CheckPoint;
      public SpatialElement Room;

      public ZaltezaCheckPointRoom(XYZ CheckPoint,SpatialElement Room)
      {
          this.CheckPoint = CheckPoint;
          this.Room = Room;
      }

      public ZaltezaCheckPointRoom()
      {

      }
  }
}
