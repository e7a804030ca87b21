/*
 * String helpers callable from scripts; every argument, including numbers, arrives as a string.
 * Numeric arguments are parsed inside a try block, so bad numbers, null input and out-of-range
 * indexes return an empty string rather than throwing.
 */
using System;
using AppFramworkComponents;

namespace RunScript
{
    public class StringFunctions
    {
        #region STRING OPERATION
        [RunScript(true)]
        public static string Join(string strInput1, string strInput2)
        {
            // Concatenation treats null as empty, so Join(null, "x") gives "x".
            return strInput1 + strInput2;

        }

        [RunScript(true)]
        public static string SplitAndGet(string strInput, string strSplit, string intIndexOfArrayToTake)
        {
            try
            {
                // A separator written as char(n) is turned into that character code: "char(44)"
                // becomes a comma, so splitting "a,b,c" with index "1" gives "b". Every ")" is
                // removed, not just the last one.
                if (strSplit.IndexOf("char(") != -1)
                {
                    string strConvertedSplit = strSplit.Replace("char(", "").Replace(")", "");
                    int intValue = int.Parse(strConvertedSplit);
                    char chrSplit = (char)intValue;

                    string[] strReturn = strInput.Split(chrSplit);

                    int intIndexArray = int.Parse(intIndexOfArrayToTake);

                    // An index past the end returns an empty string. A negative index passes this
                    // check, then throws and is caught, giving an empty string too.
                    if (strReturn.Length > intIndexArray)
                    {
                        return strReturn[intIndexArray];
                    }
                }
                else
                {
                    // Splits on the whole separator string and keeps empty entries: "a;;b" split
                    // on ";" gives a, an empty string, and b.
                    string[] strReturn = strInput.Split(new string[] { strSplit }, StringSplitOptions.None);

                    int intIndexArray = int.Parse(intIndexOfArrayToTake);

                    if (strReturn.Length > intIndexArray)
                    {
                        return strReturn[intIndexArray];
                    }
                }

                return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }

        [RunScript(true)]
        public static string SubString(string strInput, string StartIndex, string Length)
        {
            try
            {
                // "abcdef" with start "2" and length "3" gives "cde". A range past the end throws
                // and returns an empty string.
                return strInput.Substring(int.Parse(StartIndex), int.Parse(Length));
            }
            catch (Exception e)
            {
                return "";
            }

        }

        [RunScript(true)]
        public static string Replace(string strInput, string ToReplace, string ReplaceWith)
        {

            try
            {
                // An empty or null ToReplace throws and gives an empty string; a null ReplaceWith
                // removes each match.
                return strInput.Replace(ToReplace, ReplaceWith);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        [RunScript(true)]
        public static string IndexOf(string strInput, string SearchChar, string StartIndex)
        {
            try
            {
                int intStartIndex = 0;
                // An empty StartIndex means 0. A null StartIndex fails int.Parse and returns an
                // empty string.
                if (StartIndex != "") intStartIndex = int.Parse(StartIndex);
                // SearchChar must be exactly one character, or char.Parse throws. "hello", "l", ""
                // gives "2", and no match gives "-1".
                char chrSearChar = char.Parse(SearchChar);

                int intIndexOf = strInput.IndexOf(chrSearChar, intStartIndex);

                return intIndexOf.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        #endregion
    }
}
