/*
 * Looks up bring-up procedures for a compliance test case and device type from in-memory parameter
 * tables. PDMBUDetails scans TestCaseParam entries and returns the procedure list of the first
 * Condition whose flags match. It also reports chunking, PD mode and DUT power role through out
 * parameters. PDMBUDetailsNew scans TestCaseParamNew entries and returns test conditions along
 * with a companion list of procedures. Both methods log exceptions and return whatever they have
 * built so far.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2
{
    class TCParamHelper
    {
        public static List<BringUpProcedure> PDMBUDetails(List<TestCaseParam> bUData, ComplianceTestEnum testCase, USBPDDeviceType usbpdDeviceType, out bool IschunkedSupp, out SupportedPDMode PDMode, out PortPowerRole portPwrRole,bool SOPPCap = false,bool CaptiveCab = false)
        {
            // Stays null when nothing matches, when bUData is null, or when an exception occurs.
            List<BringUpProcedure> lstBUProc = null;
            IschunkedSupp = false;
            PDMode = SupportedPDMode.PD2;
            portPwrRole = PortPowerRole.SourceOnly;
            try
            {
                if (bUData != null)
                {
                    for(int data = 0; data < bUData.Count; data++)
                    {
                        // Every entry visited overwrites the out values, not only matching
                        // entries. They therefore come from the matching entry when one is found,
                        // and otherwise from the last entry in the list. Example: entries A (PD3)
                        // and B (PD2) with no match yield PD2. A null or empty list keeps PD2,
                        // SourceOnly and false.
                        IschunkedSupp = bUData[data].IsChunkSupp;
                        PDMode = bUData[data].SpecRev;
                        portPwrRole = bUData[data].DUTPwrRole;
                        if (bUData[data].TestCases.Contains(testCase))
                        {
                            foreach (KeyValuePair<USBPDDeviceType, List<Condition>> bUProc in bUData[data].BUProc)
                            {
                                if (bUProc.Key.Equals(usbpdDeviceType))
                                {
                                    foreach (Condition tstCond in bUProc.Value)
                                    {
                                        // Both flags must equal the arguments, so with the default
                                        // arguments only a Condition with both flags false is
                                        // picked. The Condition's own Proc list is returned rather
                                        // than a copy, so changes the caller makes to it reach the
                                        // stored table.
                                        if (tstCond.CaptiveCab == CaptiveCab && tstCond.SOPPCap == SOPPCap)
                                        {
                                            lstBUProc = tstCond.Proc;
                                            return lstBUProc;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return lstBUProc;
        }
        #region For GetDesiredAMS New Model
        /// <summary>
        /// This function return the Bring Up Procedure  for PDM
        /// </summary>
        /// <param name="bUData"></param>
        /// <param name="testCase"></param>
        /// <param name="usbpdDeviceType"></param>
        /// <returns></returns>
        public static List<PDM_TestConditions> PDMBUDetailsNew(List<TestCaseParamNew> bUData, ComplianceTestEnum testCase, USBPDDeviceType usbpdDeviceType,out List<BringUpProcedure> bUProc)
        {
            // Both lists start empty, so the caller gets non-null lists even when nothing matches
            // or bUData is null.
            List<PDM_TestConditions> lstBUProc = new List<PDM_TestConditions>();
            bUProc = new List<BringUpProcedure>();
            try
            {
                if (bUData != null)
                {
                    for (int data = 0; data < bUData.Count; data++)
                    {
                        if (bUData[data].TestCase == testCase)
                        {
                            foreach(ExecutionDetails strExecutionDetails in bUData[data].TestCondition_BUDetails)
                            {
                                foreach(USBPDDeviceType listDeviceType in strExecutionDetails.DeviceTypes)
                                {
                                    if (listDeviceType == usbpdDeviceType)
                                    {
                                        // Each procedure key is added once before its conditions
                                        // and once more for every condition, while each condition
                                        // adds one entry to the returned list. Example: a
                                        // procedure with two conditions adds three procedure
                                        // entries and two conditions.
                                        foreach (KeyValuePair<BringUpProcedure, List<TestCondition>> bUProcDet in strExecutionDetails.BU_TstConditionDetails)
                                        {
                                            bUProc.Add(bUProcDet.Key);
                                            foreach(TestCondition strTestCond in bUProcDet.Value)
                                            {
                                                bUProc.Add(bUProcDet.Key);
                                                lstBUProc.Add(strTestCond.TestCond);
                                            }
                                        }
                                        // Returns after the first ExecutionDetails that lists the
                                        // device type. Any later matching entries, including those
                                        // under other test case entries, are never read.
                                        return lstBUProc;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return lstBUProc;
        }
        #endregion
    }
}
