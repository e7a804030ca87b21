/*
 * Describes one cable's IR drop setup: its location, type, name, verification value, and VBUS, CC1
 * and CC2 resistances for port A and port B. The constructor sets every value once, and most
 * properties have private setters, so they stay fixed after construction. The UI cable type is not
 * passed in. A SharedIRDropHelper maps the cable type to it.
 */
using System;
using SelvaDex;

namespace BeltaRex.SysData
{
    public class CustomizedCableIRDrop
    {
        public IrDropCableLocation CableLocation { get; private set; }
        public CableType Type { get; private set; }
        public string CableName;
        /// <summary>
        /// Read-only and set only by the constructor, from the helper's mapping of Type.
        /// </summary>
        public AppFrameWork.TestCable CableType_UI { get; private set; }
        public int CableVerificationBit { get; private set; }
        public int VBUSresistancePA { get; private set; }
        public int CC1ResistncePA { get; private set; }
        public int CC2ResistancePA { get; private set; }
        public int VBUSresistancePB { get; private set; }
        public int CC1ResistncePB { get; private set; }
        public int CC2ResistancePB { get; private set; }
        /// <summary>
        /// A public field the constructor sets to zero; callers write to it directly.
        /// </summary>
        public int VbusImpedance;
        public SharedIRDropHelper objIRhelper { get; set; }

        /// <summary>
        /// The parameters come in VBUS, CC1, CC2 order for port A and then for port B, and each
        /// maps to the property with the matching name.
        /// </summary>
        public CustomizedCableIRDrop(CableType cableType, IrDropCableLocation cableLocation,
                  string cableName, int cableVerification, int vbusPA, int cc1PA, int cc2PA,
                               int vbusPB, int cc1PB, int cc2PB)
        {

            CableLocation = cableLocation;
            Type = cableType;
            CableName = cableName;
            CableVerificationBit = cableVerification;
            VBUSresistancePA = vbusPA;
            CC1ResistncePA = cc1PA;
            CC2ResistancePA = cc2PA;
            VBUSresistancePB = vbusPB;
            CC1ResistncePB = cc1PB;
            CC2ResistancePB = cc2PB;
            VbusImpedance = 0;
            objIRhelper = new SelvaDex.SharedIRDropHelper();
            // Type must already be assigned at this point, because the helper maps it to the UI
            // cable type; moving this above the Type assignment would map the enum's default value
            // instead.
            CableType_UI = objIRhelper.Fetch_SimilarCableType(Type);

        }
    }
}
