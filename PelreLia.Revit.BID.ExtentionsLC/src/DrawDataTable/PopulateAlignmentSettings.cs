/*
 * Turns per-column alignment words into integer codes for a data table: one method reads the
 * header alignment and the other the cell text alignment. Both walk the settings in order and skip
 * hidden entries. They map the exact, case-sensitive words "Center", "Left" and "Right" to 128, 64
 * and 256.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC;
using PelreLia.Revit.BID.ExtentionsLC.DrawDataTable;

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    internal class PopulateAlignmentSettings
    {
        public static List<int> PopulateAlignmentSettingsForHeaders(List<DataFormattingSettings> formatingContent)
        {
            var alignments = new List<int>();

            var count = formatingContent.Count;
            for (var index = 0; index < count; ++index)
            {
                // Hidden entries add nothing, so a result index counts visible columns, not
                // settings; for example, hidden, Left, Center yields [64, 128].
                if (formatingContent[index].hidden)
                {
                }
                else
                {
                    string alignmentDescriptionData = formatingContent[index].alignment;
                    if (alignmentDescriptionData == "Center")
                    {
                        alignments.Add(128);
                    }
                    // These are separate ifs rather than else-ifs, but the words exclude each
                    // other, so at most one code is added per entry; any other word or null adds
                    // none and shifts later positions.
                    if (alignmentDescriptionData == "Left")
                    {
                        alignments.Add(64);
                    }
                    if (alignmentDescriptionData == "Right")
                    {
                        alignments.Add(256);
                    }
                        
                }
            }
            return alignments;
        }

        public static List<int> PopulateAlignmentSettingsForText(List<DataFormattingSettings> formatingContent)
        {
            var alignments = new List<int>();

            var count = formatingContent.Count;
            for (var index = 0; index < count; ++index)
            {
                if (formatingContent[index].hidden)
                {
                }
                else
                {
                    // Same walk as for headers, but it reads alignmentText, so a column's header
                    // and its text can be aligned differently.
                    string alignmentDescriptionData = formatingContent[index].alignmentText;
                    if (alignmentDescriptionData == "Center")
                    {
                        alignments.Add(128);
                    }
                    if (alignmentDescriptionData == "Left")
                    {
                        alignments.Add(64);
                    }
                    if (alignmentDescriptionData == "Right")
                    {
                        alignments.Add(256);
                    }
                        
                }
            }
            return alignments;
        }
    }
}
