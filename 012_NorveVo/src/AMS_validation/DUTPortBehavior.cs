/*
 * Tracks the DUT's data role, power role, VCONN source flag and EPR contract status across a
 * capture, keyed by the global message index where each change takes effect. PowerDataRoles holds
 * one snapshot and defaults to a UFP sink that is neither a VCONN source nor EPR capable.
 * DUTPortBehaviour stores snapshots through AddDUTPortBehaviourToDict and finds the one in force
 * at an index with GetDUTRoleForCurrentIndex. It also keeps a separate default data and power role
 * that UpdateDUTDefaultState sets.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using static SelvaDex.PDIFSharedMethods;

namespace NorveVo.AMS_validation
{
    public class PowerDataRoles
    {
        PD_PORT_Type _DataRole_DUT;
        Port_Power_Role _PowerRole_DUT;
        EPR_Contract_Status _EPRContract_Status;
        bool _IsVconnSource;
        public PowerDataRoles()
        {
            _IsVconnSource = false;
            _DataRole_DUT = SelvaDex.PD_PORT_Type.PD_PORT_TYPE_UFP;
            _PowerRole_DUT = SelvaDex.Port_Power_Role.PD_PORT_POWER_ROLE_SINK;
            _EPRContract_Status = EPR_Contract_Status.Not_EPR_Capable;
        }

        public PD_PORT_Type DataRole_DUT { get { return _DataRole_DUT; } }
        public Port_Power_Role PowerRole_DUT { get { return _PowerRole_DUT; } }
        public EPR_Contract_Status EPRContractStatus { get { return _EPRContract_Status; } }
        public bool IsVconnSource { get { return _IsVconnSource; } }
        /// <summary>
        /// Overwrites all four values at once, so a caller that omits the EPR status resets it to
        /// Not_EPR_Capable instead of keeping the earlier value.
        /// </summary>
        public void UpdatePowerDataRole(PD_PORT_Type DataRole_DUT, Port_Power_Role PowerRole_DUT, bool isVconnSrc, EPR_Contract_Status EPR_ContractStatus = EPR_Contract_Status.Not_EPR_Capable)
        {
            _DataRole_DUT = DataRole_DUT;
            _PowerRole_DUT = PowerRole_DUT;
            _IsVconnSource = isVconnSrc;
            _EPRContract_Status = EPR_ContractStatus;
        }
        public override string ToString()
        {
            return string.Format("{0} {1} IsVCSrc: {2} EPRState: {3}", DataRole_DUT.DeclaredName(), PowerRole_DUT.DeclaredName(), IsVconnSource, EPRContractStatus.DeclaredName());
        }
    }

    public class DUTPortBehaviour
    {
        PD_PORT_Type DUTDefDataRole;
        Port_Power_Role DUTDefPowerRole;
        /// <summary>
        /// Maps the global index where a role change was seen to the roles in force from there on;
        /// GetDUTDetails hands out this same dictionary.
        /// </summary>
        public Dictionary<int, PowerDataRoles> DictDUTDetails { get; private set; }

        public DUTPortBehaviour()
        {
            DictDUTDetails = new Dictionary<int, PowerDataRoles>();
            DUTDefDataRole = SelvaDex.PD_PORT_Type.PD_PORT_TYPE_UFP;
            DUTDefPowerRole = SelvaDex.Port_Power_Role.PD_PORT_POWER_ROLE_SINK;
        }
        public Dictionary<int, PowerDataRoles> GetDUTDetails { get { return DictDUTDetails; } }
        public PD_PORT_Type DUTDataRole { get { return DUTDefDataRole; } }
        public Port_Power_Role DUTPowerRole { get { return DUTDefPowerRole; } }

        public void AddDUTPortBehaviourToDict(int iGlobalActualInd, PowerDataRoles role)
        {
            // The first snapshot stored for an index wins; a later one for the same index is
            // dropped and only a debug line is logged.
            if (!DictDUTDetails.ContainsKey(iGlobalActualInd))
            {
                DictDUTDetails.Add(iGlobalActualInd, role);
                FWAppObj.FWHost.WriteToDebugLogger(FWAppObj.DebTyp, string.Format("DUT Behaviour -- Index: {0}, ROLE: {1} DataRole_DUT: {2} IsVconnSource: {3} PowerRole_DUT: {4}",
                    iGlobalActualInd, role.EPRContractStatus.DeclaredName(), role.DataRole_DUT.DeclaredName(), role.IsVconnSource, role.PowerRole_DUT.DeclaredName()));
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(FWAppObj.DebTyp, "PDMER -- AddDUTPortBehaviourToDict");
            }
        }

        public void UpdateDUTDefaultState(PD_PORT_Type data, Port_Power_Role pow)
        {
            // These defaults are kept apart from DictDUTDetails, and GetDUTRoleForCurrentIndex
            // does not read them.
            DUTDefPowerRole = pow;
            DUTDefDataRole = data;
        }
        public void GetDUTRoleForCurrentIndex(int globalIndex, out PowerDataRoles role)
        {
            role = new PowerDataRoles();
            try
            {
                // Keeps the last entry whose key is at or below globalIndex and stops at the first
                // larger key, so it relies on entries being enumerated in ascending key order.
                // With keys 0, 10 and 25 and globalIndex 12 it returns the roles stored at key 10.
                // With no key at or below the index, it returns the fresh default made above.
                foreach (KeyValuePair<int, PowerDataRoles> entry in DictDUTDetails)
                {
                    if (entry.Key <= globalIndex)
                        role = entry.Value;
                    else
                        break;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(FWAppObj.DebTyp, "PDStateMachine -> GetDUTRoleForCurrentIndex " + e.ToString());
            }
        }
    }
}
