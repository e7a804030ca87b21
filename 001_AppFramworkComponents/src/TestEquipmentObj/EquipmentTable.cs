/*
 * Holds a serializable list of equipment descriptions for one module, with helpers that treat a
 * missing list as empty.
 */
using System;
using System.Collections.Generic;
using AppFramworkComponents.DebugConsole;




namespace AppFramworkComponents.TestEquipmentObj
{
    [Serializable]
    public class EquimentTable
    {
        /// <summary>
        /// Stays null until the first AddEquipment. Every helper checks for that, so on a new table
        /// GetCount gives 0 and RemoveAll does nothing.
        /// </summary>
        public List<EquipmentInfo> EquipmentList;
        public String ModuleName { get; set; }
        public void AddEquipment(EquipmentInfo oEquipment)
        {
            if (this.EquipmentList == null)
            { 
                this.EquipmentList =new List<EquipmentInfo>();
            }

            EquipmentList.Add (oEquipment);
        }

        /// <summary>
        /// Matches by ID only, so two different objects with the same ID count as the same
        /// equipment.
        /// </summary>
        public Boolean Contains(EquipmentInfo oEquipment)
        {
            if (EquipmentList == null)
            {
                return false;
            }

            foreach (EquipmentInfo info in EquipmentList)
            {
                if (oEquipment.ID == info.ID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removal matches by object reference, because EquipmentInfo does not override Equals. An
        /// entry that Contains finds by ID is left in place unless it is the very same instance.
        /// </summary>
        public void RemoveEquipment (EquipmentInfo oEquipment)
        {
            if( this.EquipmentList !=null)
            {
                if (EquipmentList.Contains(oEquipment))
                {
                    EquipmentList.Remove(oEquipment);
                }
            }
        }

        public Int32 GetCount()
        {
            if (EquipmentList != null)
            {
                return EquipmentList.Count;
            }
            return 0;
        }
        public void RemoveAll()
        {
            if (EquipmentList != null)
            {
                EquipmentList.Clear();
            }
        }
    }

    [Serializable]
    public class EquipmentInfo
    {
        public String Name { get; set; }
        public String ID { get; set; }
        public String EquipmentType { get; set; }
        public String EquipmentAddress { get; set; }
        public List<String> SupportedVendors { get; set; }
        public List<List<String>> SupportedLib { get; set; }
        public String DeveloperKey;
        
    }
}
