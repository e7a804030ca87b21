/*
 * Common equipment contract: connect and disconnect reporting success, queries for address, name
 * and status, and state load and save.
 */
namespace PowerApp
{
    interface PowerAppCompatibleEquipment
    {
        bool Connect();
        bool Disconnect();

        string GetIPAddress();
        string GetEquipmentName();
        string GetEquipmentStatus();
        bool GetEquipmentConnectionStatus();
        void LoadState();
        void SaveState();
    }
}
