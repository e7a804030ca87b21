using System.Collections.Generic;
using System.Windows.Forms;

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
        /// Rounds up (toward +infinity) to the given decimals: 1.231, 2 gives 1.24.
        /// </summary>
        public static double RoundUp(this double value, int decimals)
        {
            double factor = System.Math.Pow(10, decimals);
            return System.Math.Ceiling(value * factor) / factor;
        }

        /// <summary>
        /// Rounds down (toward -infinity) to the given decimals: 1.239, 2 gives 1.23.
        /// </summary>
        public static double RoundDown(this double value, int decimals)
        {
            double factor = System.Math.Pow(10, decimals);
            return System.Math.Floor(value * factor) / factor;
        }

        /// <summary>
        /// Cuts the value to the given decimals toward zero and shows exactly that many (1.23456, 3 gives "1.234").
        /// </summary>
        public static string GetDecimalWithoutRounding(this double value, int decimals)
        {
            decimal factor = (decimal)System.Math.Pow(10, decimals);
            return (System.Math.Truncate((decimal)value * factor) / factor).ToString("F" + decimals);
        }

        // The ShowMessage forms below take the argument names some callers use. They are extensions, not Host
        // overloads, so calls the Host methods already take never become ambiguous between the two.

        /// <summary>Message box; a positive timerDelay closes it after that many seconds.</summary>
        public static DialogResult ShowMessage(this Host host, string strMsg, string strMsgTitle = null, MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.Asterisk, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, int timerDelay = 0, List<string> comboItems = null)
        {
            return host.ShowMessage(strMsg, strMsgTitle, buttons, icon, defaultButton, comboBoxEntries: comboItems, bEnableTimer: timerDelay > 0, timercount_Sec: timerDelay > 0 ? timerDelay : 15);
        }

        /// <summary>Message box that closes itself after timercount_Sec seconds when bEnableTimer is set.</summary>
        public static DialogResult ShowMessage(this Host host, string strMsg, string strMsgTitle, MessageBoxButtons buttons, MessageBoxIcon icon, bool bEnableTimer, int timercount_Sec)
        {
            return host.ShowMessage(strMsg, strMsgTitle, buttons, icon, bEnableTimer: bEnableTimer, timercount_Sec: timercount_Sec);
        }

        /// <summary>Message box titled Name; the answer as a ResponseButton (same numbers as DialogResult).</summary>
        public static ResponseButton ShowMessage(this Host host, string strMsg, string Name = null, MessageBoxIcon Icon = MessageBoxIcon.Asterisk)
        {
            return (ResponseButton)host.ShowMessage(strMsg, Name, msgIcon: Icon);
        }

        /// <summary>Message box with a picture; the web message has no video or check box, so videodurationinminutes and chckMsg are not shown.</summary>
        public static WebUIMessageReply ShowMessage(this Host host, string strMsg, string image, string strMsgTitle, int videodurationinminutes = 0, MessageBoxButtons option = MessageBoxButtons.OK,
            MessageBoxIcon messageBoxIcon = MessageBoxIcon.Asterisk, bool chckMsg = false, ResponseButton responseButton = ResponseButton.No)
        {
            return host.ShowMessage(strMsg, image, strMsgTitle, option, messageBoxIcon, defbutton: responseButton);
        }

        /// <summary>The message box with a picture, under the Info* argument names the system update uses.</summary>
        public static WebUIMessageReply ShowMessage(this Host host, string InfoDescription, string InfoImageName, string InfoTitle, MessageBoxButtons InfoButtons, MessageBoxIcon InfoIcon,
            MessageBoxDefaultButton InfoDefaultButton = MessageBoxDefaultButton.Button1, bool InfoRight2Left = false, ResponseButton ButtonVisiblity = ResponseButton.No, int BoxWidth = 400, int ControllerIndex = 0, string Message = "", bool showConfirmation = false)
        {
            return host.ShowMessage(InfoDescription, InfoImageName, InfoTitle, InfoButtons, InfoIcon, InfoDefaultButton, InfoRight2Left, ButtonVisiblity, BoxWidth, ControllerIndex, Message, showConfirmation);
        }

        /// <summary>The message box with a progress bar: the web message shows it as its spinner, with KeyWordMessage as the spinner text (an empty text clears it).</summary>
        public static WebUIMessageReply ShowMessage(this Host host, string strMsg, string image, string strMsgTitle, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, bool bEnableTimer, ResponseButton responseButton, ProgressBarType progressBarType, string KeyWordMessage)
        {
            return host.ShowMessage(strMsg, image, strMsgTitle, buttons, icon, defaultButton, bEnableTimer, responseButton, iSpinnerId: (int)progressBarType, strSpinDesc: KeyWordMessage);
        }

        /// <summary>The plain message box; the web message has no right-to-left layout, so rigthToLeft is not shown.</summary>
        public static DialogResult ShowMessage(this Host host, string strMsg, string strMsgTitle, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options, bool rigthToLeft)
        {
            return host.ShowMessage(strMsg, strMsgTitle, buttons, icon, defaultButton, options);
        }
    }

    /// <summary>Progress bar of a message box: the number is the web page's spinner id (11, the "please wait" spinner the controller self-test shows).</summary>
    public enum ProgressBarType { MARQUEE = 11 }
}
