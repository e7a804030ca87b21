/*
 * Holds one row of VBUS and VCONN test data: the requested voltage and load, the measured values,
 * the products of measured voltage and current, and a verdict for each rail. Callers set the
 * requests through the main constructor or Update_Initial_Values, record readings with
 * Update_Measured_Values, then call Validate, which checks the readings against the given limits
 * and writes resultVBUSvolt and resultVCONNvolt. Validate reads dLoad and dVConn_Crnt from the
 * first step and the measured currents from the second, so calling it before readings exist yields
 * NotMeasured or verdicts on zero readings. The remaining constructors set only the row, tester
 * and port fields.
 */
using AppFrameWork;
using SelvaDex;
using System;

namespace USB_PDModule.TBT
{
    public class TbtMeasurementsUpdate
    {
        public Boolean IsMainPort = false;
        public ControllerPort Port = default(ControllerPort);
        public int PDO_ind = 0;
        public int SlNo = 0;

        public double dVBUS_volt = 0;
        public int iTablerowInd = 0;
        public int iTableclmnInd = 0;

        public int TesterIndex = 0;
        public double dLoad=0;
        public double dMeasure_Vbus_V=0;
        public double dVVCONN_volt = 0;
        public double dVConn_Crnt = 0;
        public double dMeasure_VBUS_crnt = 0;
        public double dMeasure_VCONN_Volt = 0;
        public double dMeasure_VCONN_crnt = 0;
        public TestResult resultVBUSvolt = TestResult.NA;
        public TestResult resultVCONNvolt = TestResult.NA;
        public double dSpecLimitVBUSmin = 0;
        public double dSpecLimitVBUSmax = 0;
        public double dSpecLimitVCONNmin = 0;
        public double dSpecLimitVCONNmax = 0;

        /// <summary>
        /// The main constructor replaces this host name with "C2" or "C2-EPR"; the other
        /// constructors keep it.
        /// </summary>
        public string MeasuredSource = FWAppObj.FWHost.StrApplicationName;

        public double DMM_VBUS_Voltage = 0;
        public double DMM_VCONN_Voltage = 0;
        public double Diff_VBUS_Voltage = 0;
        public double Diff_VCONN_Voltage = 0;
        public double VBus_PowerCalulation = 0;
        public double VCONN_PowerCalulation = 0;

        public uint VBUSVoltADC= 0;
        public uint VCONNVoltADC =0;
        public uint VBUSCurADC = 0;
        public uint VCONNCurADC = 0;


        /// <summary>
        /// The VCONN request defaults to 5 V at a 0.3 load, and the VCONN limits start at 4.25 to
        /// 5.5. The VBUS limits stay 0 until Validate sets them.
        /// </summary>
        public TbtMeasurementsUpdate(int iPDOInd, double dvbus, double dload, int irowind, double dVconnLoad = 0.3)
        {
            PDO_ind = iPDOInd;
            dVBUS_volt = dvbus;
            iTablerowInd = irowind;
            iTableclmnInd = 0;
            dLoad = dload;
            dVVCONN_volt = 5;
            dVConn_Crnt = dVconnLoad;

            dMeasure_Vbus_V = 0;
            dMeasure_VBUS_crnt = 0;
            dMeasure_VCONN_Volt = 0;
            dMeasure_VCONN_crnt = 0;

            resultVBUSvolt = TestResult.NA;
            resultVCONNvolt = TestResult.NA;

            dSpecLimitVBUSmin = 0;
            dSpecLimitVBUSmax = 0;
            dSpecLimitVCONNmin = 4.25;
            dSpecLimitVCONNmax = 5.5;

            // Any application type other than ComplinaceC2 is labelled C2-EPR.
            if (FWAppObj.FWHost.ApplicationType == AppType.ComplinaceC2)
            {
                MeasuredSource = "C2";
            }
            else
            {
                MeasuredSource = "C2-EPR";
            }
        }

        public TbtMeasurementsUpdate()
        {
        }

        public TbtMeasurementsUpdate(int iRowIndex)
        {
            iTablerowInd = iRowIndex;
        }

        /// <summary>
        /// This overload puts the row index into PDO_ind, while iTablerowInd stays 0.
        /// </summary>
        public TbtMeasurementsUpdate(int iRowIndex, int iTesterIndex, Boolean isMainPort, ControllerPort port)
        {
            PDO_ind = iRowIndex;
            TesterIndex = iTesterIndex;
            IsMainPort = isMainPort;
            Port = port;
        }

        /// <summary>
        /// Only the requests change here; readings, limits and results keep their old values until
        /// the next measurement and validation.
        /// </summary>
        public void Update_Initial_Values(double vbusVolt, double vbusLoad, double vconnVolt = 5, double vconnLoad = 0.3)
        {
            dVBUS_volt = vbusVolt;
            dLoad = vbusLoad;
            dVVCONN_volt = vconnVolt;
            dVConn_Crnt = vconnLoad;
        }

        /// <summary>
        /// Each power figure is the product of the measured voltage and current, so 20 V at 3 A
        /// gives 60.
        /// </summary>
        public void Update_Measured_Values(double measuredVbusVolt, double measuredVbusLoad, double measuredVconnVolt, double measuredVconnLoad)
        {
            dMeasure_Vbus_V = measuredVbusVolt;
            dMeasure_VBUS_crnt = measuredVbusLoad;
            VBus_PowerCalulation = dMeasure_Vbus_V * dMeasure_VBUS_crnt;

            dMeasure_VCONN_Volt = measuredVconnVolt;
            dMeasure_VCONN_crnt = measuredVconnLoad;
            VCONN_PowerCalulation = dMeasure_VCONN_Volt * dMeasure_VCONN_crnt;
        }

        /// <summary>
        /// The limits are stored before any comparison. An exception is caught and ignored, which
        /// leaves each result at whatever value it held.
        /// </summary>
        public void Validate(double vbusMinLimit, double vbusMaxLimit, double vconnMinLimit, double vconnMaxLimit, bool vconnpwrval = true)
        {
            try
            {
                dSpecLimitVBUSmin = vbusMinLimit;
                dSpecLimitVBUSmax = vbusMaxLimit;
                dSpecLimitVCONNmin = vconnMinLimit;
                dSpecLimitVCONNmax = vconnMaxLimit;

                // VBUS is judged only when the measured current exceeds 60% of the requested load.
                // With dLoad 3 the threshold is 1.8, so 2.0 is judged and 1.5 gives NotMeasured.
                double min_load_per = 0.6;
                double load_per = min_load_per * dLoad;
                if (dMeasure_VBUS_crnt > load_per)
                {
                    // Both limits are inclusive, so a reading exactly on a limit passes.
                    if (dMeasure_Vbus_V >= vbusMinLimit && dMeasure_Vbus_V <= vbusMaxLimit)
                        this.resultVBUSvolt = TestResult.Passed;
                    else
                        this.resultVBUSvolt = TestResult.Failed;
                }
                else
                {
                    this.resultVBUSvolt = TestResult.NotMeasured;
                }

                if (vconnpwrval)
                {
                    // When a VCONN load was requested, the measured current must exceed 0.1 before
                    // the voltage is judged. With no requested load the threshold drops to 0, so
                    // any positive current is judged.
                    double min_sloadfactor_vconn = 0.1;
                    if (dVConn_Crnt == 0)
                        min_sloadfactor_vconn = 0;

                    if (dMeasure_VCONN_crnt > min_sloadfactor_vconn)
                    {
                        if (dMeasure_VCONN_Volt >= vconnMinLimit && dMeasure_VCONN_Volt <= vconnMaxLimit)
                            this.resultVCONNvolt = TestResult.Passed;
                        else
                            this.resultVCONNvolt = TestResult.Failed;
                    }
                    else
                    {
                        // With no requested load, a current at or below zero still gets a voltage
                        // verdict unless it is below -0.01. So -0.005 is judged, but -0.02 gives
                        // NotMeasured.
                        if (dVConn_Crnt == 0)
                        {
                            double maxnagativeconncurrent = -0.01;
                            if (dMeasure_VCONN_crnt < maxnagativeconncurrent)
                                this.resultVCONNvolt = TestResult.NotMeasured;
                            else
                            {
                                if (dMeasure_VCONN_Volt >= vconnMinLimit && dMeasure_VCONN_Volt <= vconnMaxLimit)
                                    this.resultVCONNvolt = TestResult.Passed;
                                else
                                    this.resultVCONNvolt = TestResult.Failed;
                            }
                        }
                        else
                        {
                            // A requested VCONN load whose measured current is at or below 0.1
                            // gets NotMeasured.
                            this.resultVCONNvolt = TestResult.NotMeasured;
                        }
                    }
                }
                else
                {
                    // When vconnpwrval is false the current check is skipped, and the voltage
                    // alone decides, even at zero current.
                    if (dMeasure_VCONN_Volt >= vconnMinLimit && dMeasure_VCONN_Volt <= vconnMaxLimit)
                        this.resultVCONNvolt = TestResult.Passed;
                    else
                        this.resultVCONNvolt = TestResult.Failed;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
