/*
 * Event data carrying one PDTesterConnectionStatus value, set once by the constructor and
 * afterwards exposed only through a read-only property.
 */
using System;

namespace BeltaRex
{
    public class ConnenctionStatusEventArg : EventArgs
    {
        //accessor
        PDTesterConnectionStatus m_ConnectionStatus;
        public PDTesterConnectionStatus ConnectionStatus { get { return m_ConnectionStatus; } }

        public ConnenctionStatusEventArg(PDTesterConnectionStatus connectionStatus)
        {
            m_ConnectionStatus =  connectionStatus;
        }
    }
}
