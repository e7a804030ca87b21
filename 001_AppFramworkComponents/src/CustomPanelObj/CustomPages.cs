/*
 * Holds named groups of SharedControlComponent objects: each CustomGUI pairs a name with its list
 * of controls, and CustomPages keeps a list of those groups.
 */
using AppFramworkComponents.ControlObjects;
using AppFramworkComponents.DebugConsole;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace AppFramworkComponents.CustomPanelObj
{
    [Serializable]
    public class CustomGUI
    {
        public string Name;
        public List<SharedControlComponent> listControls;
    }

    public class CustomPages
    {        
        /// <summary>
        /// The constructor does not assign this list, so it stays null until a caller sets it.
        /// </summary>
        public List<CustomGUI> listCustomGUI;
        public CustomPages()
        {
           
        }

     
    }
}
