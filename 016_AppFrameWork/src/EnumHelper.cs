/*
 * Extension helpers map enum members to the text of their Description attribute and back, using
 * reflection over the enum's fields. GetEnumDescription goes from a value to its text.
 * GetEnumFromDescription and GetEnumForDescription go from text to a member: the first is generic
 * with optional substring matching, the second is untyped and ignores spaces.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace AppFrameWork
{
    public static class EnumHelper
    {
        public static string GetEnumDescription(this Enum value)
        {
            // GetField looks the member up by its name, so a value that matches no named member
            // (such as a combined flags value) gets no field, and the next line would fail.
            // ToString may give an alias (another name for the same value), so the described
            // member with that value is looked up first.
            System.Reflection.FieldInfo fieldInfo = value.GetType().GetFields().FirstOrDefault(f => f.IsStatic && f.GetValue(null).Equals(value) && f.IsDefined(typeof(DescriptionAttribute), false)) ?? value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // A member without a Description attribute yields an empty string, not its name.
            if ((attributes != null) && (attributes.Length > 0)) return attributes[0].Description;
            return "";
        }

        public static T GetEnumFromDescription<T>(this string description, bool containsCheck = false)
        {
            var _type = typeof(T);
            if (_type.IsEnum)
            foreach (System.Reflection.FieldInfo fi in _type.GetFields())
            {
                DescriptionAttribute attribute = Attribute.GetCustomAttribute(fi,
                    typeof(DescriptionAttribute)) as DescriptionAttribute;

                // A member with a description is matched only by that text, never by its name;
                // members without one are matched by name. Comparison ignores case, and with
                // containsCheck the first field whose text contains the input wins, so "volt"
                // could match "DC Voltage".
                if (attribute != null)
                {
                    if (attribute.Description.ToUpper() == description.ToUpper())
                        return (T)fi.GetValue(null);
                    else if (containsCheck)
                    {
                        if (attribute.Description.ToUpper().Contains(description.ToUpper()))
                            return (T)fi.GetValue(null);
                    }
                }
                else
                {
                    if (fi.Name.ToUpper() == description.ToUpper()) return (T)fi.GetValue(null);
                    else if (containsCheck)
                    {
                        if (fi.Name.ToUpper().Contains(description.ToUpper()))
                            return (T)fi.GetValue(null);
                    }
                }


            }
            var Message = String.Format("Invaid Enum descriptio {0} for enum type {1}", description, _type);
            // A miss, or a T that is not an enum, throws when a debugger is attached. Otherwise it
            // is logged and default(T) is returned, which for an enum is the value 0.
            if (System.Diagnostics.Debugger.IsAttached)
                throw new Exception(Message);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Critical Error ::" + Message, DebLogIdentifier.NONE);
            return default(T);
        }

        public static object GetEnumForDescription(string description, Type t)
        {
            var _type = t;
            if (_type.IsEnum)
            foreach (System.Reflection.FieldInfo fi in _type.GetFields())
            {
                DescriptionAttribute attribute = Attribute.GetCustomAttribute(fi,
                    typeof(DescriptionAttribute)) as DescriptionAttribute;

                if (attribute != null)
                {
                    // Spaces are removed from both sides and case is ignored for descriptions, so
                    // "Sample Rate" matches "samplerate". Names are compared with spaces removed
                    // but case kept, and a miss returns null.
                    if (attribute.Description.Replace(" ", "").ToLower() == description.Replace(" ", "").ToLower()) return fi.GetValue(null);
                }
                else
                {
                    if (fi.Name.Replace(" ", "") == description.Replace(" ", "")) return fi.GetValue(null);
                }
            }
            return null;
        }
    }
}
