// Stand-in for the host's API (Revit), written from the add-in's calls: lets the host program stand-in (RevitHost) reach the session's internal members.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RevitHost")]
