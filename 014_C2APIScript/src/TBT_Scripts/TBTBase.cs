/*
 * Abstract base for TBT test scripts that holds defaults the subclasses share. These are the VBUS
 * current and voltage, controller indexes 0 and 1, and the tester-capability flag. Each subclass
 * must run its test and return a PDTestResult.
 */
using SelvaDex;
using C2APIScript.Helpers;
using IxneRio;
using NorveVo;
using BeltaRex;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule;
using AppFrameWork;

namespace C2APIScript.TBT_Scripts
{
    internal abstract class TBTBase
    {
        internal Dictionary<int, string> IpAddressCollec;
        internal double VbusCurr = 3.0;
        internal double VbusVolt = 5;
        internal byte ControllerOneIndex = 0;
        internal byte ControllerTwoIndex = 1;

        internal bool IsTesterCapability = false;
        internal TBTBase()
        {
            // Created empty here, so subclasses can add entries by key without a null check.
            IpAddressCollec = new Dictionary<int, string>();
        }

        internal abstract PDTestResult RunTest();
    }
}
