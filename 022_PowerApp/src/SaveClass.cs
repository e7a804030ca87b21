using System;
using System.Collections.Generic;

namespace PowerApp
{
    /// <summary>
    /// Saved equipment configuration (PowerAppEquipmentConfig.xml): tester addresses, connected equipment, acquisition factor.
    /// </summary>
    [Serializable]
    public class SaveClass
    {
        public List<string> C2Addresses { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<ExternalEquipment.PowerAppEquipmentBase> ListOfEquipments { get; set; }
        public string AcquisitionFactor { get; set; }
    }
}
