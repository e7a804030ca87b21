/*
 * Reads a benchmark report HTML file and pulls out the statements of its third script block. The
 * constructor calls ImportHTML. ImportHTML acts only on a path ending in ".html": it records the
 * file name in ReportFileName, then calls GetJSON. GetJSON takes the lines between the third
 * "<script>" and the third "</script>", splits them on ';' and drops any statement that calls
 * ShowDiv. SplitEntireScriptToRespectivePlots groups such a statement list into chunks, each
 * ending at a line that mentions "JsonToTable" or "Plotly.newPlot". All the plot-data string
 * fields start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PowerApp;

namespace PowerApp.Benchmark
{
    public class HTMLBenchmark
    {
        public string ReportFileName { get; set; }
        public HTMLBenchmark Tag { get; set; }

        private Dictionary<string, string> DictPlotCombinations = new Dictionary<string, string>();
        private string PortAsSourcePlotData = "";
        private string PortAsSinkPlotData = "";
        private string IVCurvePlotData = "";
        private string IVCurveResultData = "";
        private string PowerEfficiencyPlotData = "";
        private string PowerEfficiencySummaryData = "";
        private string PowerEfficiencyResultData = "";
        private string USBPDSinkCapPlotData = "";
        private string BatteryPlotData = "";
        private string MultiPortPlotPort1Data = "";
        private string MultiPortPlotPort2Data = "";
        private string USBPDHubPlotPort1Data = "";
        private string USBPDHubPlotPort2Data = "";
        private string EMarkerPlotPort1Data = "";
        private string EMarkerPlotPort2Data = "";

		public HTMLBenchmark(string FilePath)
        {
			// Import .html
			ImportHTML(FilePath);
            
            // Create the tag. This is used for accessing the object from the UI
            Tag = this;
        }

        private void SetUpDictionaryForPlotCombinations()
        {
        }

        /// <summary>
        /// Works in two passes. The first records each range as a "start:stop" string. The second
        /// joins the lines of each range back into one string.
        /// </summary>
        private void SplitEntireScriptToRespectivePlots(List<string> FullScript)
        {
            int start = 0;
            int stop = 0;
            List<string> StartStopPairs = new List<string>();
            for(int i = 0; i < FullScript.Count; i++)
            {
                if((FullScript[i].Contains("JsonToTable")) || (FullScript[i].Contains("Plotly.newPlot")))
                {
                    stop = i;
                    StartStopPairs.Add(start.ToString() + ":" + stop.ToString());
                    start = i + 1;
                }
            }

            List<string> ListOfScriptsPerPlot = new List<string>();
            foreach(string item in StartStopPairs)
            {
                string TempString = "";
                string[] TempArray = item.Split(':');
                int BarLookingCharacter = int.Parse(TempArray[0]);
                int ArrowLookingCharacter = int.Parse(TempArray[1]);
                for(int numline = 0; numline < FullScript.Count; numline++)
                {
                    // Lines from start to stop inclusive are appended. Each gets back the ';' that
                    // GetJSON's split removed.
                    if(numline >= BarLookingCharacter)
                    {
                        // Empty entries come from a trailing ';' in the split and are skipped.
                        if(FullScript[numline] != "")
                        {
                            TempString += FullScript[numline] + ";";
                        }
                    }
                    // This check comes after the append, so the marker line itself ends up in the
                    // chunk.
                    if(numline >= ArrowLookingCharacter)
                    {
                        ListOfScriptsPerPlot.Add(TempString);
                        break;
                    }
                }
            }
        }

        private List<string> FilterOutShowDivLines(List<string> UnfilteredList)
		{
            List<string> FilteredList = new List<string>();
            foreach(string item in UnfilteredList)
            {
                // Any entry containing "ShowDiv(" anywhere is dropped, and the original order is
                // kept.
                if(!item.Contains("ShowDiv("))
                {
                    FilteredList.Add(item);
                }
            }
            return FilteredList;
		}

        /// <summary>
        /// Import the .html from the Benchmark Report
        /// </summary>
        /// <param name="FilePath"></param>
        public void ImportHTML(string FilePath)
        {
            // The comparison is exact and case-sensitive. A ".HTML" or ".htm" path does nothing
            // and leaves ReportFileName null.
            if(System.IO.Path.GetExtension(FilePath) == ".html")
            {
                SetUIAndTag(FilePath);
                List<string> JSONWithTables = GetJSON(FilePath);
            }
        }

        private void SetUIAndTag(string FilePath)
        {
            ReportFileName = System.IO.Path.GetFileNameWithoutExtension(FilePath);
        }

        private List<string> GetJSON(string FilePath)
		{
            string[] allLines = File.ReadAllLines(FilePath);
            int lineIndexMin = 0;
            int lineIndexMax = 0;
            //Find indices for the JSON
            int Tagcount_start = 0;
            int Tagcount_end = 0;
            // The opening and closing tags are counted separately. The index is captured when each
            // count reaches 3. With fewer than three of either tag, that index stays 0.
            for (int i = 0; i < allLines.Length; i++)
            {
                if (allLines[i].Contains("<script>"))
                {
                    Tagcount_start++;
                    if (Tagcount_start == 3)
                    {
                        lineIndexMin = i;
                    }
                }
                if (allLines[i].Contains("</script>"))
                {
                    Tagcount_end++;
                    if (Tagcount_end == 3)
                    {
                        lineIndexMax = i;
                    }
                }
            }
            int newLength = lineIndexMax - lineIndexMin;
            string[] FullScriptArray = new string[newLength];
            Array.Copy(allLines, lineIndexMin, FullScriptArray, 0, newLength);
            for(int j = 0; j < FullScriptArray.Length; j++)
            {
                // Only the tag text is removed. Script written after "<script>" on the same line
                // is kept.
                FullScriptArray[j] = FullScriptArray[j].Replace("<script>", "");
            }

            List<string> FullListOfScript = new List<string>();
            foreach (string line in FullScriptArray)
            {
                // Splitting on ';' puts each statement on its own entry, even when one line held
                // several.
                string[] LineSplit = line.Split(';');
                foreach (string smallerline in LineSplit)
                {
                    FullListOfScript.Add(smallerline);
                }
            }
            FullListOfScript = FilterOutShowDivLines(FullListOfScript);

            return FullListOfScript;
		}
    }
}
