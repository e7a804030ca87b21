/*
 * Turns a byte list into upper-case two-digit hex text with a comma after every byte, e.g. 0x0A
 * and 0xFF give "0A,FF,". Lists over 10000 bytes are split into four parts formatted on parallel
 * tasks and joined in order. Errors are logged and an empty or partly built string is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalibLibrary.Helper;

namespace CalibLibrary.SysData.FramHelper.Helper
{
    internal static class FramDecodeHelper
    {
        /// <summary>
        /// A printLength of zero or less, or larger than the list, means the whole list; otherwise
        /// only the first printLength bytes are formatted. A null list throws inside the try and
        /// yields an empty string.
        /// </summary>
        public static string ConvertBytesToString(List<byte> bufData, int printLength = -1)
        {
            var retString = string.Empty;
            var bufAll = new List<byte>();

            try
            {
                if (printLength <= 0)
                    printLength = bufData.Count;

                if (printLength > bufData.Count)
                    printLength = bufData.Count;

                if (printLength < bufData.Count)
                {
                    bufAll = new List<byte>(bufData.GetRange(0, printLength));
                }
                else
                {
                    bufAll.AddRange(bufData);
                }

                if (bufAll.Count > 10000)
                {
                    // The first three parts take Count / 4 bytes each and the fourth takes the
                    // rest, so no byte is lost: 10001 bytes split as 2500, 2500, 2500 and 2501.
                    var len = bufAll.Count / 4;
                    var bufOne = bufAll.GetRange(0, len);
                    bufAll.RemoveRange(0, len);
                    var t1 = Task.Run(() => { return ByteToStringInHexFormat(bufOne); });

                    var bufTwo = bufAll.GetRange(0, len);
                    bufAll.RemoveRange(0, len);
                    var t2 = Task.Run(() => { return ByteToStringInHexFormat(bufTwo); });

                    var bufThree = bufAll.GetRange(0, len);
                    bufAll.RemoveRange(0, len);
                    var t3 = Task.Run(() => { return ByteToStringInHexFormat(bufThree); });

                    var bufFour = bufAll.GetRange(0, bufAll.Count);
                    bufAll.Clear();
                    var t4 = Task.Run(() => { return ByteToStringInHexFormat(bufFour); });


                    // Joined in part order, so the text matches a sequential run whichever task
                    // finishes first.
                    var ret1 = t1.GetAwaiter().GetResult();
                    var ret2 = t2.GetAwaiter().GetResult();
                    var ret3 = t3.GetAwaiter().GetResult();
                    var ret4 = t4.GetAwaiter().GetResult();
                    retString = ret1 + ret2 + ret3 + ret4;
                }
                else
                {
                    retString = ByteToStringInHexFormat(bufAll);
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("ConvertBytesToString", ex);
            }
            return retString;
        }

        private static string ByteToStringInHexFormat(List<byte> data)
        {
            var stringFormat = string.Empty;
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    // Each byte adds three characters, e.g. 5 becomes "05,".
                    stringFormat += $"{data[i].ToString("X").ToUpper().PadLeft(2, '0') + ","}";
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("ByteToStringInHexFormat", ex);
            }
            return stringFormat;
        }

    }
}
