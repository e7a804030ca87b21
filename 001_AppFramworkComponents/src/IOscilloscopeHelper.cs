/*
 * Describes a pluggable helper that gets an oscilloscope through Initialize and string parameter
 * lists through Perform.
 */
using System.Collections.Generic;

namespace AppFramworkComponents
{
    public interface IOscilloscopeHelper
    {
        void Perform(List<string> helperParams);
        void Initialize(IOscilloscope objOscillocope);
    }
}
