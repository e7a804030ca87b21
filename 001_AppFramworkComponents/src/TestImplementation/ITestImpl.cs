/*
 * Describes a runnable test with settable Arguments text and a RunTest call that returns a bool
 * outcome.
 */
using System.Security.Cryptography;
using System.Windows.Forms;
using System.IO;
using AppFramworkComponents.TestListObj;
using System.CodeDom.Compiler;
using Path = System.IO.Path;

namespace AppFramworkComponents.TestImplementation
{
    public interface ITestImpl
    {
        string Arguments { get; set; }

        bool RunTest();
    }
}
