/*
 * Chooses a waveform reader for a file by its extension and returns it as an ISignal. It returns
 * null when the file does not exist or when no extension matches. The file is checked for
 * existence first, then the upper-cased name is tested against each suffix in turn, and the first
 * match wins.
 */
using System;
using System.IO;
using AppFramworkComponents;

namespace AppFrameWork
{
    public class SignalClassFactory
    {
        public ISignal GetSignalObject(string fileName)
        {
            // Existence is tested on the name as passed, and trimming happens only afterwards.
            if(!System.IO.File.Exists(fileName))
            {
                return null;
            }
            fileName = fileName.Trim();
            // ".WFM.BIN" must be tested before ".BIN", because any name ending in ".WFM.BIN" also
            // ends in ".BIN". For example, "a.wfm.bin" goes to RnSBinFormat, while "a.bin" reaches
            // AgilentBINFormat.
            if (fileName.ToUpper().EndsWith(".WFM.BIN") == true)
            {
                return new RnSBinFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".BIN") == true)
            {
                return new AgilentBINFormat(fileName,false);
            }
            else if (fileName.ToUpper().EndsWith(".WFM") == true)
            {
                return new TekWfmFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".CSV") == true)
            {
                return new CsvWfmFormat(fileName);
            }
            else if (fileName.ToUpper().EndsWith(".ISF") == true)
            {
                return new TekISFFormat(fileName, false);
            }
            else if (fileName.ToUpper().EndsWith(".HD5")== true ||
                     fileName.ToUpper().EndsWith(".H5") == true)
            {
                // Both ".HD5" and ".H5" map to this one reader.
                return new KeySightHD5Format(fileName, false);
            }
            else if(fileName.ToUpper().EndsWith(".TRC") == true)
            {
                return new LecroyTrcFormat(fileName, false);
            }
            else if(fileName.ToUpper().EndsWith(".BRIVATRA") == true || fileName.ToUpper().EndsWith(".brivatra") == true )
            {
                fileName = fileName.Trim();
                // This case delegates: the BrivatraFileFormat object builds the signal through its
                // own GetSignalObject.
                BrivatraFileFormat brivatraFileFormat = new BrivatraFileFormat(fileName);
                return brivatraFileFormat.GetSignalObject();
            }
            else if (fileName.ToUpper().EndsWith(".GWFM") == true)
            {
                fileName = fileName.Trim();
                // The constructor receives fixed arguments, including
                // BRIVATRAWfmType.ScopeWaveForm.
                return new BRIVATRAWfm(fileName, false, false, 0.000001,10.0, BRIVATRAWfmType.ScopeWaveForm);
            }
            else if(fileName.ToUpper().EndsWith(".GPD") == true)
            {
                fileName = fileName.Trim();
                return new ADCWfmReader(fileName);
            }
            // An unrecognized extension yields null, the same result as a missing file, so callers
            // must check for null.
            return null;
        }
    }
}
