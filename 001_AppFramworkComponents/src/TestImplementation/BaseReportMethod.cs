/*
 * Report implementation whose GenerateReport does nothing; it also exposes an FWReporter field
 * that starts out null.
 */
using AppFramworkComponents.ReportModuleObj;
using AppFramworkComponents.TestListObj;

namespace AppFramworkComponents.TestImplementation
{
    public class BaseReportMethod: IReportImpl
    {
        public void GenerateReport()
        {
        }


        public FWReporter FWReporter = null;
    }
}
