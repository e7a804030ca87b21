/*
 * Maps the PD application mode given at construction to the name and version of a test
 * specification, held in two public strings. The constructor stores the mode and fills both
 * strings at once, so they can be read as soon as the object exists. Calling UpdateCTSDetails
 * again repeats the same lookup, because only the constructor assigns the mode field.
 */
using System;
using AppFrameWork;

namespace USB_PDModule
{
    public class C2_CTS_Info
    {
        /// <summary>
        /// Version label for the current mode; it is an empty string for COMPLIANCE_BC1_2,
        /// COMPLIANCE_USB4_VPD_EPR and any mode with no branch below.
        /// </summary>
        public String strCTS_Version = "";
        /// <summary>
        /// Specification title for the current mode; it is set to NOT AVAILABLE when the mode
        /// matches no branch, UNKNOWN included.
        /// </summary>
        public String strCTS_Name = "";
        /// <summary>
        /// Defaults to UNKNOWN, but the constructor overwrites it every time and is the only place
        /// that assigns it.
        /// </summary>
        PDAppMode m_pdAppMode = PDAppMode.UNKNOWN;

        public C2_CTS_Info(PDAppMode pdAppMode)
        {
            this.m_pdAppMode = pdAppMode;
            // The lookup runs here so callers can read the strings directly after construction.
            UpdateCTSDetails();
        }

        /// <summary>
        /// Compares the stored mode with each supported mode in turn and writes both strings in the
        /// matching branch. Every branch, the final else included, writes both strings, so no value
        /// from an earlier call is left behind.
        /// </summary>
        public void UpdateCTSDetails()
        {
            try
            {
                if (m_pdAppMode == PDAppMode.COMPLIANCE_TEST_PD3)  //PD3.0
                {
                    strCTS_Version = "v1.19";
                    strCTS_Name = "Power Delivery 3.0 Tests";
                }
                else if (m_pdAppMode == PDAppMode.COMPLIANCE_TEST)  //TypeC PD2.0
                {
                    strCTS_Version = "v0.74";
                    strCTS_Name = "USB Type-C and PD Source Power Requirements Test Specification";
                }
                else if (m_pdAppMode == PDAppMode.QC4_TEST)  //QC4
                {
                    strCTS_Version = "v1.0";
                    strCTS_Name = "QC4 Test specification";
                }
                else if (m_pdAppMode == PDAppMode.DETERMINISTIC_TESTS)  //Deterministic
                {
                    strCTS_Version = "v1.14";
                    strCTS_Name = "Deterministic PD Compliance MOI";
                }
                else if (m_pdAppMode == PDAppMode.FUNCTIONAL_TESTS)  //Functional
                {
                    strCTS_Version = "v0.91";
                    strCTS_Name = "USB Type-C Functional Test Specification";
                }
                else if (m_pdAppMode == PDAppMode.PD_COMMUNICATION_ENGINE) //Communication engine
                {
                    strCTS_Version = "v1.09";
                    strCTS_Name = "PD Communication Engine MOI";
                }
                else if (m_pdAppMode == PDAppMode.DIPLAYPORT_MODE) //Display Port Mode
                {
                    strCTS_Version = "v2.1b-April-2026"; // PD Alternate mode (DisplayPort), Revision 2.1 b 26 April 2026
                    strCTS_Name = "DisplayPort Alternate Mode";
                }
                else if (m_pdAppMode == PDAppMode.QUICK_CHARGE) //Quick Charge Legacy
                {
                    strCTS_Version = "v1.4";
                    strCTS_Name = "Quick charge legacy";
                }
                else if (m_pdAppMode == PDAppMode.TBT_POWER_TESTING) //TBT_POWER_TESTING
                {
                    strCTS_Version = "Rev1.1 Ver1.0"; //USB Type-C Thunderbolt Alternate Mode Electrical  Host / Device Compliance Test Specification _R1.1_V1.0
                    strCTS_Name = "USB Type-C Thunderbolt Alternate Mode Electrical  Host / Device Compliance Test Specification";
                }
                else if (m_pdAppMode == PDAppMode.CHROME_BOOK_CHARGER_RESPONSE) //ChromeBook Charger
                {
                    strCTS_Version = "v1.0";
                    strCTS_Name = "Chrome Book Charger Test Specification";
                }
                else if (m_pdAppMode == PDAppMode.CUSTOM_OEM) //BC1.2 OEM
                {
                    strCTS_Version = "v1.0";
                    strCTS_Name = "Custom OEM Test Specification";
                }
                else if (m_pdAppMode == PDAppMode.COMPLIANCE_BC1_2) //BC1.2
                {
                    // This mode has a name but no version, so the version is set to an empty
                    // string rather than kept from before.
                    strCTS_Version = "";
                    strCTS_Name = "BC 1.2 Test Specification";
                }
                else if (m_pdAppMode == PDAppMode.TESTERMODE_DEFAULT) //TypeC PD merged
                {
                    strCTS_Version = "v.Q3-2026";
                    strCTS_Name = "PD Merged";
                }
                else if (m_pdAppMode == PDAppMode.COMPLIANCE_TEST_QC3) //Quick Charger 3+
                {
                    strCTS_Version = "v1.2";
                    strCTS_Name = "Quick Charger 3+";
                }
                else if (m_pdAppMode == PDAppMode.COMPLIANCE_USB4_VPD_EPR)
                {
                    strCTS_Version = "";
                    strCTS_Name = "VDPWR-EPR – Robustness Compliance Test Specification";
                }
                else
                {
                    strCTS_Version = "";
                    strCTS_Name = "NOT AVAILABLE";
                }
            }
            catch (System.Exception ex)
            {
                // The failure is only logged; both strings keep the values they held before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "USB-PD : C2_XML_Report_Generation : GetTestsFromGroup() -> ", ex);
            }
        }
    }
}
