/*
 * Walks the properties of a Newtonsoft JObject, descending into each property whose value has
 * children and reading the others' values as strings. The two VIF fields are created with the
 * instance. Any exception, such as a child value that cannot be cast to JObject, ends the walk
 * silently.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.XPath;
using Microsoft.CSharp.RuntimeBinder;

namespace USB_PDModule
{
    class JsonVIF_Validation
    {
        VIFInfo ObjVIFInfo = new VIFInfo();
        VIFElement ObjVIFElemet = new VIFElement();

        public void IterateAllData(JObject JsonObject)
        {
            try
            {
                foreach (JProperty asd in JsonObject.Properties())
                {
                    string Name = asd.Name;

                    var sad = asd.Value;

                    int sadcount = sad.Count();

                    // Count() on a JToken counts its children, so primitive values, empty objects
                    // and empty arrays take the leaf branch.
                    if (sadcount > 0)
                    {
                        var sas = (JObject)sad;

                        foreach (var jProperty in sas.Properties())
                        {

                            IterateAllData((JObject)sad);

                        }
                    }
                    else
                    {
                        var Name2 = Name;

                        var _value = sad.ToString();

                    }
                }
            }
            catch
            {

            }
        }
    }
}
