using System.IO;
using RunScript;
using Xunit;

public class RunScriptTests
{
    [Fact]
    public void ConditionLoopsBackWhileTrueAndLeavesOnFalse()
    {
        string file = Path.Combine(Path.GetTempPath(), "loop" + System.Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(file,
            "<SCRIPT><ROUTINE Name=\"&amp;_Main_&amp;\">" +
            "<VAR Name=\"i\" Type=\"DOUBLE\" Value=\"0\" />" +
            "<STEP No=\"0\" Type=\"START\" OUT=\"1\" />" +
            "<STEP No=\"1\" Type=\"OPERATION\" OUT=\"2\"><OP>%i%=%i%+1</OP></STEP>" +
            "<STEP No=\"2\" Type=\"CONDITION\" Condition=\"%i% &lt; 3\" TRUE=\"1\" FALSE=\"3\" />" +
            "<STEP No=\"3\" Type=\"STOP\" />" +
            "</ROUTINE></SCRIPT>");
        using (Main script = new Main(file, ""))
        {
            script.Run();
            Assert.Equal("3", script.StateOperation.dictOverallVars[Main.MainRoutineName]["i"].VarValue);
            Assert.True(script.StateOperation.RunEnded);
        }
        File.Delete(file);
    }

    [Fact]
    public void CalibrationSettingSetAndGetResolveToSetterAndGetter()
    {
        // An engine resolves a setting by name and type: the Set method takes the value, the Get method returns it.
        var keys = new System.Collections.Generic.HashSet<string>();
        foreach (System.Reflection.MethodInfo method in typeof(AppFramworkComponents.IBertScope).GetMethods())
            foreach (AppFramworkComponents.RxCalParamAttribute param in method.GetCustomAttributes(typeof(AppFramworkComponents.RxCalParamAttribute), false))
            {
                Assert.True(keys.Add(param.SettingName + " " + param.SettingType), param.SettingName + " " + param.SettingType + " names two methods: " + method.Name);
                if (param.SettingType == "Set")
                    Assert.True(method.GetParameters().Length == 1, param.SettingName + " Set: " + method.Name);
                else
                    Assert.True(method.ReturnType != typeof(void), param.SettingName + " Get: " + method.Name);
            }
    }
}
