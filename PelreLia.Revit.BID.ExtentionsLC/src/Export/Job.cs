using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Export
{
    /// <summary>
    /// Quantity a job is priced by.
    /// </summary>
    public enum JobUnit
    {
        Count,
        Length,
        Area,
        Volume,
        Weight
    }

    /// <summary>
    /// Unit price of one resource group of a job: 1 is the main resource (labour), 20 materials,
    /// 70 machinery.
    /// </summary>
    public class JobResource
    {
        [XmlAttribute] public int Group;
        [XmlAttribute] public double UnitPrice;
    }

    /// <summary>
    /// A priced work item, found by the keynote of the elements it applies to: its unit, the
    /// hours per unit and the unit prices of its resources.
    /// </summary>
    public class Job
    {
        [XmlAttribute] public string Keynote = "";
        [XmlAttribute] public string Description = "";
        [XmlAttribute] public JobUnit Unit = JobUnit.Count;
        [XmlAttribute] public double HoursPerUnit;
        public List<JobResource> Resources = new List<JobResource>();

        /// <summary>
        /// The quantity of an element in the job's unit (metric: m, m2, m3, kg, pieces).
        /// </summary>
        public double GetAmount(double volume, double area, double length, double weight, double count)
        {
            switch (Unit)
            {
                case JobUnit.Volume:
                    return volume;
                case JobUnit.Area:
                    return area;
                case JobUnit.Length:
                    return length;
                case JobUnit.Weight:
                    return weight;
                default:
                    return count;
            }
        }

        public double GetPrice(double amount)
        {
            double unitPrice = 0;
            foreach (JobResource resource in Resources)
                unitPrice += resource.UnitPrice;
            return amount * unitPrice;
        }

        public double GetHours(double amount)
        {
            return amount * HoursPerUnit;
        }

        public double GetResourcePrice(double amount, int group)
        {
            double unitPrice = 0;
            foreach (JobResource resource in Resources)
                if (resource.Group == group)
                    unitPrice += resource.UnitPrice;
            return amount * unitPrice;
        }
    }
}
