/*
 * Base ITestImpl with an Arguments property and a virtual RunTest that returns true, so subclasses
 * can override RunTest.
 */
using System;
using AppFramworkComponents.ControlObjects;
using AppFramworkComponents.TestEquipmentObj;
using AppFrameWork;
using AppFramworkComponents.TestImplementation;
using AppFramworkComponents.TestConditionsObj;

namespace AppFramworkComponents.TestImplementation
{
    public class TestWrapper : ITestImpl
    {
        public String Arguments { get; set; }
        public virtual bool RunTest()
        {
            return true;
        }
    }
}
