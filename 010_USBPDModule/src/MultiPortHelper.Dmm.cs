/*
 * Builds per-port lists of Thunderbolt measurement rows from the source PDOs held in ModuleHelper.
 * It reads two DMMs, writes their voltages into those rows, and copies per-port results into
 * transfer and UI objects. The two grid builders clear and refill shared lists, either the normal
 * pair or the CC-line-flip pair, and number rows so that UpdateDMM_To_Tbt_1 and UpdateDMM_To_Tbt_2
 * can later find a row by index, port and flip flag. Each DMM needs InitializeDMM_n and then
 * OpenDMMConnection_n before a read can return a real value. DMM 1's update fills VBUS fields and
 * DMM 2's update fills VCONN fields. GetCurrentPDOData and SendPDODetailsToUI copy values into the
 * port A or port B slots chosen by isPortB.
 */
using AppFrameWork;
using SelvaDex;
using MigraDocCore.DocumentObjectModel.Tables;
using System;
using System.Linq;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    public partial class MultiPortHelper
    {
        #region "TBT Ver1.3 Methods"
        /// <summary>
        /// TBT This method updates grid row length and values,value,grid row indx,fixed load values as per code
        /// </summary>
        public void UpdatePDOstoGrid_Noload_Full_Loadversion()
        {
            try
            {
                // Both lists are cleared first, so each call rebuilds them from scratch. If an
                // exception stops the build part way, the rows added before it stay in the lists
                // and the exception is only logged.
                ModuleHelper.objportAdatalst.Clear();
                ModuleHelper.objportBdatalst.Clear();
                // Every no-load row passes noloadcurrent (0) as its last constructor argument and
                // 0 as its current, since Current * 0 is 0. Loaded rows pass 0.3 as the last
                // argument instead.
                double noloadcurrent = 0;
                // Nothing is built unless port A has at least one PDO, even in the Typecd path,
                // which also handles port B PDOs. With port A empty, both lists stay empty.
                if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                {
                    // One counter numbers rows across both lists, so port A and port B indexes
                    // interleave. For example, in the two-port AC path A holds rows 0, 2, 4 and B
                    // holds 1, 3, 5. These indexes are what the DMM update methods pass on to find
                    // a row.
                    int rowindx = 0; //PD specific
                    if (ModuleHelper.TbtDevicetyp == TBTDeviceType.TypeAC)
                    {
                        // Single-port AC: each port A PDO with a positive voltage yields a no-load
                        // row and then a loaded row at its own PDO current. Example with PDO
                        // voltages 5, 0 and 9: the 0 V PDO is skipped, 5 V gets rows 0 and 1, and
                        // 9 V gets rows 2 and 3.
                        if (ModuleHelper.TbtPortNo == PortCount.Portcnt1)
                        {
                            //Adding 2 rows for enhanced CC linecable setup.
                            for (int indx = 0; indx < ModuleHelper.SourcePDOs_PortA.Count; indx++)
                            {
                                //Added for CC linecable flip logic
                                if (ModuleHelper.SourcePDOs_PortA[indx].Voltage <= 0)
                                    continue;

                                // No-load row for this PDO. It takes the current counter value
                                // before the paired loaded row takes the next one.
                                ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[indx].PsIndex, ModuleHelper.SourcePDOs_PortA[indx].Voltage, (ModuleHelper.SourcePDOs_PortA[indx].Current * 0), rowindx, noloadcurrent));
                                rowindx++;
                                ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[indx].PsIndex, ModuleHelper.SourcePDOs_PortA[indx].Voltage, ModuleHelper.SourcePDOs_PortA[indx].Current, rowindx, 0.3));
                                rowindx++;
                            }
                        }
                        else if (ModuleHelper.TbtPortNo >= PortCount.Portcnt2)
                        {
                            //Adding 4 rows for enhanced CC linecable setup.
                            if (ModuleHelper.SourcePDOs_PortA.Count() > 0 && ModuleHelper.SourcePDOs_PortB.Count() > 0)
                            {
                                // AC with two or more ports uses only the first PDO of each port,
                                // and adds nothing unless both ports have one. Row order is A
                                // no-load (0), B no-load (1), then two rounds of loaded rows: A
                                // (2), B (3), A (4), B (5).
                                ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, (ModuleHelper.SourcePDOs_PortA[0].Current * 0), rowindx, noloadcurrent));
                                rowindx++;
                                ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, (ModuleHelper.SourcePDOs_PortB[0].Current * 0), rowindx, noloadcurrent));
                                rowindx++;
                                // Loaded current rule: a PDO current of 3 or more is used as it
                                // is. Below 3, a fixed 0.9 is used for TBT2 and 1.5 for any other
                                // TBT_Version. Example: 2 A on a non-TBT2 version gives 1.5, while
                                // 3 A gives 3.
                                if (ModuleHelper.SourcePDOs_PortA[0].Current >= 3)
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, ModuleHelper.SourcePDOs_PortA[0].Current, rowindx, 0.3));
                                else
                                {
                                    if (ModuleHelper.TBT_Version == TBT_TYPE.TBT2)
                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, 0.9, rowindx, 0.3));
                                    else
                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, 1.5, rowindx, 0.3));
                                }
                                rowindx++;
                                // Same current rule for port B's first PDO, giving row 3.
                                if (ModuleHelper.SourcePDOs_PortB[0].Current >= 3)
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, ModuleHelper.SourcePDOs_PortB[0].Current, rowindx, 0.3));
                                else
                                {
                                    if (ModuleHelper.TBT_Version == TBT_TYPE.TBT2)
                                        ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, 0.9, rowindx, 0.3));
                                    else
                                        ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, 1.5, rowindx, 0.3));
                                }
                                rowindx++;
                                // Second loaded row for port A at row 4, built with the same
                                // values as row 2.
                                if (ModuleHelper.SourcePDOs_PortA[0].Current >= 3)
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, ModuleHelper.SourcePDOs_PortA[0].Current, rowindx, 0.3));
                                else
                                {
                                    if (ModuleHelper.TBT_Version == TBT_TYPE.TBT2)
                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, 0.9, rowindx, 0.3));
                                    else
                                        ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, 1.5, rowindx, 0.3));
                                }
                                rowindx++;
                                // Second loaded row for port B at row 5, built with the same
                                // values as row 3.
                                if (ModuleHelper.SourcePDOs_PortB[0].Current >= 3)
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, ModuleHelper.SourcePDOs_PortB[0].Current, rowindx, 0.3));
                                else
                                {
                                    if (ModuleHelper.TBT_Version == TBT_TYPE.TBT2)
                                        ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, 0.9, rowindx, 0.3));
                                    else
                                        ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, 1.5, rowindx, 0.3));
                                }
                                rowindx++;

                            }
                        }

                    }
                    else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Typecd)
                    {
                        // Typecd walks every port A PDO, skipping LoadOnly supply types and
                        // non-positive voltages. The rows depend on port B. An empty B gives two
                        // rows per A PDO (no-load, then loaded). A non-empty B with two or more
                        // ports gives four rows pairing the A PDO with B[0]. A non-empty B with
                        // fewer ports adds nothing for that PDO.
                        for (int indx = 0; indx < ModuleHelper.SourcePDOs_PortA.Count; indx++)
                        {
                            if (ModuleHelper.SourcePDOs_PortA[indx].supplytype != PowerSupplyType.LoadOnly && ModuleHelper.SourcePDOs_PortA[indx].Voltage > 0)
                            {
                                if (ModuleHelper.SourcePDOs_PortB.Count <= 0)
                                {
                                    // First half of the port-A-only pair, the no-load row. Its
                                    // loaded partner is added by the check below.
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[indx].PsIndex, ModuleHelper.SourcePDOs_PortA[indx].Voltage,
                                        (ModuleHelper.SourcePDOs_PortA[indx].Current * 0),
                                                    rowindx, noloadcurrent));
                                    rowindx++;
                                }
                                else if (ModuleHelper.SourcePDOs_PortB.Count > 0 && ModuleHelper.TbtPortNo >= PortCount.Portcnt2)  //PD specific TBT3
                                {
                                    // Four rows per A PDO: A no-load, B[0] no-load, A loaded, B[0]
                                    // loaded. Loaded rows use each PDO's own current, without the
                                    // 3 A rule of the AC path. Example: A PDOs at 5 V and 9 V with
                                    // one B PDO give A rows 0, 2, 4, 6 and B rows 1, 3, 5, 7, with
                                    // B[0] repeated in both groups.
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[indx].PsIndex, ModuleHelper.SourcePDOs_PortA[indx].Voltage,
                                        (ModuleHelper.SourcePDOs_PortA[indx].Current * 0), rowindx, noloadcurrent));
                                    rowindx++;
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage,
                                        (ModuleHelper.SourcePDOs_PortB[0].Current * 0), rowindx,
                                        noloadcurrent));
                                    rowindx++;
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[indx].PsIndex, ModuleHelper.SourcePDOs_PortA[indx].Voltage,
                                        ModuleHelper.SourcePDOs_PortA[indx].Current, rowindx, 0.3));
                                    rowindx++;
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[0].Current, rowindx, 0.3));
                                    rowindx++;
                                }

                                // Port B's count does not change inside this loop, so this test
                                // matches the one above. It completes the no-load/loaded pair for
                                // the same PDO.
                                if (ModuleHelper.SourcePDOs_PortB.Count <= 0)
                                {
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[indx].PsIndex, ModuleHelper.SourcePDOs_PortA[indx].Voltage,
                                        ModuleHelper.SourcePDOs_PortA[indx].Current, rowindx, 0.3));
                                    rowindx++;
                                }
                            }
                        }

                        // Starts at index 1 because B[0] was already paired with every A PDO in
                        // the loop above. Unlike port A, only LoadOnly is skipped here and there
                        // is no voltage test.
                        for (int indx = 1; indx < ModuleHelper.SourcePDOs_PortB.Count; indx++)
                        {
                            if (ModuleHelper.SourcePDOs_PortB[indx].supplytype != PowerSupplyType.LoadOnly)
                            {
                                if (ModuleHelper.SourcePDOs_PortA.Count <= 0)
                                {
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[indx].PsIndex, ModuleHelper.SourcePDOs_PortB[indx].Voltage,
                                        (ModuleHelper.SourcePDOs_PortB[indx].Current *0),
                                        rowindx, noloadcurrent));
                                    rowindx++;
                                }
                                else if (ModuleHelper.SourcePDOs_PortA.Count > 0 && ModuleHelper.TbtPortNo >= PortCount.Portcnt2)  //PD specific TBT3
                                {
                                    // Each further B PDO is paired with A[0] in the same four-row
                                    // pattern, continuing the shared counter. Example: if A rows 0
                                    // to 3 were used with B[0], then B[1] adds A[0] at rows 4 and
                                    // 6 and B[1] at rows 5 and 7.
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage,
                                                        (ModuleHelper.SourcePDOs_PortA[0].Current * 0), rowindx, noloadcurrent));
                                    rowindx++;
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[indx].PsIndex, ModuleHelper.SourcePDOs_PortB[indx].Voltage,
                                        (ModuleHelper.SourcePDOs_PortB[indx].Current * 0), rowindx, noloadcurrent));

                                    rowindx++;
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage,
                                                        ModuleHelper.SourcePDOs_PortA[0].Current, rowindx, 0.3));
                                    rowindx++;
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[indx].PsIndex, ModuleHelper.SourcePDOs_PortB[indx].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[indx].Current, rowindx, 0.3));
                                    rowindx++;
                                }
                                if (ModuleHelper.SourcePDOs_PortA.Count <= 0)
                                {
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[indx].PsIndex, ModuleHelper.SourcePDOs_PortB[indx].Voltage,
                                        ModuleHelper.SourcePDOs_PortB[indx].Current, rowindx, 0.3));
                                    rowindx++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged and not rethrown, so callers carry on with whatever rows
                // were added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> UpdatePDOstoGrid()" + Ex.ToString(), DebLogIdentifier.Tracker);
            }
        }
        /// <summary>
        /// TBT Measurements are flipping with CC1 and CC2 pins for maintaining Connector A and B.
        /// </summary>
        public void UpdatePDOsToGridCClineFlip()
        {
            try
            {
                // Fills the separate flip lists. Unlike the method above, only the first PDO of
                // each port is used, and each path restarts numbering at row 0.
                ModuleHelper.objportAdatalst_CClineFlip.Clear();
                ModuleHelper.objportBdatalst_CClineFlip.Clear();

                double noloadcurrent = 0;
                // Typecd needs at least one port A PDO. There is no voltage or supply-type test in
                // this method.
                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Typecd)
                {
                    if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                    {
                        int rowindx = 0; //TBT4 Measurement
                        // Port A alone gives row 0 (no-load) and row 1 (loaded at A[0]'s own
                        // current).
                        if (ModuleHelper.SourcePDOs_PortB.Count <= 0)
                        {
                            ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, (ModuleHelper.SourcePDOs_PortA[0].Current * 0), rowindx,
                                noloadcurrent));
                            rowindx++;
                            ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, ModuleHelper.SourcePDOs_PortA[0].Current, rowindx, 0.3));
                            rowindx++;
                        }
                        else
                        {
                            // Both ports give A no-load 0, B no-load 1, A loaded 2 and B loaded 3.
                            // Loaded rows use each PDO's own current.
                            ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, (ModuleHelper.SourcePDOs_PortA[0].Current * 0), rowindx, noloadcurrent));
                            rowindx++;
                            ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, (ModuleHelper.SourcePDOs_PortB[0].Current * 0), rowindx, noloadcurrent));
                            rowindx++;
                            ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, ModuleHelper.SourcePDOs_PortA[0].Current, rowindx, 0.3));
                            rowindx++;
                            ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, ModuleHelper.SourcePDOs_PortB[0].Current, rowindx, 0.3));
                            rowindx++;
                        }
                    }


                }
                else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.TypeAC)
                {
                    int rowindx = 0; //TBT4 Measurement
                    // AC with two or more ports needs a PDO on both ports. It adds four rows with
                    // the 3 A rule, without the repeated loaded round of the non-flip list.
                    if (ModuleHelper.TbtPortNo >= PortCount.Portcnt2)
                    {
                        if (ModuleHelper.SourcePDOs_PortA.Count > 0 && ModuleHelper.SourcePDOs_PortB.Count > 0)
                        {
                            ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, (ModuleHelper.SourcePDOs_PortA[0].Current * 0), rowindx, noloadcurrent));
                            rowindx++;
                            ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, (ModuleHelper.SourcePDOs_PortB[0].Current * 0), rowindx, noloadcurrent));
                            rowindx++;

                            if (ModuleHelper.SourcePDOs_PortA[0].Current >= 3)
                                ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, ModuleHelper.SourcePDOs_PortA[0].Current, rowindx, 0.3));
                            else
                            {

                                // Same choice as the non-flip path with the test reversed: below 3
                                // A, a non-TBT2 version gets 1.5 and TBT2 gets 0.9.
                                if (ModuleHelper.TBT_Version != TBT_TYPE.TBT2)
                                    ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, 1.5, rowindx, 0.3));
                                else
                                    ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, 0.9, rowindx, 0.3));
                            }
                            rowindx++;
                            if (ModuleHelper.SourcePDOs_PortB[0].Current >= 3)
                                ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, ModuleHelper.SourcePDOs_PortB[0].Current, rowindx, 0.3));
                            else
                            {
                                if (ModuleHelper.TBT_Version != TBT_TYPE.TBT2)
                                    ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, 1.5, rowindx, 0.3));
                                else
                                    ModuleHelper.objportBdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[0].PsIndex, ModuleHelper.SourcePDOs_PortB[0].Voltage, 0.9, rowindx, 0.3));
                            }
                            rowindx++;
                        }
                    }
                    else if (ModuleHelper.TbtPortNo == PortCount.Portcnt1)
                    {
                        // Single-port AC gives two rows from A[0]. A TbtPortNo matching neither
                        // branch adds no rows.
                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                        {
                            ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, (ModuleHelper.SourcePDOs_PortA[0].Current * 0), rowindx, noloadcurrent));
                            rowindx++;
                            ModuleHelper.objportAdatalst_CClineFlip.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[0].PsIndex, ModuleHelper.SourcePDOs_PortA[0].Voltage, ModuleHelper.SourcePDOs_PortA[0].Current, rowindx, 0.3));
                            rowindx++;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Logged and swallowed like the other builder, leaving any rows added so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> UpdatePDOsToGridCClineFlip()" + Ex.ToString(), DebLogIdentifier.Tracker);
            }
        }

        /// <summary>
        /// Returns the first DMM's voltage. It returns 0 when the instance was never created or the
        /// read throws, so a 0 alone cannot tell a real 0 V reading from a failure; only the log
        /// shows which.
        /// </summary>
        public double ReadVolt_Cur_Frm_DMM_1()
        {
            double dmmVolt = 0;
            try
            {

                if (dmmCmd_1 != null)
                {
                    dmmVolt = dmmCmd_1.GetVoltage();
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ReadVolt_Cur_Frm_DMM : DMMCommand instance not created", DebLogIdentifier.Tracker);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exp.ToString(), DebLogIdentifier.Tracker);
            }
            return dmmVolt;

        }

        /// <summary>
        /// Needs InitializeDMM_1 to have run first; otherwise it only logs. There is no try/catch
        /// here, so an exception from Open reaches the caller.
        /// </summary>
        public void OpenDMMConnection_1(string dmmAddress)
        {
            if (dmmCmd_1 != null)
            {
                dmmCmd_1.Open(dmmAddress);
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "OpenDMMConnection : DMMCommand instance not created", DebLogIdentifier.Tracker);
            }
        }

        /// <summary>
        /// Same null check as the open call. An exception from Close is not caught here.
        /// </summary>
        public void CloseDMMConnection_1()
        {
            if (dmmCmd_1 != null)
                dmmCmd_1.Close();
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CloseDMMConnection : DMMCommand instance not created", DebLogIdentifier.Tracker);
        }

        /// <summary>
        /// Assigns a new DMMCommand on each call, replacing any earlier instance held in dmmCmd_1.
        /// It must run before the open, read and close methods for DMM 1 do anything.
        /// </summary>
        public void InitializeDMM_1()
        {
            dmmCmd_1 = new DMMCommand();
        }

        /// <param name="portNo"> 0: Port A, 1: Port B</param>
        /// <param name="measuredSrc"> C1 or C2, not applicable for 2B</param>
        public void UpdateDMM_To_Tbt_1(double volt, int rowIndex, int portNo, bool ccLindFlip = false, string measuredSrc = "C2")
        {
            try
            {
                // Looks up a row through GetVbuswithInd using the index the grid builders
                // assigned, the port number and the flip flag. A null result is only logged.
                var measurementsUpdate = GetVbuswithInd(rowIndex, portNo, ccLindFlip);
                if (measurementsUpdate != null)
                {
                    measurementsUpdate.DMM_VBUS_Voltage = volt;
                    measurementsUpdate.MeasuredSource = measuredSrc; // C2 or C1 for 3B
                    // Stored as an absolute difference. A DMM reading of 5.10 against a row value
                    // of 5.02 gives 0.08, and 4.95 against 5.02 gives 0.07.
                    if (volt > measurementsUpdate.dMeasure_Vbus_V)
                        measurementsUpdate.Diff_VBUS_Voltage = volt - measurementsUpdate.dMeasure_Vbus_V;
                    else
                        measurementsUpdate.Diff_VBUS_Voltage = measurementsUpdate.dMeasure_Vbus_V - volt;
                    // Written at Error level even though it records ordinary measured values.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, rowIndex + ":LSADC VBUS voltage " + measurementsUpdate.dMeasure_Vbus_V, DebLogIdentifier.Tracker);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "UpdateDMM_To_Tbt : TbtMeasurementsUpdate instance not created", DebLogIdentifier.Tracker);
                }
                // Runs whether or not a row was found, so every DMM reading gets logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, rowIndex + ":VBUS voltage " + volt, DebLogIdentifier.Tracker);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exp.ToString(), DebLogIdentifier.Tracker);
            }
        }

        /// <summary>
        /// Same as the DMM 1 read but uses dmmCmd_2, with the same 0 result on a missing instance
        /// or exception.
        /// </summary>
        public double ReadVolt_Cur_Frm_DMM_2()
        {
            double dmmVolt = 0;
            try
            {
                if (dmmCmd_2 != null)
                {
                    dmmVolt = dmmCmd_2.GetVoltage();
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ReadVolt_Cur_Frm_DMM : DMMCommand instance not created", DebLogIdentifier.Tracker);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exp.ToString(), DebLogIdentifier.Tracker);
            }
            return dmmVolt;

        }

        /// <summary>
        /// Needs InitializeDMM_2 first. Exceptions from Open are not caught here.
        /// </summary>
        public void OpenDMMConnection_2(string dmmAddress)
        {
            if (dmmCmd_2 != null)
            {
                dmmCmd_2.Open(dmmAddress);
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "OpenDMMConnection : DMMCommand instance not created", DebLogIdentifier.Tracker);
            }
        }

        /// <summary>
        /// Null-checked like the other close call. Exceptions from Close propagate.
        /// </summary>
        public void CloseDMMConnection_2()
        {
            if (dmmCmd_2 != null)
                dmmCmd_2.Close();
            else
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CloseDMMConnection : DMMCommand instance not created", DebLogIdentifier.Tracker);
        }

        /// <summary>
        /// Replaces any earlier dmmCmd_2 instance with a new one.
        /// </summary>
        public void InitializeDMM_2()
        {
            dmmCmd_2 = new DMMCommand();
        }

        /// <param name="portNo"> 0: Port A, 1: Port B</param>
        /// <param name="measuredSrc"> C1 or C2, not applicable for 2B</param>
        public void UpdateDMM_To_Tbt_2(double volt, int rowIndex, int portNo, bool ccLindFlip = false, string measuredSrc = "C2")
        {
            try
            {
                // Same row lookup as the VBUS update, but fills the VCONN fields. Both update
                // methods set MeasuredSource, so whichever runs last on a row decides its value.
                var measurementsUpdate = GetVbuswithInd(rowIndex, portNo, ccLindFlip);
                if (measurementsUpdate != null)
                {
                    measurementsUpdate.DMM_VCONN_Voltage = volt;
                    measurementsUpdate.MeasuredSource = measuredSrc; // C1 or C2 for 3B
                    // Absolute difference again: a DMM reading of 4.80 against a row value of 5.00
                    // gives 0.20.
                    if (volt > measurementsUpdate.dMeasure_VCONN_Volt)
                        measurementsUpdate.Diff_VCONN_Voltage = volt - measurementsUpdate.dMeasure_VCONN_Volt;
                    else
                        measurementsUpdate.Diff_VCONN_Voltage = measurementsUpdate.dMeasure_VCONN_Volt - volt;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, rowIndex + ":LSADC VCONN voltage " + measurementsUpdate.dMeasure_VCONN_Volt, DebLogIdentifier.Tracker);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "UpdateDMM_To_Tbt : TbtMeasurementsUpdate instance not created", DebLogIdentifier.Tracker);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, rowIndex + ":VCONN voltage " + volt, DebLogIdentifier.Tracker);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exp.ToString(), DebLogIdentifier.Tracker);
            }
        }

        /// <summary>
        /// TBT Base Code: This method helps to update Tbt data fields to respective TBTCurrentPDO Parameters.
        /// </summary>
        /// <param name="pdoIndex">Gets pdoIndex as Input</param>
        /// <param name="isPortB">Gets isPortB as Input</param>
        /// <param name="vbusVoltage">Gets vbusVoltage as Input</param>
        /// <param name="vbusLoad">Gets vbusLoad as Input</param>
        /// <param name="vconnVoltage">Gets vconnVoltage as Input</param>
        /// <param name="vconnLoad">Gets vconnLoad as Input</param>
        /// <returns>returns swapCurrentPDO</returns>
        public TBTCurrentPDO GetCurrentPDOData(int pdoIndex, bool isPortB, double vbusVoltage, double vbusLoad, double vconnVoltage, double vconnLoad)
        {
            // Created before the try, so the caller gets an object even if filling fails. Only the
            // chosen port's four fields are set and the other port's keep their defaults. For
            // example, isPortB false writes only the PortA fields.
            TBTCurrentPDO swapCurrentPDO = new TBTCurrentPDO();
            try
            {
                swapCurrentPDO.PDOIndex = pdoIndex;
                if (isPortB)
                {
                    swapCurrentPDO.PortBVBUSVoltage = vbusVoltage;
                    swapCurrentPDO.PortBVBUSLoad = vbusLoad;
                    swapCurrentPDO.PortBVCONNVoltage = vconnVoltage;
                    swapCurrentPDO.PortBVCONNLoad = vconnLoad;
                }
                else
                {
                    swapCurrentPDO.PortAVBUSVoltage = vbusVoltage;
                    swapCurrentPDO.PortAVBUSLoad = vbusLoad;
                    swapCurrentPDO.PortAVCONNVoltage = vconnVoltage;
                    swapCurrentPDO.PortAVCONNLoad = vconnLoad;
                }
            }
            catch (Exception exp)
            {
                // Logged at Info level, prefixed with this method's name via reflection.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + exp.ToString(), DebLogIdentifier.Tracker);
            }
            return swapCurrentPDO;
        }


        /// <summary>
        /// TBT Base Code: This method helps to update Measured Tbt data to CurrentPDOToSend.
        /// </summary>
        /// <param name="slNo">Gets slNo as Input</param>
        /// <param name="isPortB">Gets isPortB as Input</param>
        /// <param name="currentPDO">Gets currentPDO as Input</param>
        /// <param name="obtVBUSVoltage">Gets obtVBUSVoltage as Input</param>
        /// <param name="obtVCONNVoltage">Gets obtVCONNVoltage as Input</param>
        /// <param name="obtVBUSCurrent">Gets obtVBUSCurrent as Input</param>
        /// <param name="obtVCONNCurrent">Gets obtVCONNCurrent as Input</param>
        /// <returns>returns currentPDOToSend</returns>
        public AppFrameWork.WebAppModels.Thunderbolt.ThunderboltPowerData SendPDODetailsToUI(int slNo, bool isPortB, TBTCurrentPDO currentPDO, double obtVBUSVoltage, double obtVCONNVoltage, double obtVBUSCurrent, double obtVCONNCurrent)
        {
            // Created before the try, so an object is returned even if filling fails. A null
            // currentPDO, for example, throws at the PDOIndex read; it is logged, and IsPortB and
            // the voltages keep their defaults.
            AppFrameWork.WebAppModels.Thunderbolt.ThunderboltPowerData currentPDOToSend = new AppFrameWork.WebAppModels.Thunderbolt.ThunderboltPowerData();
            try
            {
                // The index is passed to the UI as text.
                currentPDOToSend.PDOIndex = currentPDO.PDOIndex.ToString();
                currentPDOToSend.IsPortB = isPortB;
                if (isPortB)
                {
                    // Voltages are stored as strings under the port's label-name keys.
                    // double.ToString() formats them with the current culture.
                    currentPDOToSend.VoltageValues[PortBVBUSLabelName] = obtVBUSVoltage.ToString();
                    currentPDOToSend.VoltageValues[PortBVCONNLabelName] = obtVCONNVoltage.ToString();
                }
                else
                {
                    currentPDOToSend.VoltageValues[PortAVBUSLabelName] = obtVBUSVoltage.ToString();
                    currentPDOToSend.VoltageValues[PortAVCONNLabelName] = obtVCONNVoltage.ToString();
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged at Info level with this method's name and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + exp.ToString(), DebLogIdentifier.Tracker);
            }
            return currentPDOToSend;
        }
        #endregion
    }
}
