using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities
{
    /// <summary>
    /// Two connectors that are, or are to be, connected to each other.
    /// </summary>
    public class ConnectorsPair
    {
        public Connector Connector1;

        public Connector Connector2;

        public ConnectorsPair(Connector connector1, Connector connector2)
        {
            Connector1 = connector1;
            Connector2 = connector2;
        }

        /// <summary>
        /// Adds the pair of the MEP curve's connector nearest the fitting connector (first) and
        /// the fitting connector; nothing when the curve has no connector.
        /// </summary>
        public static void AddConnectors(ref List<ConnectorsPair> pairs, MEPCurve mepCurve, FamilyInstance fitting, Connector fittingConnector)
        {
            if (mepCurve == null || mepCurve.ConnectorManager == null || fittingConnector == null)
                return;

            Connector nearest = null;
            foreach (Connector connector in mepCurve.ConnectorManager.Connectors)
            {
                if (connector.ConnectorType == ConnectorType.Logical)
                    continue;
                if (nearest == null || connector.Origin.DistanceTo(fittingConnector.Origin) < nearest.Origin.DistanceTo(fittingConnector.Origin))
                    nearest = connector;
            }

            if (nearest != null)
            {
                if (pairs == null)
                    pairs = new List<ConnectorsPair>();
                pairs.Add(new ConnectorsPair(nearest, fittingConnector));
            }
        }
    }
}
