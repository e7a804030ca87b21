/*
 * Contract for the scripts TestFactory runs: subclasses supply the name, ID, report folder, helper
 * and controller and implement RunTest. UP reads ObjApiHelper, so it throws if that helper is
 * null.
 */
using IxneRio;
using TestCaseHelper;

namespace C2APIScript.Scripts
{
    abstract class TestScript
    {

        public abstract string TestName { get; set; }
        public abstract string TestID { get; set; }
        public abstract string ReportPath { get; set; }

        public abstract ApiHelper ObjApiHelper { get; set; }

        public abstract BrivatraC2Controller ObjController { get; set; }

        /// <summary>The port under test: the helper's Controller_Port.</summary>
        public SelvaDex.ControllerPort UP { get { return ObjApiHelper.Controller_Port; } }

        public abstract void RunTest();
    }
}
