// Stand-in for the host program (Revit): the console entry point; see Host.
using System;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            return Host.Run(args, Console.Out);
        }
    }
}
