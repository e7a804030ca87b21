/*
 * Declares the contract a framework control meets: an AppMode, hint text, a debug-only flag, a
 * property name, persisting, refreshing and clearing its value, and a change-event switch.
 */
using System.Windows.Forms;

namespace AppFramworkComponents.ControlObjects
{
    public interface IFWControls
    {
        AppFrameWork.AppMode AppMode { get; set; }

        string HintLabel { get; }

        string HintDescription { get; }

        bool DebugOnly { get; }

        string PropertyName { get; }

        void PersistSetting();

        void UpdateControlValue(bool initializing);

        void Clear();

        bool RaiseControlChangedEvent { get; set; }
    }
}
