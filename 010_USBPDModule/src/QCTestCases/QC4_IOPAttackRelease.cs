/*
 * Two-state choice where Release is 0, which makes it the default value.
 */
namespace USB_PDModule.QCTestCases
{
    public enum QC4_IOPAttackRelease
    {
        Release,
        Attack
    }  
}
