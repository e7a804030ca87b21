/*
 * Holds one decoded DPCD payload as an ordered list of main elements, each with its own
 * sub-elements, and works out which link-training phase the payload belongs to. The constructor
 * fills a fixed list of general field names, and GetAUXPhaseDetails checks that list first.
 * Lookups go through GetMainEle and GetSubEle. When nothing matches, GetSubEle returns an empty
 * sub-element with Value -1 instead of null, and the phase logic relies on that -1 to detect
 * absent fields. Later checks in GetAUXPhaseDetails override earlier ones, so the last rule that
 * matches decides the phase.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex.DPEnum;

namespace DPAuxDecoder.Models
{
    public class DPCDPayload
    {

        /// <summary>
        /// Main field names whose presence alone marks the payload as the General phase. It is
        /// filled once by the constructor and not changed afterwards.
        /// </summary>
        List<Enums.DPCDFieldName> GenFields = null;

        #region Constructor
        public DPCDPayload()
        {
            MainElements = new List<DPCDPldMainEle>();
            FieldAddrMap = Enums.DPCDAddressMapping.Unknown;
            // GenFields must exist before AddDPCPEle runs, because that method appends to it.
            GenFields = new List<Enums.DPCDFieldName>();
            AddDPCPEle();
        }

        /// <summary>
        /// The list is built locally and copied into the general-field list checked in the phase
        /// search.
        /// </summary>
        private void AddDPCPEle()
        {

            List<Enums.DPCDFieldName> dpcPld = new List<Enums.DPCDFieldName>();
            dpcPld.Add(Enums.DPCDFieldName.L0LaneCtrlEQ_L0LaneCtrlEQ_Lane0ControlInLink);
            dpcPld.Add(Enums.DPCDFieldName.L1LaneCtrlEQ_L1LaneCtrlEQ_Lane1ControlInLink);
            dpcPld.Add(Enums.DPCDFieldName.MaxLtCnt_MaxLtCnt_MaximumLTPHY);
            dpcPld.Add(Enums.DPCDFieldName.MinLtCnt_MinLtCnt_MinimumLTPHY);
            dpcPld.Add(Enums.DPCDFieldName.MaxLink_MaxLink_MaximumLinkRate);
            dpcPld.Add(Enums.DPCDFieldName.TRAINING_LANE0_SET);
            dpcPld.Add(Enums.DPCDFieldName.TRAINING_LANE1_SET);
            dpcPld.Add(Enums.DPCDFieldName.TRAINING_LANE2_SET);
            dpcPld.Add(Enums.DPCDFieldName.TRAINING_LANE3_SET);
            dpcPld.Add(Enums.DPCDFieldName.TX_Only_ModeAUX_LT_Required);
            dpcPld.Add(Enums.DPCDFieldName.L2LaneCtrlEQ_L2LaneCtrlEQ_Lane2ControlInLink);
            dpcPld.Add(Enums.DPCDFieldName.L3LaneCtrlEQ_L3LaneCtrlEQ_Lane3ControlInLink);
            dpcPld.Add(Enums.DPCDFieldName.TRAINING_AUX_RD_INTERVAL);
            dpcPld.Add(Enums.DPCDFieldName.ADJUST_REQUEST_LANE0Ind1_0);
            dpcPld.Add(Enums.DPCDFieldName.TRAINING_PATTERN_SET);
            dpcPld.Add(Enums.DPCDFieldName.MAX_LANE_COUNT);
            GenFields.AddRange(dpcPld);

        }
        #endregion

        #region Properties
        public List<DPCDPldMainEle> MainElements { get; private set; }

        /// <summary>
        /// Starts as Unknown until UpdateFieldName stores a mapping.
        /// </summary>
        public Enums.DPCDAddressMapping FieldAddrMap { get; private set; }
        #endregion

        #region Methods: Add/Update
        public void AddMainElement(DPCDPldMainEle field)
        {
            MainElements.Add(field);
        }

        public void AddMainElement(List<DPCDPldMainEle> fields)
        {
            MainElements.AddRange(fields);
        }
        #endregion

        #region Methods: Add/Update
        public void UpdateFieldName(Enums.DPCDAddressMapping dpcdAddMap)
        {
            FieldAddrMap = dpcdAddMap;
        }
        #endregion

        #region Methods: DPCD Payload GET        

        /// <summary>
        /// Returns the first main element with the given name, or null if none matches. An address
        /// of -1 matches any address; otherwise the element's Addr must also equal it.
        /// </summary>
        public DPCDPldMainEle GetMainEle(Enums.DPCDFieldName mainFldName, int address = -1)
        {
            DPCDPldMainEle retMainEle = null;
            if (MainElements != null)
            {
                if (address == -1)
                    retMainEle = MainElements.Find(x => x.MainFldName == mainFldName);
                else
                    retMainEle = MainElements.Find(x => ((x.MainFldName == mainFldName) && (x.Addr == address)));
            }

            return retMainEle;
        }

        /// <summary>
        /// When a main field name is given, only the first main element with that name is searched
        /// and the address is ignored. Otherwise every main element is scanned in order, skipping
        /// those whose Addr differs when an address is given, and the first match wins. A miss
        /// returns a new empty sub-element with Value -1, never null.
        /// </summary>
        public DPCDPldSubEle GetSubEle(Enums.DPCDSubFields subFldName, Enums.DPCDFieldName mainEle = Enums.DPCDFieldName.Unknown, int address = -1)
        {
            DPCDPldSubEle retSubEle = null;

            if (mainEle != Enums.DPCDFieldName.Unknown)
            {
                DPCDPldMainEle mainFld = MainElements.Find(x => x.MainFldName == mainEle);
                if (mainFld != null)
                {
                    retSubEle = mainFld.PldSubElements.Find(y => y.SubFldName == subFldName);
                }
            }
            else
            {
                if (MainElements != null)
                {
                    for (int mInd = 0; mInd < MainElements.Count; mInd++)
                    {
                        if ((address != -1)&&(MainElements[mInd].Addr!=address))
                        {
                            continue;
                        }
                        retSubEle = MainElements[mInd].PldSubElements.Find(y => y.SubFldName == subFldName);
                        if (retSubEle != null)
                            break;
                    }
                }
            }

            if (retSubEle == null)
                retSubEle = new DPCDPldSubEle();

            return retSubEle;
        }

        public Enums.PhaseIndex GetAUXPhaseDetails(out bool isSwingAvail, out Enums.TPSIndex tpsIndex)
        {
            isSwingAvail = false;

            Enums.PhaseIndex retPhase = Enums.PhaseIndex.NA;

            tpsIndex = Enums.TPSIndex.NA;

            try
            {
                // The presence of any general field sets General. This is only a starting value
                // that the checks below can replace.
                for (int i = 0; i < GenFields.Count; i++)
                {
                    DPCDPldMainEle mainEle = GetMainEle(GenFields[i]);
                    if (mainEle != null)
                    {
                        retPhase = Enums.PhaseIndex.General;
                        break;
                    }
                }

                var DTbefore = DateTime.Now;
                // Without a main field name, these lookups take the first matching sub-element
                // across all main elements.
                DPCDPldSubEle linkRateSetup = GetSubEle(Enums.DPCDSubFields.LTPSSetBit3Thr0);
                DPCDPldSubEle tpsSelected = GetSubEle(Enums.DPCDSubFields.ScramblingDisableBit5);
                if ((linkRateSetup != null) && (tpsSelected != null))
                {
                    // Value 0 gives PreClock and 1 gives Reset. Values 2 to 4 give
                    // LinkEstablishment with TPS1 to TPS3. Any other value, including -1 for an
                    // absent field, keeps the earlier phase; for example, a general field plus
                    // value 3 ends as LinkEstablishment with TPS2.
                    if (linkRateSetup.Value == 0)
                    {
                        retPhase = Enums.PhaseIndex.PreClock;
                    }
                    else if (linkRateSetup.Value == 1)
                    {
                        retPhase = Enums.PhaseIndex.Reset;
                    }
                    else if (linkRateSetup.Value == 2 || linkRateSetup.Value == 3 || linkRateSetup.Value == 4)
                    {
                        if (linkRateSetup.Value == 2)
                        {
                            tpsIndex = Enums.TPSIndex.TPS1;
                        }
                        else if (linkRateSetup.Value == 3)
                        {
                            tpsIndex = Enums.TPSIndex.TPS2;
                        }
                        else if (linkRateSetup.Value == 4)
                        {
                            tpsIndex = Enums.TPSIndex.TPS3;
                        }

                        retPhase = Enums.PhaseIndex.LinkEstablishment;
                    }
                }

                DPCDPldSubEle txOnlyMode = GetSubEle(Enums.DPCDSubFields.PostLtAdjReqInProgressBit1);
                if (txOnlyMode != null)
                {
                    // A value of 1 here overrides every phase chosen above with AuxLessLT.
                    if (txOnlyMode.Value == 1)
                        retPhase = Enums.PhaseIndex.AuxLessLT;
                }

                DPCDPldSubEle customPattern = GetSubEle(Enums.DPCDSubFields.TrainingLane0SetVoltageSwingBit1Thro0);

                // Relies on GetSubEle's empty fallback: Value -1 means the swing field was not
                // found, and any other value means it is present.
                if (customPattern.Value != -1)
                {
                    isSwingAvail = true;
                }

                DateTime DTafter = DateTime.Now;

                TimeSpan finalTimeTaken = DTafter - DTbefore;
                // The time spent on the sub-element lookups is written to the application debug
                // logger in ticks.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AppDebug, String.Format("Sub ele decode: {0}", finalTimeTaken.Ticks));
                
            }
            catch (Exception)
            {
            }
            
            // If anything above throws, the exception is discarded and the phase reached so far is
            // returned. The out parameters were assigned at the start, so they are always set.
            return retPhase;
        }

        #endregion

        #region Object Override
        public override string ToString()
        {
            string ret = "";

            // Names the payload by its first main element only; an empty payload gives an empty
            // string.
            if (MainElements.Count > 0)
                ret += String.Format("{0}", MainElements[0].MainFldName.DeclaredName());

            return ret;
        }

        #endregion
    }
}
