using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.Export
{
    /// <summary>
    /// Reads the jobs of a job folder: every *.xml file there holds a list of jobs
    /// (root element "Jobs").
    /// </summary>
    public static class JobReader
    {
        public static void ReadJobFolder(Dictionary<string, Job> jobs, string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return;
            var serializer = new XmlSerializer(typeof(List<Job>), new XmlRootAttribute("Jobs"));
            foreach (string file in Directory.GetFiles(path, "*.xml"))
            {
                List<Job> list;
                try
                {
                    using (var stream = File.OpenRead(file))
                        list = serializer.Deserialize(stream) as List<Job>;
                }
                catch
                {
                    // A file that is not a job list is skipped.
                    continue;
                }
                if (list == null)
                    continue;
                foreach (Job job in list)
                    if (!string.IsNullOrEmpty(job.Keynote))
                        jobs[job.Keynote] = job;
            }
        }
    }
}
