// Stand-in for HDF5DotNet (the .NET wrapper of the HDF5 C library): the members the program calls to read
// waveform files (open file/group/dataset, read data, iterate and read attributes), handed on to the HDF5 C
// library (hdf5.dll; on Linux libhdf5_serial.so.103 from Debian's libhdf5-103-1, mapped in HDF5DotNet.dll.config).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace HDF5DotNet
{
    public class HDFException : Exception { public HDFException(string message) : base(message) { } }
    public class H5DopenException : HDFException { public H5DopenException(string message) : base(message) { } }
    public class H5GopenException : HDFException { public H5GopenException(string message) : base(message) { } }

    public class H5Id { public readonly long Id; public H5Id(long id) { Id = id; } }
    public class H5ObjectWithAttributes : H5Id { public H5ObjectWithAttributes(long id) : base(id) { } }
    public class H5FileId : H5ObjectWithAttributes { public H5FileId(long id) : base(id) { } }
    public class H5GroupId : H5ObjectWithAttributes { public H5GroupId(long id) : base(id) { } }
    public class H5DataSetId : H5ObjectWithAttributes { public H5DataSetId(long id) : base(id) { } }
    public class H5DataSpaceId : H5Id { public H5DataSpaceId(long id) : base(id) { } }
    public class H5DataTypeId : H5Id { public H5DataTypeId(long id) : base(id) { } }
    public class H5AttributeId : H5Id { public H5AttributeId(long id) : base(id) { } }
    public class H5PropertyListId : H5Id
    {
        public H5PropertyListId(long id) : base(id) { }
        public H5PropertyListId(H5P.Template template) : base(0) { }
    }
    public class H5AttributeInfo { }

    public class H5Array<T>
    {
        internal readonly Array Data;
        public H5Array(Array data) { Data = data; }
    }

    public enum H5IndexType { NAME = 0, CRT_ORDER = 1 }
    public enum H5IterationOrder { INCREASING = 0, DECREASING = 1, NATIVE = 2 }
    public enum H5IterationResult { FAILURE = -1, CONTINUE = 0, SUCCESS = 1 }
    public delegate H5IterationResult H5AIterateCallback(H5AttributeId attributeId, string attributeName, H5AttributeInfo info, object param);

    internal static class Native
    {
        const string Lib = "hdf5";
        [DllImport(Lib)] public static extern int H5Eset_auto2(long estack, IntPtr func, IntPtr data);
        [DllImport(Lib)] public static extern long H5Fopen(string name, uint flags, long fapl);
        [DllImport(Lib)] public static extern int H5Fclose(long id);
        [DllImport(Lib)] public static extern long H5Gopen2(long loc, string name, long gapl);
        [DllImport(Lib)] public static extern int H5Gclose(long id);
        [DllImport(Lib)] public static extern long H5Dopen2(long loc, string name, long dapl);
        [DllImport(Lib)] public static extern int H5Dclose(long id);
        [DllImport(Lib)] public static extern long H5Dget_space(long id);
        [DllImport(Lib)] public static extern long H5Dget_type(long id);
        [DllImport(Lib)] public static extern long H5Dget_create_plist(long id);
        [DllImport(Lib)] public static extern int H5Dread(long dset, long memType, long memSpace, long fileSpace, long xfer, IntPtr buf);
        [DllImport(Lib)] public static extern long H5Screate_simple(int rank, ulong[] dims, ulong[] maxdims);
        [DllImport(Lib)] public static extern int H5Sget_simple_extent_ndims(long id);
        [DllImport(Lib)] public static extern int H5Sget_simple_extent_dims(long id, ulong[] dims, ulong[] maxdims);
        [DllImport(Lib)] public static extern int H5Sselect_hyperslab(long id, int op, ulong[] start, ulong[] stride, ulong[] count, ulong[] block);
        [DllImport(Lib)] public static extern int H5Tget_class(long id);
        [DllImport(Lib)] public static extern UIntPtr H5Tget_size(long id);
        [DllImport(Lib)] public static extern int H5Tenum_nameof(long id, IntPtr value, StringBuilder name, UIntPtr size);
        [DllImport(Lib)] public static extern long H5Aopen(long obj, string name, long aapl);
        [DllImport(Lib)] public static extern int H5Aclose(long id);
        [DllImport(Lib)] public static extern long H5Aget_type(long id);
        [DllImport(Lib)] public static extern int H5Aread(long id, long type, IntPtr buf);
        public delegate int AttrOperator(long loc, IntPtr name, IntPtr info, IntPtr data);
        [DllImport(Lib)] public static extern int H5Aiterate2(long obj, int idxType, int order, ref ulong idx, AttrOperator op, IntPtr data);

        static Native() { H5Eset_auto2(0, IntPtr.Zero, IntPtr.Zero); }

        public static long Check(long id, string call)
        {
            if (id < 0) throw new HDFException(call + " failed");
            return id;
        }

        /// <summary>Calls read with the array's memory pinned.</summary>
        public static int Pinned(Array data, Func<IntPtr, int> read)
        {
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { return read(h.AddrOfPinnedObject()); } finally { h.Free(); }
        }
    }

    public static class H5F
    {
        public enum OpenMode : uint { ACC_RDONLY = 0, ACC_RDWR = 1 }
        public static H5FileId open(string filename, OpenMode mode) { return new H5FileId(Native.Check(Native.H5Fopen(filename, (uint)mode, 0), "H5Fopen")); }
        public static void close(H5FileId id) { Native.H5Fclose(id.Id); }
    }

    public static class H5G
    {
        public static H5GroupId open(H5ObjectWithAttributes loc, string name)
        {
            long id = Native.H5Gopen2(loc.Id, name, 0);
            if (id < 0) throw new H5GopenException("H5Gopen " + name + " failed");
            return new H5GroupId(id);
        }
        public static void close(H5GroupId id) { Native.H5Gclose(id.Id); }
    }

    public static class H5D
    {
        public static H5DataSetId open(H5ObjectWithAttributes loc, string name)
        {
            long id = Native.H5Dopen2(loc.Id, name, 0);
            if (id < 0) throw new H5DopenException("H5Dopen " + name + " failed");
            return new H5DataSetId(id);
        }
        public static void close(H5DataSetId id) { if (id != null) Native.H5Dclose(id.Id); }
        public static H5DataSpaceId getSpace(H5DataSetId id) { return new H5DataSpaceId(Native.Check(Native.H5Dget_space(id.Id), "H5Dget_space")); }
        public static H5DataTypeId getType(H5DataSetId id) { return new H5DataTypeId(Native.Check(Native.H5Dget_type(id.Id), "H5Dget_type")); }
        public static H5PropertyListId getCreatePropertyList(H5DataSetId id) { return new H5PropertyListId(Native.Check(Native.H5Dget_create_plist(id.Id), "H5Dget_create_plist")); }
        public static void read<T>(H5DataSetId id, H5DataTypeId memType, H5DataSpaceId memSpace, H5DataSpaceId fileSpace, H5PropertyListId xfer, H5Array<T> data)
        {
            Native.Check(Native.Pinned(data.Data, p => Native.H5Dread(id.Id, memType.Id, memSpace.Id, fileSpace.Id, xfer.Id, p)), "H5Dread");
        }
    }

    public static class H5S
    {
        public enum SelectOperator { SET = 0, OR = 1 }
        public static H5DataSpaceId create_simple(int rank, long[] dims) { return new H5DataSpaceId(Native.Check(Native.H5Screate_simple(rank, Array.ConvertAll(dims, d => (ulong)d), null), "H5Screate_simple")); }
        public static long[] getSimpleExtentDims(H5DataSpaceId id)
        {
            ulong[] dims = new ulong[Native.Check(Native.H5Sget_simple_extent_ndims(id.Id), "H5Sget_simple_extent_ndims")];
            Native.H5Sget_simple_extent_dims(id.Id, dims, null);
            return Array.ConvertAll(dims, d => (long)d);
        }
        public static void selectHyperslab(H5DataSpaceId id, SelectOperator op, long[] start, long[] count)
        {
            Native.Check(Native.H5Sselect_hyperslab(id.Id, (int)op, Array.ConvertAll(start, d => (ulong)d), null, Array.ConvertAll(count, d => (ulong)d), null), "H5Sselect_hyperslab");
        }
    }

    public static class H5T
    {
        public enum H5TClass { NO_CLASS = -1, INTEGER = 0, FLOAT = 1, TIME = 2, STRING = 3, BITFIELD = 4, OPAQUE = 5, COMPOUND = 6, REFERENCE = 7, ENUM = 8, VLEN = 9, ARRAY = 10 }
        public static H5TClass getClass(H5DataTypeId id) { return (H5TClass)Native.H5Tget_class(id.Id); }
        public static int getSize(H5DataTypeId id) { return (int)Native.H5Tget_size(id.Id); }
        public static string enumNameOf<T>(H5DataTypeId id, ref T value)
        {
            StringBuilder name = new StringBuilder(256);
            T[] v = { value };
            Native.Check(Native.Pinned(v, p => Native.H5Tenum_nameof(id.Id, p, name, (UIntPtr)name.Capacity)), "H5Tenum_nameof");
            return name.ToString();
        }
    }

    public static class H5P
    {
        public enum Template { DEFAULT }
    }

    public static class H5A
    {
        public static H5DataTypeId getType(H5AttributeId id) { return new H5DataTypeId(Native.Check(Native.H5Aget_type(id.Id), "H5Aget_type")); }
        public static void read<T>(H5AttributeId id, H5DataTypeId type, H5Array<T> data)
        {
            Native.Check(Native.Pinned(data.Data, p => Native.H5Aread(id.Id, type.Id, p)), "H5Aread");
        }
        /// <summary>Calls back once for every attribute of the object, opened by its name.</summary>
        public static void iterate(H5ObjectWithAttributes obj, H5IndexType indexType, H5IterationOrder order, ref long position, H5AIterateCallback callback, object param)
        {
            ulong idx = (ulong)position;
            Native.AttrOperator op = (loc, namePtr, info, data) =>
            {
                string name = Marshal.PtrToStringAnsi(namePtr);
                long attr = Native.H5Aopen(obj.Id, name, 0);
                try { return (int)callback(new H5AttributeId(attr), name, new H5AttributeInfo(), param); }
                finally { Native.H5Aclose(attr); }
            };
            Native.Check(Native.H5Aiterate2(obj.Id, (int)indexType, (int)order, ref idx, op, IntPtr.Zero), "H5Aiterate");
            position = (long)idx;
        }
    }
}
