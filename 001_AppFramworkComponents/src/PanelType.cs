/*
 * Lists fifteen panel kinds. With no explicit values they take 0 to 14 in declaration order, so
 * reordering changes their integer values.
 */
using System.Windows.Forms;

namespace AppFramworkComponents
{
    public enum PanelType
    {
        PRE_REQUISITE,
        INSTRUMENT,
        TEST_CONDITION,
        TEST_SELECTION,
        CUSTOM,
        PROPERTIES,
        LIMITS,
        OPTIONS,
        TRIGGER,
        RUN,
        RESULT,
        EXPORT,
        REPORT,
        CUSTOM_RESULTS,
        SEARCH
    }
}
