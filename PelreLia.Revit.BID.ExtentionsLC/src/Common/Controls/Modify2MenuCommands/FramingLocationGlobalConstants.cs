/*
 * Holds three fixed parameter name strings: a framing element's location mark and its start and
 * end marks.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public static class FramingLocationGlobalConstants
    {
        public const string FramingLocationMark = "Location Mark";
        public const string FramingStartLocationMark = "Start Location Mark";
        public const string FramingEndLocationMark = "End Location Mark";
    }
}
