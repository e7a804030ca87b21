/*
 * Declares the streaming side of a signal with no access modifier, so it is internal to its
 * assembly. It covers setting the scaling and sample properties, adding raw int samples with time
 * stamps, resetting, and looking up values by time or times by value.
 */
namespace AppFrameWork
{
    interface IStreamSignal
    {
        bool SetStreamProperties(long streamStartTimeStamp, double ADCsampleRate, int subSampleRatio, int TimeStampIncrementPerSample, short bitsPerSample, double offset, double multiplyer, bool IscurrentFactor, bool InterpolateSamples, int channelNumber);

        bool InitializeStreamer();

        bool AddPoints(int[] data, int length, double startTimeStamp);

        bool AddPoints(int data, double startTimeStamp);

        bool ResetStream();

        bool AddQuantizationData(double timeStamp, int data);

        double GetValueAtTime(double timestamp);

        double GetTimeStampForValue(double startTime, double stopTime, double sampleValue, bool isPositiveMovement);
    }
}
