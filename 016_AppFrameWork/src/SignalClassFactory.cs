using System;
using System.IO;
using AppFramworkComponents;

namespace AppFrameWork
{
    /// <summary>
    /// Picks a waveform reader from the file extension, compared case-insensitively after trimming.
    /// Returns null for a missing file or an unrecognised extension.
    /// </summary>
    public class SignalClassFactory
    {
        public ISignal GetSignalObject(string fileName)
        {
            // The existence check runs on the untrimmed name, so a path with leading or trailing
            // spaces returns null here.
            if(!System.IO.File.Exists(fileName))
            {
                return null;
            }
            fileName = fileName.Trim();
            // Must stay ahead of the plain ".BIN" test, since "x.wfm.bin" also ends with ".BIN"
            // and would otherwise go to the Agilent reader.
            if (fileName.ToUpper().EndsWith(".WFM.BIN") == true)
            {
                RnSBinFormat rnSBinFormat = new RnSBinFormat(fileName, false);
                return (ISignal) rnSBinFormat;
            }
            else if (fileName.ToUpper().EndsWith(".BIN") == true)
            {
                AgilentBINFormat agilentBINFormat = new AgilentBINFormat(fileName,false);
                return (ISignal) agilentBINFormat;
            }
            else if (fileName.ToUpper().EndsWith(".WFM") == true)
            {
                TekWfmFormat tekWfmFormat = new TekWfmFormat(fileName, false);
                return (ISignal) tekWfmFormat;
            }
            else if (fileName.ToUpper().EndsWith(".CSV") == true)
            {
                CsvWfmFormat csvWfmFormat = new CsvWfmFormat(fileName);
                return (ISignal) csvWfmFormat;
            }
            else if (fileName.ToUpper().EndsWith(".ISF") == true)
            {
                TekISFFormat tekISFormat = new TekISFFormat(fileName, false);
                return (ISignal) tekISFormat;
            }
            else if (fileName.ToUpper().EndsWith(".HD5")== true ||
                     fileName.ToUpper().EndsWith(".H5") == true)
            {
                KeySightHD5Format keySightHD5Format = new KeySightHD5Format(fileName, false);
                return (ISignal)keySightHD5Format;
            }
            else if(fileName.ToUpper().EndsWith(".TRC") == true)
            {
                LecroyTrcFormat lecroyTrcFormat = new LecroyTrcFormat(fileName, false);
                return (ISignal)lecroyTrcFormat;
            }
            else if(fileName.ToUpper().EndsWith(".BRIVATRA") == true || fileName.ToUpper().EndsWith(".brivatra") == true )
            {
                fileName = fileName.Trim();
                BrivatraFileFormat brivatraFileFormat = new BrivatraFileFormat(fileName);
                // This format hands back its own ISignal instead of being returned directly.
                return brivatraFileFormat.GetSignalObject();
            }
            else if (fileName.ToUpper().EndsWith(".GWFM") == true)
            {
                fileName = fileName.Trim();
                // Opened as a scope waveform with fixed arguments 0.000001 and 10.0 for every
                // file.
                BRIVATRAWfm brivatraFileFormat = new BRIVATRAWfm(fileName, false, false, 0.000001,10.0, BRIVATRAWfmType.ScopeWaveForm);
                return brivatraFileFormat;
            }
            else if(fileName.ToUpper().EndsWith(".GPD") == true)
            {
                fileName = fileName.Trim();
                ADCWfmReader brivatraFileFormat = new ADCWfmReader(fileName);
                return brivatraFileFormat;
            }
            return null;
        }
    }
}
