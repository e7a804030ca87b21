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
                TBTFactory tbtFactory = new TBTFactory();
                tbtFactory.RunScript();
            }            
            catch (Exception)
            {
            }
        }
    }
}
