using System;
using System.Globalization;
using System.Reflection;
using AppFrameWork.TCPIPServer;

namespace AppFramworkComponents.TCPIPServer
{
    /// <summary>Calls a public static method of a class named by a remote command: Command[1] the method, the rest its arguments.</summary>
    public static class RemoteCall
    {
        public static string Invoke(Type type, TCPIPCommand oCommand)
        {
            if (oCommand.Command == null || oCommand.Command.Count < 2)
                return null;
            string name = oCommand.Command[1].ToString();
            int count = oCommand.Command.Count - 2;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                ParameterInfo[] pars = m.GetParameters();
                if (m.Name != name || pars.Length != count)
                    continue;
                object[] args = new object[count];
                for (int i = 0; i < count; i++)
                    args[i] = pars[i].ParameterType == typeof(string)
                        ? oCommand.Command[i + 2].ToString()
                        : Convert.ChangeType(oCommand.Command[i + 2].ToString(), pars[i].ParameterType, CultureInfo.InvariantCulture);
                object ret = m.Invoke(null, args);
                return ret == null ? "" : ret.ToString();
            }
            return "Exception: Method " + name + " with " + count + " parameters are not found!";
        }
    }
}
