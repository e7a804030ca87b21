namespace AppFrameWork
{
    /// <summary>
    /// Helpers the parts call on strings and values.
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// Makes a date/time text usable in a file or folder name: '/' and ':' become '_'.
        /// </summary>
        public static string ToFolderPath(string text)
        {
            return text.Replace('/', '_').Replace(':', '_');
        }

        /// <summary>
        /// Cuts the value to 3 decimals toward zero (1.23456 gives 1.234).
        /// </summary>
        public static double RoundOff3digits(this double value)
        {
            return (double)(int)(value * 1000) / 1000;
        }

        /// <summary>
        /// Cuts the value to the given decimals toward zero and shows exactly that many (1.23456, 3 gives "1.234").
        /// </summary>
        public static string GetDecimalWithoutRounding(this double value, int decimals)
        {
            decimal factor = (decimal)System.Math.Pow(10, decimals);
            return (System.Math.Truncate((decimal)value * factor) / factor).ToString("F" + decimals);
        }
    }
}
