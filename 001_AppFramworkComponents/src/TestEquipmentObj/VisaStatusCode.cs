namespace AppFramworkComponents.TestEquipmentObj
{
    /// <summary>Status codes the VISA library returns.</summary>
    public static class VisaStatusCode
    {
        public const int VI_SUCCESS = 0;
    }
}
