/*
 * Carries the parameters of one waveform file: sample scaling values (sample interval, vertical
 * gain, offset and multiplier, record length, trigger position and delay) and a table of byte
 * offsets at which a reader would find header fields and sample data. The constructor loads one
 * set of defaults, and assigning WfmType replaces the scaling values and the offset table with the
 * set for that type. The two sets differ: an object whose WfmType was never assigned reports
 * DataStartOffset 0 and YVerticalDivison 1, while assigning WfmType = 1 gives 804 and 256.
 * CsvWfmFormat builds one per parsed header and fills only SampleInterval and RecordLength.
 */
#nullable disable
using System;
namespace AppFrameWork
{
public class CsvWfmFileDescriptor
{
private int m_NumberOfBytesPerSample;  // Number of bytes per data point
private int m_LengthTillEOF;    // total length of the file

private bool m_IsFastFrameCapture;          // Flag to check if waveform has multiple frames

private int m_CurveBufferStartLocation;     // Location of the start of curve buffer

private double m_TriggerPosition;            // Trigger Position
private double m_TriggerDelay;              // Trigger Delay
private double m_VerticalGain;                 // Vertical Gain
private double m_YVerticalDivison;              // Vertical Division
/// <summary>
/// Selects which offset table the WfmType setter loads; the constructor stores 1 here without
/// running that setter.
/// </summary>
private int m_WfmType;
private double m_SampleInterval;             // Sample Interval
private double m_YOffset;                    //Yoffset
private double m_YMult;                      //YMult
private Int64 m_RecordLength;                 // Record Length of the Data
private bool m_IsFastAcqWfm;                // Flag to check if this is a fast Acq Waveform
private int m_OffsetToEOFLocation;          // Offset to the EOF location
private int m_OffsetToBytePerPoint;         // Offset to the Byte per point
private int m_OffsetToCurveBuffer;          // Offset to the Curve Buffer
private int m_OffsetToVerticalGain;         // Offset to the VerticalGain
private int m_OffsetToVertOffset;           // Offset to the vertical offset
private int m_OffsetToTriggerPosition;      // Offset to the trigger position
private int m_OffsetToTriggerDelay;         // Offset to the trigger delay
private int m_OffsetToSampleInterval;       // Offset to the Sample interval
private int m_OffsetToRecordLength;         // Offset to the record length
private int m_DataStartOffset; //Offset to Data
private double m_OffsetToTotalVerticalDivision; //Offset to Total Vertical divsion
private int m_FastAcqNumberOfFrames;        // Number of Frames
private int m_OffsetToFFDetails;            // Offset to the FastFrame
private int m_OffsetToNumberOFAcqFastFrames;//Offset to Number of FastAcq Frames
private int m_OffsetToFastFrameTriggerTimeStamp;//Offset to Trigger time of Frame


/// <summary>
/// CsvWfmFormat multiplies this by a sample index and adds DataStartOffset to get the byte position
/// it seeks to. With the default of 1, that position is DataStartOffset plus the index.
/// </summary>
public int NumberOfBytesPerSample
{
    get { return m_NumberOfBytesPerSample; }
    set { m_NumberOfBytesPerSample = value; }
}

public int LengthTillEOF
{
    get { return m_LengthTillEOF; }
    set { m_LengthTillEOF = value; }
}
private bool IsFastFrameCapture
{
    get { return m_IsFastFrameCapture; }
    set { m_IsFastFrameCapture = value; }
}

public int CurveBufferStartLocation
{
    get { return m_CurveBufferStartLocation; }
    set { m_CurveBufferStartLocation = value; }
}


public double TriggerPosition
{
    get { return m_TriggerPosition; }
    set { m_TriggerPosition = value; }
}

public double TriggerDelay
{
    get { return m_TriggerDelay; }
    set { m_TriggerDelay = value; }
}


public double YVerticalDivison
{
    get { return m_YVerticalDivison; }
    set { m_YVerticalDivison = value; }
}


public double VerticalGain
{
    get { return m_VerticalGain; }
    set { m_VerticalGain = value; }
}

/// <summary>
/// These defaults stay in effect until WfmType is assigned. CsvWfmFormat never assigns WfmType, so
/// its reads use these values, including DataStartOffset 0.
/// </summary>
public CsvWfmFileDescriptor()
{
    //Tek Wfm 1 Defaults
    m_WfmType = 1;
    m_SampleInterval = 1;
    m_YMult = 1;
    m_VerticalGain = 1;
    m_YOffset = 0;
    m_LengthTillEOF = 0;
    m_NumberOfBytesPerSample = 1;
    // A record length of 1000 stays in place whenever a parsed header has no usable record length
    // line.
    m_RecordLength = 1000;
    m_LengthTillEOF = 0;
    m_IsFastFrameCapture = false;
    m_CurveBufferStartLocation = 0;
    m_TriggerPosition = 0;

    // File Specific Points
    m_OffsetToEOFLocation = 11;
    m_OffsetToBytePerPoint = 15;
    m_OffsetToCurveBuffer = 16;
    m_OffsetToVerticalGain = 166;
    m_OffsetToVertOffset = 174;
    m_OffsetToTriggerPosition = 306;
    m_OffsetToTriggerDelay = 314;
    m_OffsetToSampleInterval = 478;
    m_OffsetToRecordLength = 494;
    m_DataStartOffset = 0;
    m_OffsetToNumberOFAcqFastFrames = 72;
    m_OffsetToFFDetails = 78;
    m_OffsetToNumberOFAcqFastFrames = 150;
    m_OffsetToFastFrameTriggerTimeStamp = 820;
    m_YVerticalDivison = 1;
}

/// <summary>
/// The setter overwrites YMult, YOffset, YVerticalDivison and SampleInterval as well as the byte
/// offsets. Assign WfmType before setting those values, or they are lost.
/// </summary>
public int WfmType
{
    get { return m_WfmType; }
    set
    {
        m_WfmType = value;
        m_YMult = 1;
        m_YOffset = 0;
        m_YVerticalDivison = 256;
        m_SampleInterval = 1;

        //TektronixWfm1 File Specific Points
        m_OffsetToEOFLocation = 11;
        m_OffsetToBytePerPoint = 15;
        m_OffsetToCurveBuffer = 16;
        m_OffsetToVerticalGain = 166;
        m_OffsetToVertOffset = 174;
        m_OffsetToTriggerPosition = 306;
        m_OffsetToTriggerDelay = 314;
        m_OffsetToSampleInterval = 478;
        m_OffsetToRecordLength = 494;
        m_DataStartOffset = 804;
        m_OffsetToNumberOFAcqFastFrames = 72;
        m_OffsetToFFDetails = 78;
        m_OffsetToNumberOFAcqFastFrames = 150;
        m_OffsetToFastFrameTriggerTimeStamp = 820;
        // Type 2 moves each overridden offset 2 bytes later than the base table, for example
        // vertical gain 166 to 168 and data start 804 to 806. The EOF, bytes-per-point,
        // curve-buffer, FF details and fast-frame count offsets stay as in the base table.
        if (m_WfmType == 2)
        {
            m_YVerticalDivison = 1;
            m_OffsetToVerticalGain = 168;
            m_OffsetToVertOffset = 176;
            m_OffsetToTriggerPosition = 308;
            m_OffsetToTriggerDelay = 316;
            m_OffsetToSampleInterval = 480;
            m_OffsetToRecordLength = 496;
            m_DataStartOffset = 806;
            m_OffsetToFastFrameTriggerTimeStamp = 822;
        }
        else if (m_WfmType == 3)
        {
            // Type 3 shifts the first two offsets by 2 like type 2 but moves later ones further.
            // For example, trigger position goes to 312 (base 306) and record length to 504 (base
            // 494).
            m_YVerticalDivison = 1;
            m_OffsetToVerticalGain = 168;
            m_OffsetToVertOffset = 176;
            m_OffsetToTriggerPosition = 312;
            m_OffsetToTriggerDelay = 320;
            m_OffsetToSampleInterval = 488;
            m_OffsetToRecordLength = 504;
            m_DataStartOffset = 838;
            m_OffsetToFastFrameTriggerTimeStamp = 838;
        }
    }
}


public double SampleInterval
{
    get { return m_SampleInterval; }
    set { m_SampleInterval = value; }
}

public double YOffset
{
    get { return m_YOffset; }
    set { m_YOffset = value; }
}

public double YMult
{
    get { return m_YMult; }
    set { m_YMult = value; }
}


/// <summary>
/// RecordLength is 64-bit; CsvWfmFormat truncates the parsed header value to long before storing
/// it.
/// </summary>
public Int64 RecordLength
{
    get { return m_RecordLength; }
    set { m_RecordLength = value; }
}

public bool IsFastAcqWfm
{
    get { return m_IsFastAcqWfm; }
    set { m_IsFastAcqWfm = value; }
}

public int OffsetToEofLocation
{
    get { return m_OffsetToEOFLocation; }
    set { m_OffsetToEOFLocation = value; }
}

public int OffsetToBytePerPoint
{
    get { return m_OffsetToBytePerPoint; }
    set { m_OffsetToBytePerPoint = value; }
}

public int OffsetToCurveBuffer
{
    get { return m_OffsetToCurveBuffer; }
    set { m_OffsetToCurveBuffer = value; }
}


public int OffsetToVerticalGain
{
    get { return m_OffsetToVerticalGain; }
    set { m_OffsetToVerticalGain = value; }
}

public int OffsetToVertOffset
{
    get { return m_OffsetToVertOffset; }
    set { m_OffsetToVertOffset = value; }
}


public int OffsetTriggerPosition
{
    get { return m_OffsetToTriggerPosition; }
    set { m_OffsetToTriggerPosition = value; }
}


public int OffsetToTriggerDelay
{
    get { return m_OffsetToTriggerDelay; }
    set { m_OffsetToTriggerDelay = value; }
}


public int OffsetToSampleInterval
{
    get { return m_OffsetToSampleInterval; }
    set { m_OffsetToSampleInterval = value; }
}


public int OffsetToRecordLength
{
    get { return m_OffsetToRecordLength; }
    set { m_OffsetToRecordLength = value; }
}


public int DataStartOffset
{
    get { return m_DataStartOffset; }
    set { m_DataStartOffset = value; }
}


public double OffsetToTotalVerticalDivision
{
    get { return m_OffsetToTotalVerticalDivision; }
    set { m_OffsetToTotalVerticalDivision = value; }
}


public int FastAcqNumberOfFrames
{
    get { return m_FastAcqNumberOfFrames; }
    set { m_FastAcqNumberOfFrames = value; }
}


public int OffsetToFFDetails
{
    get { return m_OffsetToFFDetails; }
    set { m_OffsetToFFDetails = value; }
}


public int OffsetToNumberOFAcqFastFrames
{
    get { return m_OffsetToNumberOFAcqFastFrames; }
    set { m_OffsetToNumberOFAcqFastFrames = value; }
}
public int OffsetToFastFrameTriggerTimeStamp
{
    get { return m_OffsetToFastFrameTriggerTimeStamp; }
    set { m_OffsetToFastFrameTriggerTimeStamp = value; }
}

}
}
