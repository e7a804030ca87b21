/*
 * Groups a header, a PDO list and start and stop times into one record.
 */
using System.Collections.Generic;
using SelvaDex;

namespace USB_PDModule
{
    public class PDMessageSecChk
    {
        public PDOData Header = null;
        public List<PDOData> PDOList = null;
        public double dStartTime = 0.0;
        public double dStopTime = 0.0;

        public PDMessageSecChk()
        {
            // Gives each new instance a non-null Header and an empty PDOList instead of the null
            // defaults.
            Header = new PDOData("");
            PDOList = new List<PDOData>();
            dStartTime = 0.0;
            dStopTime = 0.0;
        }
    }
}
