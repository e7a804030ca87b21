/*
 * Four signal kinds; NONE is last, so an unset value reads QD.
 */
namespace AppFrameWork.RTDataModel
{
    public enum RTSignalType
    {
        QD,
        LSADC,
        HSADC,
        NONE
    }
}
