/*
 * Names three test kinds, valued 0, 1 and 2 in declaration order.
 */
namespace TestCaseHelper
{
    public enum MiscTestEnum
    {
        Class_A_Adapter_Test,
        Class_B_Adapter_Test,
        OTHERS,
    }
}
