/*
 * Builds eye-diagram mask polygons for a transmit or receive check and pushes their vertices into
 * a caller-supplied EyeDiagramMaker. The constructor fixes the voltage bounds and, for receive,
 * recomputes the centre and height of the receive shapes from the DUT power role. Afterward the
 * caller invokes one of the four Add methods, which reads those fields. Each Add call tags its
 * vertices with a region number: inner keep-out shapes inside X 0..1, bands above and below the
 * allowed voltage, and edge pieces shifted by one period so neighbouring shapes show past 0 and 1.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using AppFrameWork;
namespace USB_PDModule
{
    public class BISTEyeMask
    {
        /// <summary>
        /// The constructor overwrites both bounds in every branch, so these initial values never
        /// reach the Add methods. They become the inner edges of the top and bottom bands, which
        /// run out to ±5.0.
        /// </summary>
        public double MaskmMinVoltage = -0.080;
        public double MaskmMaxVoltage = 1.205;
        /// <summary>
        /// Recorded for callers only; no Add method reads it, so choosing a Tx or Rx method is left
        /// to the caller.
        /// </summary>
        public bool IsTxMask = true;
        //TX Mask
        const double dTxX1 = 0.015;
        const double dTxX2 = 0.070;
        const double dTxX3 = 0.150;
        const double dTxX4 = 0.250;
        const double dTxX5 = 0.350;
        const double dTxX6 = 0.430;
        const double dTxX7 = 0.485;
        const double dTxX8 = 0.515;
        const double dTxX9 = 0.570;
        const double dTxX10 = 0.650;
        const double dTxX11 = 0.750;
        const double dTxX12 = 0.850;
        const double dTxX13 = 0.930;
        const double dTxX14 = 0.985;
        /// <summary>
        /// Y4/Y6 and Y3/Y7 both average 0.5625 (Y5), the height of the shapes' pointed tips. The
        /// flat top at Y8 and bottom at Y2 are not symmetric about it.
        /// </summary>
        const double dTxY1 = -0.080;
        const double dTxY2 = 0.080;
        const double dTxY3 = 0.150;
        const double dTxY4 = 0.325;
        const double dTxY5 = 0.5625;
        const double dTxY6 = 0.800;
        const double dTxY7 = 0.975;
        const double dTxY8 = 1.035;
        const double dTxY9 = 1.200;
        //Rx Mask
        const double dRxX1 = 0.07;
        const double dRxX2 = 0.15;
        const double dRxX3 = 0.35;
        const double dRxX4 = 0.43;
        const double dRxX5 = 0.57;
        const double dRxX6 = 0.65;
        const double dRxX7 = 0.85;
        const double dRxX8 = 0.93;
        /// <summary>
        /// Same values as the receive MaskmMinVoltage (-0.3325) and MaskmMaxVoltage (1.5325) set in
        /// the constructor.
        /// </summary>
        const double dRxY1 = -0.3325;
        /// <summary>
        /// Not const because the constructor recomputes these three for receive masks; these
        /// defaults give the neutral shape 0.2325 / 0.5625 / 0.8925.
        /// </summary>
        double dRxY2 = 0.5625 - 0.33;
        double dRxY3 = 0.5625;
        double dRxY4 = 0.5625 + 0.33;
        const double dRxY5 = 1.0825 + 0.45;

        /// <summary>
        /// Tx masks keep the receive fields at their defaults. Rx masks set the shape centre dRxY3
        /// and the top and bottom dRxY4/dRxY2 from the power role.
        /// </summary>
        public BISTEyeMask(bool isTxMask, DUTPowerRole dutpwrRole = DUTPowerRole.DUT_Power_Neutral)
        {
            IsTxMask = isTxMask;
            try
            {
                if (IsTxMask)
                {
                    MaskmMinVoltage = -0.075;
                    MaskmMaxVoltage = 1.200;
                }
                else
                {
                    MaskmMinVoltage = -0.3325;
                    MaskmMaxVoltage = 1.5325;
                    // Resets the centre so a role matching none of the three cases below falls
                    // back to 0.5625.
                    dRxY3 = 0.5625;
                    if (dutpwrRole == DUTPowerRole.DUT_Sourcing_Power)
                        dRxY3 = 0.6875;
                    else if (dutpwrRole == DUTPowerRole.DUT_Sinking_Power)
                        dRxY3 = 0.4375;
                    else if (dutpwrRole == DUTPowerRole.DUT_Power_Neutral)
                        dRxY3 = 0.5625;

                    // Neutral uses a half-height of 0.330; every other role uses 0.205. Sourcing
                    // gives 0.4825 / 0.6875 / 0.8925 and sinking 0.2325 / 0.4375 / 0.6425. An
                    // unlisted role keeps the 0.5625 centre but gets the narrower 0.3575 / 0.7675.
                    if (dutpwrRole == DUTPowerRole.DUT_Power_Neutral)
                    {
                        dRxY2 = dRxY3 - 0.330;
                        dRxY4 = dRxY3 + 0.330;
                    }
                    else
                    {
                        dRxY2 = dRxY3 - 0.205;
                        dRxY4 = dRxY3 + 0.205;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the object keeps whatever values were
                // assigned before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.drmNegativeTest, "BISTEyeMask() : ", ex);
            }
        }

        /// <summary>
        /// Emits six regions. Regions 1 and 2 are two separate shapes, one per half period, split
        /// at 0.5. Regions 3 and 4 are the upper and lower bands. Regions 5 and 6 carry the
        /// neighbouring periods' shapes into X &lt; 0 and X &gt; 1.
        /// </summary>
        public void AddTxOneMaskVertexData(EyeDiagramMaker EyeDigramEng)
        {
            try
            {

                // The outline starts at the left tip (X1, Y5), rises over the flat top at Y8,
                // reaches the right tip at X7, and returns along the bottom at Y2. It ends by
                // repeating the start point.
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX1, dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX2, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX3, dTxY7);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX4, dTxY8); //Y8
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX5, dTxY8); //Y8
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX6, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX7, dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX6, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX5, dTxY2);//Y2
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX4, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX3, dTxY3);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX2, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dTxX1, dTxY5);

                EyeDigramEng.AddMaskRegionVertexData(2, dTxX8, dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX9, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX10, dTxY7);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX11, dTxY8);//Y8
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX12, dTxY8);//Y8
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX13, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX14, dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX13, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX12, dTxY2);//Y2
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX11, dTxY2);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX10, dTxY3);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX9, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dTxX8, dTxY5);

                // The band spans one period from MaskmMaxVoltage up to 5.0. For Tx that is 1.200
                // to 5.0.
                EyeDigramEng.AddMaskRegionVertexData(3, 0.0, MaskmMaxVoltage);
                EyeDigramEng.AddMaskRegionVertexData(3, 1.0, MaskmMaxVoltage);
                EyeDigramEng.AddMaskRegionVertexData(3, 1.0, 5.0);
                EyeDigramEng.AddMaskRegionVertexData(3, 0.0, 5.0);

                EyeDigramEng.AddMaskRegionVertexData(4, 0.0, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1.0, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1.0, -5.0);
                EyeDigramEng.AddMaskRegionVertexData(4, 0.0, -5.0);

                // The right half of region 2 is shifted left by one period: 0-(1-0.85) = -0.15,
                // -0.07 and -0.015. It is widened flat out to X = -2.0 so the piece covers
                // everything left of the plot.
                EyeDigramEng.AddMaskRegionVertexData(5, -2.0, dTxY8);//Y8
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dTxX12)), dTxY8);//Y8
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dTxX13)), dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dTxX14)), dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dTxX13)), dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dTxX12)), dTxY2);//Y2
                EyeDigramEng.AddMaskRegionVertexData(5, -2.00, dTxY2);//Y2

                // The left half of region 1 is shifted right by one period (1.015, 1.07, 1.15,
                // 1.25) and extended flat to X = 2.0.
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX1, dTxY5);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX2, dTxY6);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX3, dTxY7);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX4, dTxY8);//Y8
                EyeDigramEng.AddMaskRegionVertexData(6, 2.00, dTxY8);//Y8
                EyeDigramEng.AddMaskRegionVertexData(6, 2.00, dTxY2);//Y2
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX4, dTxY2);//Y2
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX3, dTxY3);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX2, dTxY4);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dTxX1, dTxY5);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.drmNegativeTest, "AddMaskVertexData() : ", ex);
            }
        }

        /// <summary>
        /// Unlike the one-mask variant, a single outline runs from X1 to X14 with one flat top and
        /// bottom from X4 to X12. With only one inner shape, the bands become regions 2 and 3 and
        /// the edge pieces regions 4 and 5.
        /// </summary>
        public void AddTxZeroMaskVertexData(EyeDiagramMaker EyeDigramControl)
        {
            try
            {
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX1, dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX2, dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX3, dTxY7);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX4, dTxY8);  //Y8
                // Jumps straight from X4 to X12 along Y8, which merges the two half-period shapes
                // of the one-mask layout.
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX12, dTxY8);  //Y8
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX13, dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX14, dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX13, dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX12, dTxY2);  //Y2
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX4, dTxY2); //Y2
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX3, dTxY3);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX2, dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(1, dTxX1, dTxY5);

                EyeDigramControl.AddMaskRegionVertexData(2, 0.0, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1.0, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1.0, 5.0);
                EyeDigramControl.AddMaskRegionVertexData(2, 0.0, 5.0);

                EyeDigramControl.AddMaskRegionVertexData(3, 0.0, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1.0, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1.0, -5.0);
                EyeDigramControl.AddMaskRegionVertexData(3, 0.0, -5.0);
                //Left, 左边的循环
                EyeDigramControl.AddMaskRegionVertexData(4, -2.0, dTxY8);  //Y8
                // Same shifted coordinates as region 5 of AddTxOneMaskVertexData, e.g. X13 maps to
                // 0-(1-0.93) = -0.07.
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dTxX12)), dTxY8);  //Y8
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dTxX13)), dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dTxX14)), dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dTxX13)), dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dTxX12)), dTxY2);  //Y2
                EyeDigramControl.AddMaskRegionVertexData(4, -2.00, dTxY2); //Y2

                // Same vertices as region 6 of AddTxOneMaskVertexData, only renumbered.
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX1, dTxY5);
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX2, dTxY6);
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX3, dTxY7);
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX4, dTxY8);  //Y8
                EyeDigramControl.AddMaskRegionVertexData(5, 2.00, dTxY8);  //Y8
                EyeDigramControl.AddMaskRegionVertexData(5, 2.00, dTxY2);  //Y2
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX4, dTxY2);  //Y2
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX3, dTxY3);
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX2, dTxY4);
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dTxX1, dTxY5);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.drmNegativeTest, "AddTxZeroMaskVertexData() : ", ex);
            }
        }

        /// <summary>
        /// The receive shapes are hexagons with tips at the centre dRxY3 and flat edges at dRxY4
        /// and dRxY2. Their height depends on the power role given to the constructor. For a
        /// neutral role, the first hexagon spans X 0.07–0.43 and Y 0.2325–0.8925.
        /// </summary>
        public void AddRxOneMaskVertexData(EyeDiagramMaker EyeDigramEng)
        {
            try
            {
                // Vertex order is left tip, top-left, top-right, right tip, bottom-right,
                // bottom-left, then the start point again.
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX1, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX2, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX3, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX4, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX3, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX2, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(1, dRxX1, dRxY3);

                EyeDigramEng.AddMaskRegionVertexData(2, dRxX5, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX6, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX7, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX8, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX7, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX6, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(2, dRxX5, dRxY3);

                EyeDigramEng.AddMaskRegionVertexData(3, 0.0, MaskmMaxVoltage);
                EyeDigramEng.AddMaskRegionVertexData(3, 1.0, MaskmMaxVoltage);
                EyeDigramEng.AddMaskRegionVertexData(3, 1.0, 5.0);
                EyeDigramEng.AddMaskRegionVertexData(3, 0.0, 5.0);

                EyeDigramEng.AddMaskRegionVertexData(4, 0.0, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1.0, MaskmMinVoltage);
                EyeDigramEng.AddMaskRegionVertexData(4, 1.0, -5.0);
                EyeDigramEng.AddMaskRegionVertexData(4, 0.0, -5.0);

                // Uses the right part of hexagon 2 shifted back one period: X7 and X8 become -0.15
                // and -0.07. The part is extended to X = -2.0 at the top and bottom heights.
                EyeDigramEng.AddMaskRegionVertexData(5, -2.0, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dRxX7)), dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dRxX8)), dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(5, (0 - (1 - dRxX7)), dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(5, -2.00, dRxY2);

                // Uses the left part of hexagon 1 shifted forward one period: X1 and X2 become
                // 1.07 and 1.15. The part is extended to X = 2.0.
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dRxX1, dRxY3);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dRxX2, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(6, 2.00, dRxY4);
                EyeDigramEng.AddMaskRegionVertexData(6, 2.00, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dRxX2, dRxY2);
                EyeDigramEng.AddMaskRegionVertexData(6, 1 + dRxX1, dRxY3);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.drmNegativeTest, "AddRxOneMaskVertexData() : ", ex);
            }
        }
        /// <summary>
        /// A single hexagon spans X1 to X8 with a flat top and bottom from X2 to X7, so the bands
        /// and edge pieces shift down to regions 2–5.
        /// </summary>
        public void AddRxZeroMaskVertexData(EyeDiagramMaker EyeDigramControl)
        {

            try
            {
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX1, dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX2, dRxY4);
                // Skipping X3–X6 joins the two receive hexagons of the one-mask layout into one
                // wide shape.
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX7, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX8, dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX7, dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX2, dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(1, dRxX1, dRxY3);

                EyeDigramControl.AddMaskRegionVertexData(2, 0.0, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1.0, MaskmMaxVoltage);
                EyeDigramControl.AddMaskRegionVertexData(2, 1.0, 5.0);
                EyeDigramControl.AddMaskRegionVertexData(2, 0.0, 5.0);

                EyeDigramControl.AddMaskRegionVertexData(3, 0.0, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1.0, MaskmMinVoltage);
                EyeDigramControl.AddMaskRegionVertexData(3, 1.0, -5.0);
                EyeDigramControl.AddMaskRegionVertexData(3, 0.0, -5.0);

                // Identical to region 5 of AddRxOneMaskVertexData, only renumbered.
                EyeDigramControl.AddMaskRegionVertexData(4, -2.0, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dRxX7)), dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dRxX8)), dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(4, (0 - (1 - dRxX7)), dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(4, -2.00, dRxY2);
                //Right
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dRxX1, dRxY3);
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dRxX2, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(5, 2.00, dRxY4);
                EyeDigramControl.AddMaskRegionVertexData(5, 2.00, dRxY2);
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dRxX2, dRxY2);
                // Repeating the first vertex ends the right edge piece at its starting tip, as
                // every shape outline in this class does.
                EyeDigramControl.AddMaskRegionVertexData(5, 1 + dRxX1, dRxY3);
            }
            catch (Exception ex)
            {
                // As in the other Add methods, an exception is only logged, so the vertices
                // already added to the EyeDiagramMaker stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.drmNegativeTest, "AddRxZeroMaskVertexData() : ", ex);
            }
        }

    }
}
