/*
 * Reads waveform captures stored as HDF5 files through the HDF5DotNet wrapper.
 * H5FileHeader.ValidateHeader accepts a file when a marker dataset exists under the /FileType/
 * group. H5Waveform.getWaveformByDatasetChunk copies a run of 16-bit samples out of a
 * one-dimensional dataset. It gathers that dataset's attributes as name and text pairs through
 * H5MetaData, whose callback H5A.iterate calls once per attribute, and packs both into an
 * H5WaveformDataset. isDataset and isGroup test what a path names by trying to open it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using HDF5DotNet;
using System.IO;


namespace AppFrameWork
{
    /// <summary>
    /// File contains header information for h5 files
    /// </summary>
    class H5FileHeader
    {
        /// <summary>
        /// These paths and names are static, so every caller shares them; waveformGroupId and the
        /// two First names are not assigned anywhere in this class.
        /// </summary>
        public static string DefaultGroupName = "/Waveforms/";
        public static string AgilentFileType = "/FileType/";
        public static string AgilentValidFile = "AgilentH5FileType/";
        public static string KeySightValidFile = "KeysightH5FileType/";
        public int NumberOfWaveforms;
        public static H5GroupId waveformGroupId;
        public static string FirstChannelName;
        public static string FirstDatasetName;
        /// <summary>
        /// default constructor
        /// </summary>
        public H5FileHeader()
        {
            this.NumberOfWaveforms = 0;
        }
        /// <summary>
        /// Returns true when the /FileType/ group holds either of the two marker datasets, and
        /// false, after printing the exception, when the group cannot be opened or neither dataset
        /// can.
        /// </summary>
        public bool ValidateHeader(H5FileId fileID)
        {
            try
            {
                // Valid only records whether the first marker was missing; it is not what the
                // method returns.
                bool Valid = true;

                //Validate file with "/FileType/AgilentH5FileType/" or "/FileType/KeysightH5FileType/"
                H5GroupId writeGroup = H5G.open(fileID, AgilentFileType);
                H5DataSetId writeataset_ID = null;
                try
                {
                    writeataset_ID = H5D.open(writeGroup, KeySightValidFile);
                }
                catch (Exception)
                {
                    Valid = false;
                }

                // This second open sits outside the inner try, so if it also fails the outer catch
                // returns false.
                if (Valid == false)//then Agilent
                {
                    writeataset_ID = H5D.open(writeGroup, AgilentValidFile);
                }

                // Reached only with one marker dataset open; both handles are released before
                // success is reported.
                H5D.close(writeataset_ID);
                H5G.close(writeGroup);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }
    }

    public class H5WaveformHeader
    {
        public int HeaderSize;
        public string WaveformType;
        public int NWaveformBuffers;
        public int Points;
        public int Count;
        public double XDisplayRange;
        public double XDisplayOrigin;
        public double XIncrement;
        public double XOrigin;
        public string XUnits;
        public string YUnits;
        public double YIncrement;
        public double YOrigin;
        public string Date;
        public string Time;
        public string Frame;
        public string WaveformLabel;
        public double TimeTag;
        public UInt32 SegmentIndex;
        public Int64 EndOfHeaderPosition;

        /// <summary>
        /// Numbers start at zero and text at empty strings so no field is null; YIncrement is not
        /// listed but keeps a double's default of 0.0.
        /// </summary>
        public H5WaveformHeader()
        {
            this.HeaderSize = 0;
            this.WaveformType = "";
            this.NWaveformBuffers = 0;
            this.Points = 0;
            this.Count = 0;
            this.XDisplayRange = 0.0;
            this.XDisplayOrigin = 0.0;
            this.XIncrement = 0.0;
            this.XOrigin = 0.0;
            this.XUnits = "";
            this.YUnits = "";
            this.YOrigin = 0.0;
            this.Date = "";
            this.Time = "";
            this.Frame = "";
            this.WaveformLabel = "";
            this.TimeTag = 0.0;
            this.SegmentIndex = 0;
            this.EndOfHeaderPosition = 0;
        }
    }

    public class H5MetaData
    {
        //http://stackoverflow.com/questions/16698869/reading-hdf5-attribute-in-c-sharp
        //http://hdf.ncsa.uiuc.edu/HDF5/doc/PSandPDF/ExercisesPDF/APIExercises/HDF5Handson.ps.pdf
        public Dictionary<string, string> MetaList;
        public H5ObjectWithAttributes ObjWithAttr;

        public H5MetaData(H5ObjectWithAttributes ObjWithAttr)
        {
            this.MetaList = new Dictionary<string, string>();
            setObj(ObjWithAttr);
        }

        public void setObj(H5ObjectWithAttributes ObjWithAttr)
        {
            this.ObjWithAttr = ObjWithAttr;
        }


        /// <summary>
        /// Walks the attributes in creation order from index 0, calling MyH5AFunction for each with
        /// objectNames as the list it appends names to; that list is then discarded and MetaList
        /// returned. MetaList is not cleared first, so a second call on one instance would add
        /// existing keys, which Dictionary.Add rejects with ArgumentException.
        /// </summary>
        public Dictionary<string, string> getMetaData()
        {
            long idx = 0L;
            H5AIterateCallback callback = new H5AIterateCallback(MyH5AFunction);
            ArrayList objectNames = new ArrayList();
            H5A.iterate(ObjWithAttr, H5IndexType.CRT_ORDER, H5IterationOrder.INCREASING, ref idx, callback, objectNames);
            return MetaList;
        }

        /// <summary>
        /// Converts one attribute to text by its type class and returns CONTINUE so the iteration
        /// goes on to every remaining attribute.
        /// </summary>
        public H5IterationResult MyH5AFunction(H5AttributeId attributeId, string attributeName, H5AttributeInfo info, object attributeNames)
        {
            H5DataTypeId attributeType = H5A.getType(attributeId);
            H5T.H5TClass TypeClass = H5T.getClass(attributeType);

            string value = "";

            // Only the first value of a numeric attribute is kept: one double for floats, and
            // element 0 of a ten-element buffer for integers.
            if (TypeClass == H5T.H5TClass.FLOAT)
            {
                double[] attrDataDouble = new double[1];
                H5Array<double> attrArrDouble = new H5Array<double>(attrDataDouble);
                H5A.read<double>(attributeId, attributeType, attrArrDouble);
                value = attrDataDouble[0].ToString();
            }
            else if (TypeClass == H5T.H5TClass.INTEGER)
            {
                Int32[] attrDataInt = new Int32[10];
                H5Array<Int32> attrArrayInt = new H5Array<Int32>(attrDataInt);
                H5A.read<Int32>(attributeId, attributeType, attrArrayInt);
                value = attrDataInt[0].ToString();
            }
            else if (TypeClass == H5T.H5TClass.STRING)
            {
                // The buffer takes the full type size but the last byte is dropped when decoding,
                // so a type size of 6 gives a 6-byte buffer whose bytes 0 to 4 become the ASCII
                // text.
                int size = H5T.getSize(attributeType) - 1;
                byte[] attrDataByte = new byte[size + 1];
                H5A.read<byte>(attributeId, attributeType, new H5Array<byte>(attrDataByte));
                var attrString = System.Text.Encoding.ASCII.GetString(attrDataByte, 0, size);
                value = attrString.ToString();

            }
            else
            {
                // Any other class is treated as an enumeration: the first raw byte is passed to
                // enumNameOf to find the member name.
                int size = H5T.getSize(attributeType);
                byte[] attrDataByte = new byte[size];
                H5A.read<byte>(attributeId, attributeType, new H5Array<byte>(attrDataByte));
                string attrName = H5T.enumNameOf<byte>(attributeType, ref attrDataByte[0]);
                value = attrName.ToString();
            }
            Console.WriteLine("{0} : {1}\n", attributeName, value);
            ArrayList ListOfAttribnames = (ArrayList)attributeNames;
            ListOfAttribnames.Add(attributeName);
            MetaList.Add(attributeName, value);
            return H5IterationResult.CONTINUE;
        }

    }

    public class H5Waveform
    {
        //http://hdf.ncsa.uiuc.edu/HDF5/doc/PSandPDF/ExercisesPDF/APIExercises/HDF5Handson.ps.pdf 
        //http://hdf.ncsa.uiuc.edu/HDF5/doc/H5.user.html
        /// <summary>
        /// returning waveform raw data for the chunk specified in the function
        /// </summary>
        /// <param name="StartIndex">start index for waveform data</param>
        /// <param name="CountFromStartIndex">number of elements from start index</param>
        public static List<H5WaveformDataset> getWaveformByDatasetChunk(H5DataSetId datasetID, long StartIndex, long CountFromStartIndex)
        {
            //Get filespace for rows
            H5DataSpaceId fileSpaceId = H5D.getSpace(datasetID);
            long[] dims = H5S.getSimpleExtentDims(fileSpaceId);
            H5DataTypeId dType = H5D.getType(datasetID);
            H5PropertyListId datasetCreationPropertyList = H5D.getCreatePropertyList(datasetID);

            // The memory selection is a one-dimensional buffer of CountFromStartIndex elements
            // from its start, and the file selection starts at StartIndex with the same count;
            // StartIndex 1000 and count 500 copy samples 1000 to 1499 into datasetArray[0] to
            // [499].
            long[] write_dims = { CountFromStartIndex };
            H5DataSpaceId write_dataspace = H5S.create_simple(1, write_dims);

            long[] offset = { StartIndex };
            long[] count = { CountFromStartIndex };
            long[] offset_out = { 0 };
            H5S.selectHyperslab(write_dataspace, H5S.SelectOperator.SET, offset_out, count);
            H5S.selectHyperslab(fileSpaceId, H5S.SelectOperator.SET, offset, count);

            //Specify size and shape of subset to be read
            Int16[] datasetArray = new Int16[CountFromStartIndex];
            H5Array<Int16> datasetArray2D = new H5Array<Int16>(datasetArray);
            try
            {
                // A failed read is only printed, and the array, created full of zeros, is still
                // returned with the metadata.
                H5D.read<Int16>(datasetID, dType, write_dataspace, fileSpaceId, new H5PropertyListId(H5P.Template.DEFAULT), datasetArray2D);
            }
            catch (Exception ex)
            {
                Console.Write(ex);

            }

            H5MetaData meta = new H5MetaData(datasetID);

            // The list always holds exactly one entry, for this dataset.
            List<H5WaveformDataset> sortResult = new List<H5WaveformDataset>();
            sortResult.Add(new H5WaveformDataset(datasetID, meta.getMetaData(), datasetArray));

            return sortResult;
        }

        #region used to check if specific node is a dataset or group

        /// <summary>
        /// Opens and immediately closes the name as a dataset; any open failure, such as a group or
        /// a missing name, gives false.
        /// </summary>
        public static bool isDataset(H5GroupId id, string name)
        {
            try
            {
                H5DataSetId p = H5D.open(id, name);
                H5D.close(p);
            }
            catch (H5DopenException e)
            {
                return false;
            }
            catch (HDFException e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same probe with H5G.open, so a dataset name or a missing name gives false.
        /// </summary>
        public static bool isGroup(H5GroupId id, string name)
        {
            try
            {
                H5GroupId p = H5G.open(id, name);
                H5G.close(p);
            }
            catch (H5GopenException e)
            {
                return false;
            }
            catch (HDFException e)
            {
                return false;
            }
            return true;
        }

        #endregion
    }

    /// <summary>
    /// waveform object containing dataset information
    /// </summary>
    public class H5WaveformDataset
    {
        public H5DataSetId WaveformId;
        public Dictionary<string, string> WaveformMeta = new Dictionary<string, string>();
        public Int16[] WaveformArray;

        /// <summary>
        /// The meta argument replaces the empty dictionary made by the field initializer.
        /// </summary>
        public H5WaveformDataset(H5DataSetId id, Dictionary<string, string> meta, Int16[] data)
        {
            this.WaveformId = id;
            this.WaveformMeta = meta;
            this.WaveformArray = data;
        }
    }
}
