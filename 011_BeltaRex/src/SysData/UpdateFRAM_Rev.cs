/*
 * Brings FRAM contents written under an older layout revision up to revision 9, and offers three
 * standalone corrective updates driven by calibration data in BoardCaliData. Updatedata writes the
 * new revision header, then the chain of revision blocks from the caller's revision onward, then
 * fixed value tables chosen by SOM and base board numbers, and ends by running Gen2NoiseUpdate.
 * Each corrective method compares stored calibration values with expected ones, writes replacement
 * values through the shared mFramData, shows a progress message and returns whether anything was
 * written. Revision block text comes from mFramSheet, except the serial number block, which is
 * built from SysInfo.
 */
using System;
using AppFrameWork.WebAppModels.Thunderbolt;
using BeltaRex.SysData.Data;
using CalibLibrary.SysData.C2EPR.Baseboard.Model;
using static BeltaRex.PD_Helper;
using System.Windows.Forms;

namespace BeltaRex.SysData
{
    class UpdateFRAM_Rev
    {
        private readonly FramSheet mFramSheet;
        private readonly FramData mFramData;
        /// <summary>
        /// This value is written as two bytes at position 2 during the upgrade.
        /// </summary>
        private readonly int _FRAM4_TOTAL_SIZE = 1422;

        /// <summary>
        /// This is both the cutoff and the new revision. Revisions below 9 get upgraded, and 9 is
        /// the value written at position 7.
        /// </summary>
        private readonly int _UPDATA = 9;

        public UpdateFRAM_Rev()
        {
            mFramData = new FramData();
            mFramSheet = new FramSheet();
        }

        /// <summary>
        /// A framRev of 9 or more does nothing. Every lower value, including 0 and negatives, gets
        /// the header, tables and noise update, but only 1 to 8 get revision blocks.
        /// </summary>
        public void Updatedata(int framRev, int somboardNumber, int baseboardNumber, SysInfo sysInfo)
        {
            if (framRev < _UPDATA)
            {
                //Update FRAM C2 Rev ==> C2_REV_7 = 9
                mFramData.Write(_FRAM4_TOTAL_SIZE, FramByte.TWO, 2);   

                mFramData.Write(_UPDATA, FramByte.ONE, 7);
                mFramData.Write(18, FramByte.ONE, 583);

                // Each branch writes every block newer than the given revision, so a lower
                // revision gets a longer chain. Revision 1 writes the Rev2 through Rev9 blocks,
                // and revision 5 writes only the Rev6and7, serial number and Rev9 blocks.
                // Revisions 6 and 7 share one branch because one block covers both.
                if (framRev == 1)
                {
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev2(), 921, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev3(), 959, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev4(), 1073, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev5(), 1109, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev6and7(), 1212, FramInput.String);
                    // The Rev8 slot at 1381 holds the serial number block built from sysInfo. When
                    // sysInfo is null, the sheet's Rev8 text is used instead.
                    mFramData.DecodeFRAMDataandWriteToFile(UpdateSystemSerialNumber(sysInfo), 1381, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev9(), 1421, FramInput.String);
                }
                else if (framRev == 2)
                {
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev3(), 959, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev4(), 1073, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev5(), 1109, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev6and7(), 1212, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(UpdateSystemSerialNumber(sysInfo), 1381, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev9(), 1421, FramInput.String);
                }
                else if (framRev == 3)
                {
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev4(), 1073, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev5(), 1109, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev6and7(), 1212, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(UpdateSystemSerialNumber(sysInfo), 1381, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev9(), 1421, FramInput.String);

                }
                else if (framRev == 4)
                {
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev5(), 1109, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev6and7(), 1212, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(UpdateSystemSerialNumber(sysInfo), 1381, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev9(), 1421, FramInput.String);
                }

                else if (framRev == 5)
                {
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev6and7(), 1212, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(UpdateSystemSerialNumber(sysInfo), 1381, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev9(), 1421, FramInput.String);
                }

                else if (framRev == 6 || framRev == 7)
                {
                    mFramData.DecodeFRAMDataandWriteToFile(UpdateSystemSerialNumber(sysInfo), 1381, FramInput.String);
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev9(), 1421, FramInput.String);
                }

                else if (framRev == 8)
                {
                    mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetUpdateC2Rev9(), 1421, FramInput.String);
                }
                // The end-of-FRAM block at 1419 is written for every old revision, including 8 and
                // values outside 1 to 8; the values outside 1 to 8 skip the block chain.
                mFramData.DecodeFRAMDataandWriteToFile(mFramSheet.GetENDOfFram(), 1419, FramInput.String);
                //For SOM Board < 86 except SOM Boards 21, 69 and 70
                if (framRev == 2 || framRev == 3 || framRev == 4)
                {
                    if (somboardNumber < 86 && (somboardNumber != 21 && somboardNumber != 70 && somboardNumber != 69))
                        mFramData.Write(0, FramByte.ONE, 1112);
                }

                // Ten two-byte values go at consecutive even addresses 1217 to 1235 for every
                // upgraded revision. Because they follow the block writes, these values are the
                // ones left if a block covered the same addresses.
                mFramData.Write(500, FramByte.TWO, 1217);
                mFramData.Write(1168, FramByte.TWO, 1219);
                mFramData.Write(370, FramByte.TWO, 1221);
                mFramData.Write(2096, FramByte.TWO, 1223);
                mFramData.Write(270, FramByte.TWO, 1225);
                mFramData.Write(2736, FramByte.TWO, 1227);
                mFramData.Write(170, FramByte.TWO, 1229);
                mFramData.Write(3376, FramByte.TWO, 1231);
                mFramData.Write(85, FramByte.TWO, 1233);
                mFramData.Write(3905, FramByte.TWO, 1235);

                // One byte goes at 464, then five two-byte values at 465 to 481 in steps of 4, so
                // the two bytes between each pair are not written here.
                mFramData.Write(86, FramByte.ONE, 464);
                mFramData.Write(50, FramByte.TWO, 465);
                mFramData.Write(90, FramByte.TWO, 469);
                mFramData.Write(120, FramByte.TWO, 473);
                mFramData.Write(150, FramByte.TWO, 477);
                mFramData.Write(200, FramByte.TWO, 481);



                // The range is inclusive, so base boards 51 and 203 take this set while 50 and 204
                // take the other. Both sets write the same values at 585, 589, 593, 597 and 601
                // and differ only at the odd-step addresses 587 to 603.
                if (baseboardNumber >= 51 && baseboardNumber <= 203)
                {
                    mFramData.Write(0, FramByte.TWO, 585);
                    mFramData.Write(9, FramByte.TWO, 587);   
                    mFramData.Write(5, FramByte.TWO, 589);
                    mFramData.Write(28, FramByte.TWO, 591);
                    mFramData.Write(25, FramByte.TWO, 593);
                    mFramData.Write(124, FramByte.TWO, 595);
                    mFramData.Write(35, FramByte.TWO, 597);
                    mFramData.Write(174, FramByte.TWO, 599);
                    mFramData.Write(50, FramByte.TWO, 601);
                    mFramData.Write(248, FramByte.TWO, 603);
                }

                else
                {
                    mFramData.Write(0, FramByte.TWO, 585);
                    mFramData.Write(29, FramByte.TWO, 587);
                    mFramData.Write(5, FramByte.TWO, 589);
                    mFramData.Write(82, FramByte.TWO, 591);
                    mFramData.Write(25, FramByte.TWO, 593);
                    mFramData.Write(372, FramByte.TWO, 595);
                    mFramData.Write(35, FramByte.TWO, 597);
                    mFramData.Write(523, FramByte.TWO, 599);
                    mFramData.Write(50, FramByte.TWO, 601);
                    mFramData.Write(744, FramByte.TWO, 603);
                }

                // The return value is ignored, so Updatedata does not report whether this extra
                // update ran.
                Gen2NoiseUpdate();
            }
        }

        /// <summary>
        /// Reads indices 9 and 11 of the noise calibration list, so it needs more than 11 entries
        /// and returns false otherwise. It writes 240 at 883 and 1 at 885 and shows the update
        /// message only when entry 9 is at most 220 and entry 11 is not 1. For example, entry 9 at
        /// 200 with entry 11 at 0 triggers the update, while entry 9 at 221 does not.
        /// </summary>
        public bool Gen2NoiseUpdate()
        {
            if (BoardCaliData.NoiseCalData.NoiseCalData.Count > 11)
            {
                if (BoardCaliData.NoiseCalData.NoiseCalData[9] <= 220 && BoardCaliData.NoiseCalData.NoiseCalData[11] != 1)
                {
                    mFramData.Write(240, FramByte.ONE, 883);
                    mFramData.Write(1, FramByte.ONE, 885);
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false, AppFrameWork.ResponseButton.ProceedButton, 400, 1, "System update 2 is in progress");
                    return true;
                }
            }
            return false;
        }

        public bool Gen2NoiseUpdate_V2()
        {
            bool retVal = false;
            // Indices into the noise list are offsets from this enum's integer value, so position
            // 64 maps to index 64 minus that value.
            FRAM_ID firstPDTestPos = FRAM_ID.GROUP1_DAC;
            if (BoardCaliData.NoiseCalData.NoiseCalData.Count > 64 - (int)firstPDTestPos)
            {
                int isPDV2 = BoardCaliData.NoiseCalData.NoiseCalData[64 - (int)firstPDTestPos];
                // A value of 1 at that position means no update is needed, and the method returns
                // false.
                if (isPDV2 == 1) //No Change
                {
                }
                else //Change
                {
                    AppFrameWork.FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                        AppFrameWork.ResponseButton.ProceedButton, 400, 1,
                        "System update 3 is in progress");
                    retVal = true;
                    mFramData.Write(1, FramByte.ONE, 889);
                    if (BoardCaliData.NoiseCalData.NoiseCalData.Count > 49 - (int)firstPDTestPos)
                    {
                        // Each stored entry gets a fixed offset before it is written. It adds 7
                        // for 886 and 887 and 6 for 888, so an entry of 3 at position 49 writes 10
                        // at 886.
                        int pdt_PA_TX_DP_ADC_BIT = 7 + BoardCaliData.NoiseCalData.NoiseCalData[49 - (int)firstPDTestPos];
                        mFramData.Write(pdt_PA_TX_DP_ADC_BIT, FramByte.ONE, 886);
                        pdt_PA_TX_DP_ADC_BIT = 7 + BoardCaliData.NoiseCalData.NoiseCalData[50 - (int)firstPDTestPos];
                        mFramData.Write(pdt_PA_TX_DP_ADC_BIT, FramByte.ONE, 887);
                        pdt_PA_TX_DP_ADC_BIT = 6 + BoardCaliData.NoiseCalData.NoiseCalData[51 - (int)firstPDTestPos];
                        mFramData.Write(pdt_PA_TX_DP_ADC_BIT, FramByte.ONE, 888);
                    }
                    else
                        retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The two cable values are checked independently against 114. Each mismatch writes 114 as
        /// two bytes at its own address and shows its own message, so up to two messages can
        /// appear. The method returns true if either value was rewritten.
        /// </summary>
        public bool UpdateBRIVATRA_SPL_Cable_IR_Drop_Values()
        {
            bool retVal = false;
            if (BoardCaliData.CableIRDropCalibration.Cable1_VBUS_IR_Drop_Resistance != 114)
            {
                retVal = true;
                mFramData.Write(114, FramByte.TWO, 996);
                AppFrameWork.FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                    AppFrameWork.ResponseButton.ProceedButton, 400, 1,
                    "System update 4 is in progress");
            }
            if (BoardCaliData.CableIRDropCalibration.Cable2_PB_VBUS_IR_Drop_Resistance != 114)
            {
                retVal = true;
                mFramData.Write(114, FramByte.TWO, 1002);
                AppFrameWork.FWAppObj.FWHost.ShowMessage("", "", "", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                    AppFrameWork.ResponseButton.ProceedButton, 400, 1,
                    "System update 4 is in progress");
            }
            return retVal;
        }

        /// <summary>
        /// Builds the serial number block as pipe-separated records in the same text form the sheet
        /// provides, so DecodeFRAMDataandWriteToFile can write it at 1381. Each record holds a
        /// name, an address, a byte count, a value, a description and a final flag. Each address
        /// plus its byte count gives the next record's address, for example 1384 plus 2 gives 1386.
        /// The two reserved ranges and the one-byte delimiter at 1418 end the block just before the
        /// end-of-FRAM block at 1419.
        /// </summary>
        private string UpdateSystemSerialNumber(SysInfo sysInfo)
        {
            SysInfo sysinfo_ = sysInfo;
            if (sysInfo != null)
            {
                return
                    "BLOCK_START,1381,2,0A0A,,0|BLOCK_ID,1383,1,19,Block ID 19: Serial Number block [ Fixed during Production],0|" +
                    String.Format("FIX_SYSTEM_SERIAL_NUMBER,1384,2,{0},Serial Number of System,0|", sysinfo_.SysSerialNumber) +
                    String.Format("FIX_SOM_BOARD_NUMBER,1386,2,{0},Serial Numebr of SOM board,0|", sysinfo_.SOM_SerialNumber) +
                    String.Format("FIX_SOM_BOARD_REV,1388,1,{0},SOM Board Revision,0|", sysinfo_.SOM_Revision) +
                    String.Format("FIX_BASE_BOARD_NUMBER,1389,2,{0},Serial Numebr of Base Board,0|", sysinfo_.BaseBoard_SerialNumber) +
                    String.Format("FIX_BASE_BOARD_REV,1391,1,{0},Revision Number of Base Board,0|", sysinfo_.BaseBoard_Revision) +
                    String.Format("FIX_ELOAD_NUMBER,1392,2,{0},Serial Number of E-Load,0|", sysinfo_.ELoad_SerialNumber) +
                    String.Format("FIX_ELOAD_REV,1394,1,{0},E-Load Revision,0|", sysinfo_.ELoad_Revision) +
                    String.Format("FIX_NOISE_NUMBER,1395,2,{0},Serial Number of Noise Board,0|", sysinfo_.NoiceBoard_Number) +
                    String.Format("FIX_NOISE_REV,1397,1,{0},Revision Number of Noise Board,0|", sysinfo_.NoiceBoard_Revision) +
                    "Reserved,1398,10,0,Reserved,0|Reserved,1408,10,0,Reserved,0|DILIMTER,1418,1,;,,1";

            }
            else
            {
                // A null sysInfo falls back to the sheet's own Rev8 block text, so the 1381 slot
                // is still written.
                return mFramSheet.GetUpdateC2Rev8();
            }



        }

    }
}
