/*
 * Collects the MEP connectors of a Revit element into a list and picks one by flow direction. The
 * constructor tries the element as a cable tray, pipe, duct or, through its MEP model, a family
 * instance, and passes every non-null connector to AddConnector, which creates the list on first
 * use. GetConnector scans that list in set order and returns the first connector with the
 * requested direction; the static overloads wrap this for one element or search the connectors
 * joined to a given connector. Exceptions are swallowed and yield fewer connectors or a null
 * result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Collections.Generic;
namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    ///<summary>   Получение коннекторов  
    ///</summary>
    public class ConnectorInfo
    {
        ///<summary>   Connectors  
        ///</summary>
        public List<Connector> Connectors;

        //******************************************************************************
        ///<summary>   Конструктор 
        ///</summary>
        ///<param name="element">   элемент  </param>
        public ConnectorInfo(Element element)
        {
            #region Cabletray
            // CableTray, Pipe and Duct are separate curve classes and FamilyInstance is not a
            // curve, so an element passes at most one of the four casts and its connectors are
            // added once.
            CableTray cableTrey = element as CableTray;
            if (cableTrey != null)
            {
                try
                {
                    if (cableTrey.ConnectorManager != null)
                    {
                        var connectorManager = cableTrey.ConnectorManager;
                        // An empty set is skipped; any exception while reading the manager falls
                        // into the empty catch and leaves Connectors unchanged, possibly null.
                        if (connectorManager.Connectors != null && connectorManager.Connectors.Size > 0)
                        {
                            var connectorsss = connectorManager.Connectors;
                            foreach (Connector connector in connectorsss)
                            {
                                if (connector != null)
                                    AddConnector(connector);
                            }
                        }
                    }
                }
                catch { }
            }
            #endregion
            #region Pipe
            Pipe pipe = element as Pipe;
            if (pipe != null)
            {
                try
                {
                    if (pipe.ConnectorManager != null)
                    {
                        var connectorManager = pipe.ConnectorManager;
                        if (connectorManager.Connectors != null && connectorManager.Connectors.Size > 0)
                        {
                            ConnectorSet connectors = connectorManager.Connectors;
                            if (connectors != null)
                            {
                                foreach (Connector connector in connectors)
                                {
                                    if (connector != null)
                                        AddConnector(connector);
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            #endregion
            #region Duct
            Duct duct = element as Duct;
            if (duct != null)
            {
                try
                {
                    if (duct.ConnectorManager != null)
                    {
                        var connectorManager = duct.ConnectorManager;
                        if (connectorManager != null && connectorManager.Connectors != null && connectorManager.Connectors.Size > 0)
                        {
                            ConnectorSet connectors = connectorManager.Connectors;
                            if (connectors != null)
                            {
                                foreach (Connector connector in connectors)
                                {
                                    if (connector != null)
                                        AddConnector(connector);
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            #endregion
            #region FamilyInstance
            // Family instances expose connectors only through MEPModel, so the chained null checks
            // cover instances whose model or connector manager is missing.
            FamilyInstance familyInstance = element as FamilyInstance;
            if (familyInstance != null)
            {
                try
                {
                    if (familyInstance.MEPModel != null)
                    {
                        MEPModel mEPModel = familyInstance.MEPModel;
                        if (mEPModel != null && mEPModel.ConnectorManager != null && mEPModel.ConnectorManager.Connectors != null && mEPModel.ConnectorManager.Connectors.Size > 0)
                        {
                            ConnectorSet connectors = mEPModel.ConnectorManager.Connectors;
                            foreach (Connector connector in connectors)
                            {
                                if (connector != null) AddConnector(connector);
                            }
                        }
                    }
                }
                catch { }
            }
            #endregion
        }
        ///<summary>   AddConnector  
        ///</summary>
        void AddConnector(Connector connector)
        {
            // Created lazily, so an element without connectors leaves the field null rather than
            // an empty list; code reading Connectors directly must allow for null.
            if (Connectors == null)
                Connectors = new List<Connector>();

            Connectors.Add(connector);
        }

        ///<summary>   GetConnector  
        ///</summary>
        public Connector GetConnector(FlowDirectionType direction)
        {
            try
            {
                // If Connectors is null this foreach throws, the outer catch absorbs it and the
                // method returns null, the same as finding no match.
                foreach (Connector connector in Connectors)
                {
                    if (connector != null)
                    {
                        try
                        {
                            // A connector whose Direction read throws is skipped by the inner
                            // catch and the scan goes on; with two matching connectors the earlier
                            // one in set order wins.
                            if (connector.Direction == direction)
                                return connector;
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return null;
        }
        ///<summary>   GetConnector  
        ///</summary>
        public static Connector GetConnector(Element element, FlowDirectionType direction)
        {
            // A new ConnectorInfo is built on each call, so the element's connectors are read
            // again every time.
            ConnectorInfo connectorInfo = new ConnectorInfo(element);
            return connectorInfo.GetConnector(direction);
        }
        ///<summary>   GetConnectorFromAllRefs  
        ///</summary>
        public static Connector GetConnectorFromAllRefs(Connector connector, FlowDirectionType direction)
        {
            // AllRefs holds the connectors joined to this one; an unconnected connector has an
            // empty set and gets null.
            if (connector != null && connector.AllRefs != null && connector.AllRefs.Size > 0)
            {
                try
                {
                    foreach (Connector item in connector.AllRefs)
                    {
                        try
                        {
                            // As in GetConnector, a reference whose Direction throws is skipped
                            // and the first match in set order is returned.
                            if (item.Direction == direction)
                                return item;
                        }
                        catch { }
                    }
                }
                catch { }
            }
            return null;
        }
    }
}
