/*
 * Holds one named setting as a string together with its type, optional minimum and maximum bounds,
 * a format string, a default and an attached object, and checks candidate values against that
 * type. Every constructor goes through Initialize, which throws ArgumentOutOfRangeException when
 * validation is on and the starting value fails ValidateValue. Later changes go either through the
 * Value setter, which silently ignores a rejected value, or through Update, which throws.
 * ValidateValue parses the text by type and applies a bound only when that bound itself parses, so
 * the "NA" bounds used by the shorter constructors mean no limit.
 */
namespace AppFrameWork
{
    using System;
    using System.IO;


    /// <summary>
    /// <para>
    /// This class should be used for adding properties to the application. 
    /// Please do not use any additional dependancies while using this class.
    /// </para> 
    /// </summary>
    public class AppProperty
    {
        /// <summary>
        /// The m_ default
        /// </summary>
        private string m_Default;

        /// <summary>
        /// The m_ format string
        /// </summary>
        private string m_FormatString;

        /// <summary>
        /// The m_ max
        /// </summary>
        private string m_Max;

        /// <summary>
        /// The m_ min
        /// </summary>
        private string m_Min;

        /// <summary>
        /// The m_ name
        /// </summary>
        private string m_Name;

        /// <summary>
        /// The m_ property object
        /// </summary>
        private object m_PropertyObject;

        /// <summary>
        /// The m_ type
        /// </summary>
        private PropertyType m_Type;

        /// <summary>
        /// The m_ validate
        /// </summary>
        private bool m_Validate;

        /// <summary>
        /// The m_ value
        /// </summary>
        private string m_Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppProperty"/> class.
        /// </summary>
        public AppProperty()
        {
            // With a string type and validation off, the "NA" value is accepted without any check.
            Initialize("NA", "NA", PropertyType.STRING, false, "NA", "NA", "");
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AppProperty"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="type">The type.</param>
        /// <param name="validationReq">if set to <c>true</c> [validation req].</param>
        public AppProperty(string name, string value, PropertyType type, bool validationReq)
        {
            Initialize(name, value, type, validationReq, "NA", "NA", "");
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AppProperty"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="type">The type.</param>
        /// <param name="validationReq">if set to <c>true</c> [validation req].</param>
        /// <param name="obj">The obj.</param>
        public AppProperty(string name, string value, PropertyType type, bool validationReq, object obj)
        {
            Initialize(name, value, type, validationReq, "NA", "NA", "");
            // The object is attached after Initialize and is never validated.
            m_PropertyObject = obj;

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="AppProperty"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="type">The type.</param>
        /// <param name="validationReq">if set to <c>true</c> [validation req].</param>
        /// <param name="minValue">The min value.</param>
        /// <param name="maxValue">The max value.</param>
        /// <param name="formatString">The format string.</param>
        public AppProperty(string name, string value, PropertyType type, bool validationReq,
                            string minValue, string maxValue, string formatString)
        {
            // The minimum and maximum are kept as strings and are parsed for each check according
            // to the property type.
            Initialize(name, value, type, validationReq, minValue, maxValue, formatString);
            m_FormatString = formatString;

        }

        // Get set for Default  value as String// 
        /// <summary>
        /// Gets or sets the default.
        /// </summary>
        /// <value>The default.</value>
        public string Default
        {
            get { return m_Default; }
            set { m_Default = value; }
        }
        // Get set for format string to use while convert into other data type// 
        /// <summary>
        /// Gets or sets the format string.
        /// </summary>
        /// <value>The format string.</value>
        public string FormatString
        {
            get { return m_FormatString; }
            set { m_FormatString = value; }
        }

        /// <summary>
        /// Maximum Value Possible only used when validation secified for the respective variable. 
        /// Maximum value allowable for this parameter. 
        /// Returns string if casting valid else NA is returned. 
        /// </summary>
        public string Max
        {
            get { return m_Max; }
            set { m_Max = value; }
        }

        // Get or set for minimum value of the given parameter//  
        /// <summary>
        /// Gets or sets the min.
        /// </summary>
        /// <value>The min.</value>
        public string Min
        {
            get { return m_Min; }
            set { m_Min = value; }
        }

        // Get or set Name wof the given parameter//
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        // Get or sets the reference pointer to the given object(if any) for the given parameters//  
        /// <summary>
        /// Gets or sets the property object.
        /// </summary>
        /// <value>The property object.</value>
        public object PropertyObject
        {
            get { return m_PropertyObject; }
            set { m_PropertyObject = value; }
        }

        // Get or set type of the given parameter//  
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public PropertyType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Validation criteria    
        /// </summary>
        public bool Validate
        {
            get { return m_Validate; }
            set { m_Validate = value; }
        }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // A rejected value is dropped silently and the previous value is kept; with
                // validation off any value is stored.
                var validated = ValidateValue(value);
                if (validated == true)
                {
                    m_Value = value;
                }
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string GetValue()
        {
            return m_Value;
        }

        /// <summary>
        /// Initializes the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="type">The type.</param>
        /// <param name="validationReq">if set to <c>true</c> [validation req].</param>
        /// <param name="minValue">The min value.</param>
        /// <param name="maxValue">The max value.</param>
        /// <param name="formatString">The format string.</param>
        public void Initialize(
            string name,//Name for the parameter which is given Value
            string value,// string value
            PropertyType type,// type of variable

            bool validationReq, // Validation required or not
            string minValue, // Mimum value of the parameter
            string maxValue, // Maximum value for the parameter
            string formatString // Format string if needed while converting into the object
            )
        {
            // These fields must be set before validation, because ValidateValue reads the type,
            // the validation flag and the bounds from them.
            m_Name = name;
            m_Value = value;
            m_Type = type;
            m_Validate = validationReq;
            m_Min = minValue;
            m_Max = maxValue;

            if (validationReq)
            {
                // For example, INT with minimum "1" and maximum "10" accepts "5" but throws for
                // "11" or "abc".
                bool converted = ValidateValue(m_Value);
                if (converted == false)
                {
                    throw new ArgumentOutOfRangeException(string.Format("Parameter name: {0}, Value : {1}, Min value: {2}, max Value: {3}"
                        , name, value, minValue, maxValue));

                }
            }
            m_FormatString = formatString;
            // Each call to Initialize, including a repeat call on an existing instance, resets the
            // default to empty.
            m_Default = "";
        }

        /// <summary>
        /// Updates the specified val.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public bool Update(string val)
        {
            if (m_Validate)
            {
                if (!ValidateValue(val))
                {
                    // The message shows the value currently held, not the value that was rejected.
                    throw new ArgumentOutOfRangeException(string.Format("Parameter name: {0}, Value : {1}, Min value: {2}, max Value: {3}"
                        , m_Name, m_Value, m_Min, m_Max));
                }
            }
            // With validation off any string, null included, is stored.
            m_Value = val;
            return true;
        }
        /// <summary>
        /// Validates the value.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public bool ValidateValue(string val)
        {
            var result = false;
            //return true if validation is not required
            if (m_Validate == false)
            {
                // With validation off every value passes and the bounds are ignored.
                return true;
            }
            switch (m_Type)
            {
                case PropertyType.BOOL:
                    var valBool = false;
                    // Only text that bool.TryParse accepts, such as "true" or "False", passes; no
                    // bounds apply.
                    result = bool.TryParse(val, out valBool);
                    break;
                case PropertyType.DOUBLE:
                    double valDouble;
                    // The text is parsed with the current culture, so the decimal separator
                    // depends on the machine settings.
                    result = double.TryParse(val, out valDouble);
                    if (result && m_Validate)
                    {
                        double minVal = 0.0;
                        double maxVal = 0.0;
                        // A bound that does not parse becomes NaN and is skipped, and both bounds
                        // are inclusive; with minimum "0" and maximum "1", the value 1.0 passes
                        // and 1.5 fails.
                        if (!double.TryParse(m_Min, out minVal))
                            minVal = double.NaN;
                        if (!double.TryParse(m_Max, out maxVal))
                            maxVal = double.NaN;
                        if (!double.IsNaN(minVal))
                        {
                            if (valDouble < minVal)
                                result = false;
                        }
                        if (result)
                        {
                            if (!double.IsNaN(maxVal))
                            {
                                if (valDouble > maxVal)
                                    result = false;
                            }
                        }
                    }
                    break;
                case PropertyType.FLOAT:
                    float valFloat;
                    // Works like the DOUBLE case in single precision, so values very close to a
                    // bound are compared after rounding to float.
                    result = float.TryParse(val, out valFloat);
                    if (result && m_Validate)
                    {
                        float minVal = 0.0f;
                        float maxVal = 0.0f;
                        if (!float.TryParse(m_Min, out minVal))
                            minVal = float.NaN;
                        if (!float.TryParse(m_Max, out maxVal))
                            maxVal = float.NaN;
                        if (!float.IsNaN(minVal))
                        {
                            if (valFloat < minVal)
                                result = false;
                        }
                        if (result)
                        {
                            if (!float.IsNaN(maxVal))
                            {
                                if (valFloat > maxVal)
                                    result = false;
                            }
                        }
                    }
                    break;
                case PropertyType.INT:
                    int valInt;
                    result = int.TryParse(val, out valInt);
                    if (result && m_Validate)
                    {
                        int minVal = 0;
                        int maxVal = 0;

                        // A bound is applied only if it parses as an integer, so a minimum of
                        // "2.5" is ignored. With minimum "1" and maximum "10", "10" passes, "11"
                        // fails and "3.0" already fails the integer parse.
                        if (int.TryParse(m_Min, out minVal))
                        {
                            if (valInt < minVal)
                                result = false;
                        }
                        if (result)
                        {
                            if (int.TryParse(m_Max, out maxVal))
                            {
                                if (valInt > maxVal)
                                    result = false;
                            }
                        }
                    }
                    break;
                case PropertyType.DIRECTORY_PATH:
                    try
                    {
                        // The directory must exist at the time of the check, and any exception
                        // counts as invalid.
                        result = Directory.Exists(val);
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                    break;
                case PropertyType.FILE_PATH:
                    try
                    {
                        // The file must exist at the time of the check, and any exception counts
                        // as invalid.
                        result = File.Exists(val);
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                    break;
                default:
                    // STRING and any other type are accepted unchanged.
                    result = true;
                    break;
            }
            return result;
        }
    }
}
