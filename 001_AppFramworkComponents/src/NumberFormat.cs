/*
 * Lists number display formats with explicit values from HEX as 0 through ASCII as 4.
 */
using System;

namespace AppFramworkComponents
{
    public enum NumberFormat
    {
        HEX = 0,
        Decimal = 1,
        Binary = 2,
        Octal = 3,
        ASCII = 4
    }
}
