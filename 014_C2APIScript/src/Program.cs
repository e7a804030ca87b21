/*
 * Entry point: sets the console title and hands control to TBTExecutionEngine, whose Execute call
 * runs the work.
 */
using AppFrameWork;
using IxneRio;
using SelvaDex;
using System;
using NorveVo;
using C2APIScript.TBT_Scripts;

namespace C2APIScript
{
    class Program
    {
       

        static void Main(string[] args)
        {
            Console.Title = "TBT Power Test";

            TBTExecutionEngine i = new TBTExecutionEngine();
            i.Execute();

        }
    }
}
