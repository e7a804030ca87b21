/*
 * Holds one PPS current-limit test setup: a PDO index plus current, voltage and current-step value
 * lists, passed in at construction and exposed read-only.
 */
using System.Collections.Generic;

namespace USB_PDModule.SourcePowerTests
{
    public class PPS_CL_Configuration
    {
        List<double> m_ListCrnt;
        List<double> m_ListVolt;
        List<double> m_ListCrntStep;
        int m_PdoIndex;
        public List<double> ListCrnt => m_ListCrnt;
        public List<double> ListVolt => m_ListVolt;
        public List<double> ListCrntStep => m_ListCrntStep;
        public int PdoIndex => m_PdoIndex;

        public PPS_CL_Configuration(List<double> listCrnt, List<double> listVolt, List<double> lisCrntStep, int PdoIndex)
        {
            // The lists are stored by reference, not copied, so later changes by the caller show
            // through the properties.
            m_ListCrnt = listCrnt;
            m_ListVolt = listVolt;
            m_ListCrntStep = lisCrntStep;
            m_PdoIndex = PdoIndex;
        }
    }
}
