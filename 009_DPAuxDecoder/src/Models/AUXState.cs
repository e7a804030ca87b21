/*
 * Tracks link-training state per lane, holding CR, EQ and SL elements keyed by LaneIndex, along
 * with the latest value of each DPCD subfield. Lanes are added once and then updated in place, and
 * updates skip any element whose description is empty, so a partial update keeps the earlier
 * values. GetLTStatus checks whether every lane in a 1-, 2- or 4-lane set has a nonzero value, and
 * GetDetails and GetLTDetails format text summaries.
 */
using System.Collections.Generic;
using SelvaDex.DPEnum;

namespace DPAuxDecoder.Models
{
    public class AUXState
    {
        public Dictionary<Enums.LaneIndex, LaneDetail> LaneDet { get; private set; }

        public Dictionary<Enums.DPCDSubFields, AUXStElement> DPCDSubFldVal { get; private set; }
        public AUXState()
        {
            LaneDet = new Dictionary<Enums.LaneIndex, LaneDetail>();
            DPCDSubFldVal = new Dictionary<Enums.DPCDSubFields, AUXStElement>();
        }

        public void AddLaneDetail(Enums.LaneIndex key, LaneDetail laneDet)
        {
            // Dictionary.Add throws on a lane that already exists; existing lanes must go through
            // UpdateLaneDetail.
            this.LaneDet.Add(key, laneDet);
        }

        public void UpdateLaneDetail(Enums.LaneIndex key, LaneDetail laneDet)
        {

            // An unknown key changes nothing and adds no lane; a matching lane's LaneDetail object
            // is changed in place.
            foreach (KeyValuePair<Enums.LaneIndex, LaneDetail> kvp in this.LaneDet)
            {
                if (kvp.Key == key)
                    kvp.Value.UpdateLaneDetail(laneDet.CR, laneDet.EQ, laneDet.SL);
            }
        }

        /// <summary>
        /// Only the first true flag counts, in the order CR, EQ, SL; with no flag set, the result
        /// is empty. Each description is followed by two spaces, in dictionary enumeration order.
        /// </summary>
        public string GetDetails( bool IsCR = false, bool IsEQ = false, bool IsSL = false )
        {
            string strDet = "";

            foreach (KeyValuePair<Enums.LaneIndex, LaneDetail> kvp in this.LaneDet)
            {
                if (IsCR)
                {
                    strDet = strDet + kvp.Value.CR.Desc + "  ";
                }
                else if (IsEQ)
                {
                    strDet = strDet + kvp.Value.EQ.Desc + "  ";
                }
                else if (IsSL)
                {
                    strDet = strDet + kvp.Value.SL.Desc + "  ";
                }
            }
            return strDet;
        }

        /// <summary>
        /// A lane count other than 1, 2 or 4 returns false. Lanes missing from LaneDet are not
        /// checked, and only a value of 0 fails, so an unset -1 passes. With 2 lanes, where Lane0
        /// has CR 1 and Lane1 has CR 0, the result is false.
        /// </summary>
        public bool GetLTStatus( int LaneCnt, bool IsCR = false, bool IsEQ = false, bool IsSL = false )
        {
            bool LTStatusOfAllLanes = true;
            List<Enums.LaneIndex> laneList = new List<Enums.LaneIndex>();
            if (LaneCnt == 1)
            {
                laneList.Add(Enums.LaneIndex.Lane0);
            }
            else if (LaneCnt == 2)
            {
                laneList.Add(Enums.LaneIndex.Lane0);
                laneList.Add(Enums.LaneIndex.Lane1);
            }
            else if (LaneCnt == 4)
            {
                laneList.Add(Enums.LaneIndex.Lane0);
                laneList.Add(Enums.LaneIndex.Lane1);
                laneList.Add(Enums.LaneIndex.Lane2);
                laneList.Add(Enums.LaneIndex.Lane3);
            }
            else
            {
                LTStatusOfAllLanes = false;
                return LTStatusOfAllLanes;
            }

            foreach (KeyValuePair<Enums.LaneIndex, LaneDetail> kvp in this.LaneDet)
            {
                if (laneList.Contains( kvp.Key ))
                {
                    if (IsCR)
                    {
                        if (kvp.Value.CR.Value == 0)
                        {
                            LTStatusOfAllLanes = false;
                            break;
                        }
                    }
                    else if (IsEQ)
                    {
                        if (kvp.Value.EQ.Value == 0)
                        {
                            LTStatusOfAllLanes = false;
                            break;
                        }
                    }
                    else if (IsSL)
                    {
                        if (kvp.Value.SL.Value == 0)
                        {
                            LTStatusOfAllLanes = false;
                            break;
                        }
                    }
                }
            }
            return LTStatusOfAllLanes;
        }
        public void AddSubField(Enums.DPCDSubFields fld, string desc, int value )
        {
            // An empty description is ignored; a subfield already present is overwritten, so the
            // latest value wins.
            if (!desc.Equals(""))
            {
                AUXStElement aux = new AUXStElement(value, desc);
                if (DPCDSubFldVal.ContainsKey(fld))
                    DPCDSubFldVal[fld] = aux;
                else
                    this.DPCDSubFldVal.Add(fld, aux);
            }
        }

        /// <summary>
        /// Lanes whose value is exactly 1 go into the "=1(" group, and all others, including unset
        /// -1, go into the "=0(" group. With Lane0 at 1 and Lane1 at 0, the result is "CR=1(Lane0),
        /// CR=0(Lane1)".
        /// </summary>
        public string GetLTDetails( bool IsCR = false, bool IsEQ = false, bool IsSL = false )
        {

            string crDet = "CR=0(";
            string crDetLT = "CR=1(";
            if( IsEQ )
            {
                crDet = "EQ=0(";
                crDetLT = "EQ=1(";
            }
            else if( IsSL )
            {
                crDet = "SL=0(";
                crDetLT = "SL=1(";
            }

            foreach (KeyValuePair<Enums.LaneIndex, LaneDetail> kvp in this.LaneDet)
            {
                int valToCheck = 0;
                if (IsCR)
                {
                    valToCheck = kvp.Value.CR.Value;
                }
                else if (IsEQ)
                {
                    valToCheck = kvp.Value.EQ.Value;
                }
                else if (IsSL)
                {
                    valToCheck = kvp.Value.SL.Value;
                }
                if (valToCheck == 1)
                    crDetLT += string.Format("{0},", kvp.Key);
                else
                    crDet += string.Format("{0},", kvp.Key);

            }
            // The trailing comma is removed only when the group has at least one lane, so an empty
            // group prints as "CR=0()".
            if(crDet.Contains( "," ))
                crDet = crDet.Remove( crDet.Length - 1, 1 );
            if (crDetLT.Contains(","))
                crDetLT = crDetLT.Remove(crDetLT.Length - 1, 1);
            crDet += ")";
            crDetLT += ")";

            return crDetLT + ", " + crDet;
        }
    }

    /// <summary>
    /// Each lane starts with three unset elements (-1, ""), and an incoming element replaces a
    /// stored one only when its description is nonempty.
    /// </summary>
    public class LaneDetail
    {
        private AUXStElement m_CR = null;
        public AUXStElement CR
        {
            get { return m_CR; }
        }

        private AUXStElement m_EQ = null;
        public AUXStElement EQ
        {
            get { return m_EQ; }
        }

        private AUXStElement m_SL = null;
        public AUXStElement SL
        {
            get { return m_SL; }
        }

        public LaneDetail( AUXStElement cR, AUXStElement eQ, AUXStElement sL ) {
            m_CR = new AUXStElement();
            m_EQ = new AUXStElement();
            m_SL = new AUXStElement();
            UpdateProp( ref m_CR, cR );
            UpdateProp( ref m_EQ, eQ );
            UpdateProp( ref m_SL, sL );
        }

        private void UpdateProp( ref AUXStElement prop, AUXStElement val )
        {
            // val must not be null; an empty Desc keeps the current element, and otherwise the
            // stored reference becomes val itself.
            prop = val.Desc.Equals("") ? prop : val;
        }

        public void UpdateLaneDetail( AUXStElement cR, AUXStElement eQ, AUXStElement sL )
        {
            UpdateProp( ref this.m_CR, cR );
            UpdateProp( ref this.m_EQ, eQ );
            UpdateProp( ref this.m_SL, sL );
        }
    }

    /// <summary>
    /// Value -1 with an empty Desc marks an element as unset; the empty Desc is what LaneDetail and
    /// AddSubField treat as no data.
    /// </summary>
    public class AUXStElement
    {
        public int Value = -1;
        public string Desc = "";

        public AUXStElement()
        {
            Value = -1;
            Desc = "";
        }

        public AUXStElement( int value, string desc )
        {
            Value = value;
            Desc = desc;
        }
    }
}
