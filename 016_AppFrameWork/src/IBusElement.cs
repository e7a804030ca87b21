/*
 * Describes one bus element: its 10-bit and descrambled values, its span as double StartIndex and
 * StopIndex, color, direction and text. Its GetResultTableArray returns the ArrayList row type
 * that IResultsTable.AddRowData takes.
 */
using System.Collections;

namespace AppFrameWork
{
    public interface IBusElement 
    {
        int Data_10BitValue { get; set; }

        int Data_DeScrambledValue { get; set; }

        byte ColorIndex { get; set; }

        bool IsRightDirected { get; set;}

        double StartIndex { get; set; }

        double StopIndex { get; set; }

        string Data { get; set; }

        ArrayList GetResultTableArray();
    }
}
