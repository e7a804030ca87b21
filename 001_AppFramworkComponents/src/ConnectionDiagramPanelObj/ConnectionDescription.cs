/*
 * Holds one connection-diagram entry (tag, description, image file and text) and expands
 * placeholders in strings. Each {name} is replaced with AppFrameWorkHelper.GetProperty(name), and
 * then each [name] with AppFrameWorkHelper.GetVar(name). Names may contain only letters, digits
 * and underscores.
 */
using System;
using System.Text.RegularExpressions;

namespace AppFramworkComponents.ConnectionDiagramPanelObj
{
    public class ConnectionDescription
    {
        public string Tag;
        public string Description;
        public string ConnectionImageFile;
        public string ConnectionText;
        /// <summary>
        /// Displays as the description followed by the tag in parentheses, e.g. Power(PWR).
        /// </summary>
        public override string ToString()
        {
            return Description + "(" + Tag + ")";
        }

        /// <summary>
        /// Expands the string passed in, not Tag; Tag only decides whether any work is done, so a
        /// null Tag yields an empty string. The [name] pass runs on the output of the {name} pass,
        /// so a property value that contains [x] is expanded as a variable too.
        /// </summary>
        public string GetModConnectionTag(string strModTag)
        {
            if (Tag == null)
            {
                return "";
            }

            Regex legRx = new Regex("{([A-Za-z_0-9]+)}");
            MatchCollection legmatches = legRx.Matches(strModTag);

            foreach (Match match in legmatches)
            {
                // Each match carries one capture, its whole text, and the Regex built from it
                // replaces every occurrence. Repeats of the same placeholder are therefore all
                // handled by the first match, and later matches find nothing left to replace.
                foreach (Capture item in match.Captures)
                {
                    Regex legrx = new Regex(item.Value.Replace("[", "\\[").Replace("]", "\\]"));

                    strModTag = legrx.Replace(strModTag, AppFrameWorkHelper.GetProperty(item.Value.Replace("{", "").Replace("}", "")));

                }
            }

            legRx = new Regex("\\[([A-Za-z_0-9]+)\\]");
            legmatches = legRx.Matches(strModTag);

            foreach (Match match in legmatches)
            {
                foreach (Capture item in match.Captures)
                {
                    Regex legrx = new Regex(item.Value.Replace("[", "\\[").Replace("]", "\\]"));

                    strModTag = legrx.Replace(strModTag, AppFrameWorkHelper.GetVar(item.Value.Replace("[", "").Replace("]", "")));

                }
            }
            return strModTag;
        }


        /// <summary>
        /// Does the same expansion on ConnectionText, but both passes take their matches from the
        /// unmodified ConnectionText. A [name] that appears only inside a substituted property
        /// value therefore stays as it is.
        /// </summary>
        public string GetModConnectionText()
        {
            if (ConnectionText == null)
            {
                return "";
            }

            string strModText = ConnectionText;
            Regex legRx = new Regex("{([A-Za-z_0-9]+)}");
            MatchCollection legmatches = legRx.Matches(ConnectionText);

            foreach (Match match in legmatches)
            {
                foreach (Capture item in match.Captures)
                {
                    Regex legrx = new Regex(item.Value);

                    strModText = legrx.Replace(strModText, AppFrameWorkHelper.GetProperty(item.Value.Replace("{", "").Replace("}", "")));

                }
            }

            legRx = new Regex("\\[([A-Za-z_0-9]+)\\]");
            legmatches = legRx.Matches(ConnectionText);

            foreach (Match match in legmatches)
            {
                foreach (Capture item in match.Captures)
                {
                    Regex legrx = new Regex(item.Value.Replace("[", "\\[").Replace("]", "\\]"));

                    strModText = legrx.Replace(strModText, AppFrameWorkHelper.GetVar(item.Value.Replace("[", "").Replace("]", "")));
                }
            }

            return strModText;
        }
    }
}
