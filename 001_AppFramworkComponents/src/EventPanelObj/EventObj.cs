/*
 * Plain records that bind an event name to the script it runs, kept together in one list.
 */
using System.Collections.Generic;

namespace AppFramworkComponents.EventPanelObj
{
    public class EventObj
    {
        public string strScriptName;
        public string strEventName;
        /// <summary>
        /// Any value other than "Python" makes the event handler run a visual script instead.
        /// </summary>
        public string ScriptType= "Python";
    }
    public class EventList
    {
        public List<EventObj> EventMap;
    }

}
