using System.Collections.Generic;

namespace AppFramworkComponents
{
    /// <summary>
    /// Mirrors IOscilloscopeHelper and is held in the TriggerHelper property of IOscilloscope.
    /// </summary>
    public interface IOscilloscopeTriggerHelper
    {
        void Perform(List<string> triggerParams);
        void Initialize(IOscilloscope objOscillocope);
    }
}
