/*
 * Test implementation holding a current test name, a tag, a command and its arguments as settable
 * properties; its RunTest always returns true.
 */
using AppFramworkComponents.TestListObj;
using AppFramworkComponents.ControlObjects;
using AppFramworkComponents.TestEquipmentObj;
using AppFrameWork;
using AppFramworkComponents.TestImplementation;
using AppFramworkComponents.TestConditionsObj;


namespace AppFramworkComponents.TestImplementation
{
    public class RunPythonCode: ITestImpl
    {
        public string CurrTest { get; set; }

        public string Tag { get; set; }

        public string Command { get; set; }

        public string Arguments { get; set; }

        public bool RunTest()
        {
            return true;
        }
    }
}
