/*
 * Offers a small jitter and output-level API whose setters do nothing and whose getters return
 * 0.0, without contacting any instrument.
 */
namespace AppFramworkComponents
{
    public class AgilentParBert
    {
        public void SetSj(double dSj)
        {
            
        }

        public double GetCurrentSj()
        {
            return 0.0;
        }

        public void SetRj(double dRj)
        {
           
        }

        public double GetCurrentRj()
        {
            return 0.0;
        }

        public void SetOutputLevel(double dLevel)
        {
         
        }

        public double GetCurrentOutputLevel()
        {
            return 0.0;
        }

        public void SetSj2Frequency(double dSjFrequency)
        {
            
        }
    }
}
