/*
 * Reports whether the add-in should treat its environment as failing: a test object is serialized
 * to an application data file and deleted again, and the answer is true when that throws or when
 * SetLastSerializationError was called under a full day earlier.
 */
using System;
using System.Xml.Serialization;
using Ac.Mui;


namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class GlobalErrorHandler
    {
        /// <summary>
        /// Starts far in the past, so no recent error is reported until SetLastSerializationError
        /// is first called.
        /// </summary>
        static DateTime lastSerializationError = new DateTime(2000,1, 1);

        public class TestSerialization
        {
            public DateTime RunTime;
            public TestSerialization() { }
            public TestSerialization(DateTime RunTime)
            {
                this.RunTime = RunTime;
            }
        }

        public static void SetLastSerializationError()
        {
            lastSerializationError = System.DateTime.Now;
        }

        public static bool HaveGlobalErrors()
        {
            try
            {
                TestSerialization d = new TestSerialization(System.DateTime.Now);
                ApplicationData.SerializeXml(d, "_TestSerialization");
                ApplicationData.DeleteFile("_TestSerialization");

                TimeSpan res = System.DateTime.Now - lastSerializationError;
                // Days truncates: an error 5 hours ago gives 0 and true, one 30 hours ago gives 1
                // and false.
                if (res.Days <= 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" CheckErrors()  ", e);
            }
            return true;
        }
    }
}
