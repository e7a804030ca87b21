using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppFrameWork
{
    /// <summary>
    /// One application setting known by its PropertyItem: its type, current value and default.
    /// </summary>
    public class Property
    {
        public PropertyItem Id { get; private set; }
        public Type Type { get; private set; }
        public object Value { get; set; }
        public object DefaultValue { get; private set; }

        public Property(PropertyItem id, Type type, object value, object defaultValue)
        {
            Id = id;
            Type = type;
            Value = value;
            DefaultValue = defaultValue;
        }
    }

    /// <summary>
    /// The application's property store: settings registered by PropertyItem (saved to and loaded
    /// from AppProperty.json in the AppData folder) and named control properties (AppProperty).
    /// </summary>
    public class PropertyBag
    {
        private readonly string m_FilePath;
        private readonly Dictionary<PropertyItem, Property> m_Properties = new Dictionary<PropertyItem, Property>();
        private readonly Dictionary<string, AppProperty> m_AppProperties = new Dictionary<string, AppProperty>();
        private readonly object m_Lock = new object();

        public PropertyBag(string folder)
        {
            m_FilePath = Path.Combine(folder ?? "", "AppProperty.json");
        }

        public void AddProperty(Property property)
        {
            lock (m_Lock)
                m_Properties[property.Id] = property;
        }

        public void AddProperty(string name, AppProperty property)
        {
            lock (m_Lock)
                m_AppProperties[name] = property;
        }

        /// <summary>
        /// Value of a registered property, or null when it was never registered.
        /// </summary>
        public dynamic GetPropertyValue(PropertyItem id)
        {
            lock (m_Lock)
                return m_Properties.TryGetValue(id, out Property p) ? p.Value : null;
        }

        /// <summary>
        /// Sets the value; a property not registered yet is added with the value's type.
        /// </summary>
        public bool UpdateProperty(PropertyItem id, object value)
        {
            lock (m_Lock)
            {
                if (m_Properties.TryGetValue(id, out Property p))
                    p.Value = value;
                else
                    m_Properties[id] = new Property(id, value?.GetType() ?? typeof(object), value, null);
            }
            return true;
        }

        /// <summary>
        /// Text value of a named property (control property first, then a PropertyItem of that
        /// name); "" when there is none.
        /// </summary>
        public string GetValue(string name)
        {
            lock (m_Lock)
            {
                if (m_AppProperties.TryGetValue(name ?? "", out AppProperty ap))
                    return ap.GetValue();
                if (Enum.TryParse(name, out PropertyItem id) && m_Properties.TryGetValue(id, out Property p) && p.Value != null)
                    return p.Value.ToString();
            }
            return "";
        }

        public bool IsExists(string name)
        {
            lock (m_Lock)
                return m_AppProperties.ContainsKey(name ?? "") ||
                    (Enum.TryParse(name, out PropertyItem id) && m_Properties.ContainsKey(id));
        }

        public void RemoveProperty(string name)
        {
            lock (m_Lock)
                m_AppProperties.Remove(name ?? "");
        }

        /// <summary>
        /// Writes every registered PropertyItem value to AppProperty.json.
        /// </summary>
        public void SavePropertyFile()
        {
            JObject root = new JObject();
            lock (m_Lock)
            {
                foreach (Property p in m_Properties.Values)
                    root[p.Id.DeclaredName()] = p.Value == null ? JValue.CreateNull() : JToken.FromObject(p.Value);
            }
            File.WriteAllText(m_FilePath, root.ToString(Formatting.Indented));
        }

        /// <summary>
        /// Reads AppProperty.json (when present) into the registered properties, each converted to
        /// its registered type. Entries that no longer convert keep their current value.
        /// </summary>
        public void _LoadProperyFile()
        {
            if (!File.Exists(m_FilePath))
                return;
            JObject root = JObject.Parse(File.ReadAllText(m_FilePath));
            lock (m_Lock)
            {
                foreach (KeyValuePair<string, JToken> kv in root)
                {
                    if (!Enum.TryParse(kv.Key, out PropertyItem id))
                        continue;
                    try
                    {
                        if (m_Properties.TryGetValue(id, out Property p))
                            p.Value = kv.Value.Type == JTokenType.Null ? null : kv.Value.ToObject(p.Type);
                        else
                            m_Properties[id] = new Property(id, typeof(object), kv.Value.ToObject<object>(), null);
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost?.WriteToDebugLogger(DebugModeType.DEBUG, "PropertyBag : _LoadProperyFile() " + kv.Key + " -> " + ex.Message, DebLogIdentifier.NONE);
                    }
                }
            }
        }
    }
}
