// Stand-in for the DynamicStaticWrapper helper that came with the VISA bindings: a dynamic object
// through which the static members of a type (here visa32 or visa64) are called.
using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;

public class DynamicStaticWrapper : DynamicObject
{
    private readonly Type _type;

    public DynamicStaticWrapper(Type type)
    {
        _type = type;
    }

    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
        FieldInfo field = _type.GetField(binder.Name, BindingFlags.Public | BindingFlags.Static);
        result = field?.GetValue(null);
        return field != null;
    }

    public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
    {
        MethodInfo method = _type.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == binder.Name && m.GetParameters().Length == args.Length);
        result = null;
        if (method == null)
            return false;
        ParameterInfo[] parameters = method.GetParameters();
        object[] callArgs = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type t = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
            callArgs[i] = args[i] is IConvertible && t.IsPrimitive ? Convert.ChangeType(args[i], t) : args[i];
        }
        result = method.Invoke(null, callArgs);
        for (int i = 0; i < args.Length; i++)
            if (parameters[i].ParameterType.IsByRef)
                args[i] = callArgs[i];
        return true;
    }
}
