/*
 * Holds application-wide settings as static fields and copies values from the settings page
 * controls into them. The static window and page references must be assigned before any method
 * runs, because every method dereferences them. The enable and disable helpers toggle each port's
 * time-unit panel. ApplyChanges reads the page in one pass: it sets each chart's time unit, parses
 * the cable resistances, reads the sampling ratio and auto-request interval, pushes that interval
 * to both sink views, and reads the plot speed last.
 */
using System;
using System.Net.Http;
using HtmlAgilityPack;
using System.Windows;

namespace PowerApp.MainSettings
{
    public static class MainSettings
    {
        /// <summary>
        /// Plot interval taken from the settings slider; it stays 500 until ApplyChanges reads the
        /// slider.
        /// </summary>
        public static int GlobalPlotSpeed = 500;
        public static int AdvancedPlotSubSamplingRatio = 3000;
        public static double AutoRequestPPSDurationInterval = 7000; // Default 7 seconds interval, setting in ms.
        /// <summary>
        /// Zero is both the default and the value used whenever the port's resistance text does not
        /// parse.
        /// </summary>
        public static double PortOneCableResistanceValue = 0;
        public static double PortTwoCableResistanceValue = 0;
        /// <summary>
        /// Both references start null and are read by every method here.
        /// </summary>
        public static MainWindow main;
        public static MainSettingsPage PageReference;
        public static void EnablePortOneConfig()
        {
            main.GlobalSettings.PortOneTimeConfigPanel.IsEnabled = true;
        }

        public static void DisablePortOneConfig()
        {
            main.GlobalSettings.PortOneTimeConfigPanel.IsEnabled = false;
        }

        public static void EnablePortTwoConfig()
        {
            main.GlobalSettings.PortTwoTimeConfigPanel.IsEnabled = true;
        }

        public static void DisablePortTwoConfig()
        {
            main.GlobalSettings.PortTwoTimeConfigPanel.IsEnabled = false;
        }

        public static void ApplyChanges()
        {
            // The block is skipped while any of the three radio buttons or the chart is still
            // null, so the chart keeps its previous unit. When neither minutes nor hours is
            // checked, seconds is used.
            if (PageReference.PortOneSecondsRadio != null && PageReference.PortOneMinutesRadio != null && PageReference.PortOneHoursRadio != null
                && main.chrt1 != null              
            )
            {
                if (PageReference.PortOneMinutesRadio.IsChecked == true)
                {
                    main.chrt1.RefreshGraphTimeConfig(Graph.TimeSetting.Minutes);
                }
                else if (PageReference.PortOneHoursRadio.IsChecked == true)
                {
                    main.chrt1.RefreshGraphTimeConfig(Graph.TimeSetting.Hours);
                }
                else
                {
                    main.chrt1.RefreshGraphTimeConfig(Graph.TimeSetting.Seconds);
                }
            }

            if (PageReference.PortTwoSecondsRadio != null && PageReference.PortTwoMinutesRadio != null && PageReference.PortTwoHoursRadio != null
                && main.chrt2 != null
            )
            {
                if (PageReference.PortTwoMinutesRadio.IsChecked == true)
                {
                    main.chrt2.RefreshGraphTimeConfig(Graph.TimeSetting.Minutes);
                }
                else if (PageReference.PortTwoHoursRadio.IsChecked == true)
                {
                    main.chrt2.RefreshGraphTimeConfig(Graph.TimeSetting.Hours);
                }
                else
                {
                    main.chrt2.RefreshGraphTimeConfig(Graph.TimeSetting.Seconds);
                }
            }

            double result;
            // All spaces are removed before parsing, so " 1 5 " parses as 15. Text that fails to
            // parse resets the value to 0 and writes "0" back into the box.
            if (double.TryParse(PageReference.txtboxPortOneResistanceValue.Text.Replace(" ", ""), out result))
            {
                PortOneCableResistanceValue = result;
            }
            else
            {
                PortOneCableResistanceValue = 0;
                PageReference.txtboxPortOneResistanceValue.Text = PortOneCableResistanceValue.ToString();
            }

            if (double.TryParse(PageReference.txtboxPortTwoResistanceValue.Text.Replace(" ", ""), out result))
            {
                PortTwoCableResistanceValue = result;
            }
            else
            {
                PortTwoCableResistanceValue = 0;
                PageReference.txtboxPortTwoResistanceValue.Text = PortTwoCableResistanceValue.ToString();
            }

            // Advanced Config
            AdvancedPlotSubSamplingRatio = int.Parse(PageReference.txtboxAdvancedPlotSubSampleRatio.Text);
            // The slider is in seconds, so 7 becomes 7000 ms. The ratio above uses int.Parse, so
            // non-integer text throws there with no fallback, and the steps below are not reached.
            AutoRequestPPSDurationInterval = PageReference.sldAutoPPSRequestInterval.Value * 1000; // In secs, Mulitply with 1000 for ms format

            //Auto PPS
            main.Sink1.SetAutoRequestPPSTimer(AutoRequestPPSDurationInterval);
            main.Sink2.SetAutoRequestPPSTimer(AutoRequestPPSDurationInterval);

            // Convert.ToInt32 rounds the slider's double to the nearest integer, with halves going
            // to the even neighbour; for example, 500.5 becomes 500.
            GlobalPlotSpeed = Convert.ToInt32(main.GlobalSettings.sldGraphPlotInterval.Value);
        }
    }
}
