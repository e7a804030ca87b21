/*
 * Makes sure the shared FWAppObj host exists, then hands control to TBTFactory, which serves test
 * requests from the pipe. Any exception that escapes is dropped, so Execute never throws to its
 * caller.
 */
using System;
using C2APIScript.TBT_Scripts.Script;
using C2APIScript.Helpers;
using USB_PDModule;
using AppFrameWork;

namespace C2APIScript.TBT_Scripts
{
    public class TBTExecutionEngine
    {
        public TBTExecutionEngine() { }

        public void Execute()
        {
            try
            {               
                // The factory reads the module settings (ModuleHelper) before any script starts
                // the host, and those settings are made from the host.
                if (FWAppObj.FWHost == null)
                    FWAppObj.FWHost = new Host(string.Empty, false);
                TBTFactory tbtFactory = new TBTFactory();
                tbtFactory.RunScript();
            }            
            catch (Exception)
            {
            }
        }
    }
}
