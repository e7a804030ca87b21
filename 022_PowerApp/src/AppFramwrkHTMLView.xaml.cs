namespace PowerApp
{
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// Class EquipmentInfo.
    /// </summary>
    public class EquipmentInfo
    {
        public int Id { get; set; }

        /// <summary>
        /// EquipmentName, EquipmentID and EquipmentAddress are read-only views of module_name,
        /// module_id and module_connection_string.
        /// </summary>
        public string module_name { get; set; }
        public string module_id { get; set; }
        public string module_description { get; set; }
        public string module_connection_string { get; set; }
        public string module_type { get; set; }
        public string vendor { get; set; }
        public string equipment_lib { get; set; }
        /// <summary>
        /// status and EquipmentStatus are stored separately, so setting one does not change the
        /// other.
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// Gets the name of the equipment.
        /// </summary>
        /// <value>The name of the equipment.</value>
        public string EquipmentName { get { return this.module_name; } }
        /// <summary>
        /// Gets the identifier of the equipment.
        /// </summary>
        /// <value>The identifier of the equipment.</value>
        public string EquipmentID { get { return this.module_id; } }
        /// <summary>
        /// Gets the address of the equipment.
        /// </summary>
        /// <value>The address of the equipment.</value>
        public string EquipmentAddress { get { return this.module_connection_string; } }
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string EquipmentStatus { get; set; }
        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string EquipmentVersion { get; set; }
    }
}
