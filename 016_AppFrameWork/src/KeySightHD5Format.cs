using System;
using System.Collections.Generic;
using System.Globalization;
using HDF5DotNet;

namespace AppFrameWork
{
    /// <summary>
    /// Reader of the Keysight/Agilent oscilloscope HDF5 waveform (.h5): checked with
    /// H5FileHeader.ValidateHeader; the first "Channel n" group under /Waveforms/ holds the
    /// dataset "Channel nData" of 16-bit codes, read with H5Waveform; volts = code * YInc + YOrg
    /// and the sample interval is XInc (attributes of the channel group or of the dataset).
    /// </summary>
    public class KeySightHD5Format : SampleFileSignal
    {
        public KeySightHD5Format(string fileName, bool isCalledFromBRIVATRAFmt = false)
        {
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            H5FileId file = H5F.open(fileName, H5F.OpenMode.ACC_RDONLY);
            try
            {
                if (!new H5FileHeader().ValidateHeader(file))
                    throw new System.IO.InvalidDataException(fileName + " is not a valid Keysight H5 Format");
                H5GroupId waveforms = H5G.open(file, H5FileHeader.DefaultGroupName);
                string channel = null;
                for (int i = 1; i <= 4 && channel == null; i++)
                    if (H5Waveform.isGroup(waveforms, "Channel " + i))
                        channel = "Channel " + i;
                if (channel == null)
                    throw new System.IO.InvalidDataException(fileName + " holds no channel waveform");
                H5FileHeader.waveformGroupId = waveforms;
                H5FileHeader.FirstChannelName = channel;
                H5FileHeader.FirstDatasetName = channel + "Data";
                H5GroupId group = H5G.open(waveforms, channel);
                H5DataSetId dataset = H5D.open(group, H5FileHeader.FirstDatasetName);
                long points = H5S.getSimpleExtentDims(H5D.getSpace(dataset))[0];
                H5WaveformDataset wfm = H5Waveform.getWaveformByDatasetChunk(dataset, 0, points)[0];
                Dictionary<string, string> meta = new H5MetaData(group).getMetaData();
                foreach (var kv in wfm.WaveformMeta)
                    meta[kv.Key] = kv.Value;
                Func<string, double> attr = key => meta.ContainsKey(key) ? double.Parse(meta[key], CultureInfo.CurrentCulture) : 0;
                double yInc = meta.ContainsKey("YInc") ? attr("YInc") : 1.0;
                double[] samples = new double[points];
                for (long i = 0; i < points; i++)
                    samples[i] = wfm.WaveformArray[i] * yInc + attr("YOrg");
                double xInc = attr("XInc");
                SetRecord(fileName, samples, xInc, xInc > 0 ? -attr("XOrg") / xInc : 0);
                H5D.close(dataset);
                H5G.close(group);
                H5G.close(waveforms);
            }
            finally
            {
                H5F.close(file);
            }
        }
    }
}
