using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Serialization
{
    /// <summary>
    /// XML-serializable copy of a host point or vector; the parameterless constructor is there
    /// for XmlSerializer.
    /// </summary>
    public class XYZ
    {
        [XmlAttribute]
        public double X;

        [XmlAttribute]
        public double Y;

        [XmlAttribute]
        public double Z;

        public XYZ() { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public XYZ(Autodesk.Revit.DB.XYZ xyz)
            : this(xyz.X, xyz.Y, xyz.Z)
        {
        }

        public Autodesk.Revit.DB.XYZ GetXYZ()
        {
            return new Autodesk.Revit.DB.XYZ(X, Y, Z);
        }
    }
}
