using System;
using System.Collections.Generic;
using System.IO;
using AppFramworkComponents;
using AppFramworkComponents.EventPanelObj;
using Xunit;

public class PythonEventTests
{
    static string Script(string name, string code)
    {
        AppFrameWorkHelper.FrameworkPath = Path.Combine(Path.GetTempPath(), "py" + Guid.NewGuid().ToString("N"));
        AppFrameWorkHelper.AppName = "App";
        Directory.CreateDirectory(AppFrameWorkHelper.GetAppScriptPath());
        File.WriteAllText(AppFrameWorkHelper.GetAppScriptPath() + "\\" + name + ".py", code);
        return AppFrameWorkHelper.GetAppScriptPath() + "\\";
    }

    static void Map(string evt, string script)
    {
        FWPythonEventHandler.PythonEventMap = new EventList { EventMap = new List<EventObj> { new EventObj { strEventName = evt, strScriptName = script } } };
    }

    [Fact]
    public void RunStartedEventRunsItsScriptToTheEnd()
    {
        string folder = Script("started", "import os\nopen(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'ran.txt'), 'w').write('run started')\n");
        Map(" onrunstarted", "started");
        new FWPythonEventHandler().OnRunStarted();
        Assert.Equal("run started", File.ReadAllText(folder + "ran.txt"));
    }

    [Fact]
    public void ScriptExitCodeTwoIsAUserStop()
    {
        Script("cancel", "import sys\nsys.exit(2)\n");
        Map("OnUserStopped", "cancel");
        Assert.Throws<AppFrameworkUserStopException>(() => new FWPythonEventHandler().OnUserStopped());
    }

    [Fact]
    public void LaunchedScriptGetsItsArgumentsInTheScriptFolder()
    {
        string folder = Script("args", "import os, sys\nopen('args.txt', 'w').write(' '.join(sys.argv[1:]))\n");
        new FWPythonEventHandler().LaunchPythonProcess("args", "COM3 5V");
        for (int i = 0; i < 100 && !File.Exists(folder + "args.txt"); i++)
            System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(200);
        Assert.Equal("COM3 5V", File.ReadAllText(folder + "args.txt"));
    }

    [Fact]
    public void ScriptWritingMuchOutputRunsToTheEnd()
    {
        string folder = Script("loud", "import os, sys\nsys.stdout.write('x' * 200000 + '\\n')\nsys.stdout.flush()\nopen(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'ran.txt'), 'w').write('done')\n");
        Map("OnRunStarted", "loud");
        var run = new System.Threading.Thread(() => new FWPythonEventHandler().OnRunStarted()) { IsBackground = true };
        run.Start();
        Assert.True(run.Join(30000));
        Assert.Equal("done", File.ReadAllText(folder + "ran.txt"));
    }
}
