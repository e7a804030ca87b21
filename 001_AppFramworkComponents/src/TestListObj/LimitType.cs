/*
 * Enumerates limit comparison kinds: ranges, one-sided bounds, equality, true/false and Dynamic.
 */
using System;
using System.Windows.Forms;

namespace AppFramworkComponents.TestListObj

{
    public enum LimitType
    {
        Range,
        RangeEqual,
        LessThan,
        LessThanEqual,
        GreaterThan,
        GreaterThanEqual,
        Equal,
        TrueFalse,
        Dynamic
    }
}
