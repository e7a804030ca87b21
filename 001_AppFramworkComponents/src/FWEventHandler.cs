/*
 * Provides overridable hooks for application, run, test and control events. Every method here is
 * empty, so a subclass overrides only the events it needs, and the rest do nothing when raised.
 */
namespace AppFramworkComponents
{
    public class FWEventHandler
    {
        public virtual void OnPropertiesLoaded()
        {
            //Executed after App properties loaded
        }

        public virtual void OnAppStarted()
        { 
            //Executed after loading all Login users
        }

        public virtual void OnAppEnded()
        {
            //Executed before Application ends           
        }

        public virtual void OnRunStarted()
        {
            //Executed Just before test started
        }

        public virtual void OnUserStopped()
        {
            //Executed when User Stop the test
        }

        public virtual void OnTestStarted(string strTestTag)
        {
            //Executed each test got started
        }

        public virtual void OnTestConditionChanged()
        {
            //Executed when test condition changed
        }

        public virtual void OnStressTestConditionChanged()
        {
            //Executed when stress test condition changed
        }
        public virtual void OnStressConditonRunEnded()
        {
            //Executed when a stress condition run ended
        }


        public virtual void OnRunEnded()
        {
            //Executed Just before Run ended
        }

        public virtual void OnTestEnded(string strTestTag)
        {
            //Executed each test got ended
        }

        public virtual void OnTestGroupChanged(string strTestGroup)
        {
            //Executed when Test Group is changed by user
        }

        /// <summary>
        /// Receives only the control's name; FWAppControl.GetControl can turn it into a snapshot of
        /// the control's name and text.
        /// </summary>
        public virtual void OnControlChanged(string strControlName)
        {
            //Executed when an App control value is changed
        }


        /// <summary>
        /// Catch-all hook. The event is identified only by its name string and oObject carries any
        /// payload, so an override must check the name and cast the object itself.
        /// </summary>
        public virtual void OnCustomEvent(string EventName, object oObject)
        {

        }

    }
}
