// Stand-in for OdinSerializer.IDataReader (outside serializer package): reads stored entries one at a time.
using System;
using System.IO;

namespace OdinSerializer
{
    /// <summary>
    /// Reads data as a sequence of entries: named or unnamed primitives, nodes and arrays.
    /// A read that fails returns false and leaves the entry in place, so it can be read another way
    /// or skipped with <see cref="SkipEntry"/>.
    /// </summary>
    public interface IDataReader : IDisposable
    {
        /// <summary>
        /// Binds the type names that nodes carry.
        /// </summary>
        TwoWaySerializationBinder Binder { get; set; }

        DeserializationContext Context { get; set; }

        /// <summary>
        /// The data being read; setting it starts reading the new data from its beginning.
        /// </summary>
        Stream Stream { get; set; }

        /// <summary>
        /// Number of nodes and arrays entered and not exited yet.
        /// </summary>
        int CurrentNodeDepth { get; }

        /// <summary>
        /// Id stored with the innermost entered node, -1 when it has none.
        /// </summary>
        int CurrentNodeId { get; }

        /// <summary>
        /// Entry name of the innermost entered node or array, empty when unnamed or at the top.
        /// </summary>
        string CurrentNodeName { get; }

        /// <summary>
        /// True when the innermost entered node is an array.
        /// </summary>
        bool IsInArrayNode { get; }

        /// <summary>
        /// The kind and name of the next entry, without reading it.
        /// </summary>
        EntryType PeekEntry(out string name);

        bool EnterNode(out Type type);

        /// <summary>
        /// Leaves the innermost node, skipping what is left of it.
        /// </summary>
        bool ExitNode();

        bool EnterArray(out long length);

        /// <summary>
        /// Leaves the innermost array, skipping what is left of it.
        /// </summary>
        bool ExitArray();

        bool ReadPrimitiveArray<T>(out T[] array) where T : struct;

        bool ReadNull();

        bool ReadInternalReference(out int id);

        bool ReadExternalReference(out int index);

        bool ReadExternalReference(out Guid guid);

        bool ReadExternalReference(out string id);

        bool ReadChar(out char value);

        bool ReadString(out string value);

        bool ReadGuid(out Guid value);

        bool ReadSByte(out sbyte value);

        bool ReadInt16(out short value);

        bool ReadInt32(out int value);

        bool ReadInt64(out long value);

        bool ReadByte(out byte value);

        bool ReadUInt16(out ushort value);

        bool ReadUInt32(out uint value);

        bool ReadUInt64(out ulong value);

        bool ReadDecimal(out decimal value);

        bool ReadSingle(out float value);

        bool ReadDouble(out double value);

        bool ReadBoolean(out bool value);

        /// <summary>
        /// Reads past the next entry, with all it holds.
        /// </summary>
        void SkipEntry();

        /// <summary>
        /// Clears what one deserialization remembers before the next one starts.
        /// </summary>
        void PrepareNewSerializationSession();

        /// <summary>
        /// The data as text, for diagnostics.
        /// </summary>
        string GetDataDump();
    }
}
