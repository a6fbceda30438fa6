// Stand-in for OdinSerializer's JSON data reader (outside serializer package), reading JSON with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace OdinSerializer
{
    /// <summary>
    /// Reads JSON as entries. An object is a node: its properties are its named entries, a property named
    /// "" is an unnamed entry (such as the pair array of a dictionary), "$type" is the node's type name
    /// (bound through <see cref="Binder"/>) and "$id" its id. An array is an array of unnamed entries.
    /// Numbers are integers or floats; strings, booleans and null are what they are. The whole text is one
    /// unnamed entry.
    /// </summary>
    public sealed class JsonDataReader : IDataReader
    {
        private sealed class Entry
        {
            public string Name;
            public EntryType Type;
            public object Value;
            public string TypeName;
            public int Id = -1;
            public List<Entry> Children;
        }

        /// <summary>
        /// One entered node or array (or the top level): its entries and how far they are read.
        /// </summary>
        private sealed class Frame
        {
            public Entry Owner;
            public List<Entry> Entries;
            public int Index;
            public bool IsArray;
        }

        private readonly Stack<Frame> _frames = new Stack<Frame>();
        private DeserializationContext _context = new DeserializationContext();
        private Stream _stream;
        private string _text = string.Empty;

        public JsonDataReader(string json)
        {
            Load(json);
        }

        public JsonDataReader(Stream stream)
        {
            Stream = stream;
        }

        public DeserializationContext Context
        {
            get => _context;
            set => _context = value ?? new DeserializationContext();
        }

        public TwoWaySerializationBinder Binder
        {
            get => _context.Binder;
            set => _context.Binder = value;
        }

        public Stream Stream
        {
            get => _stream;
            set
            {
                _stream = value;
                if (value == null)
                {
                    Load(null);
                    return;
                }

                using (var streamReader = new StreamReader(value, System.Text.Encoding.UTF8, true, 4096, true))
                {
                    Load(streamReader.ReadToEnd());
                }
            }
        }

        public int CurrentNodeDepth => _frames.Count - 1;

        public int CurrentNodeId => _frames.Peek().Owner?.Id ?? -1;

        public string CurrentNodeName => _frames.Peek().Owner?.Name ?? string.Empty;

        public bool IsInArrayNode => _frames.Peek().IsArray;

        public EntryType PeekEntry(out string name)
        {
            var entry = Current;
            if (entry != null)
            {
                name = entry.Name;
                return entry.Type;
            }

            name = null;
            var frame = _frames.Peek();
            if (frame.Owner == null)
            {
                return EntryType.EndOfStream;
            }

            return frame.IsArray ? EntryType.EndOfArray : EntryType.EndOfNode;
        }

        public bool EnterNode(out Type type)
        {
            type = null;
            var entry = Current;
            if (entry == null || entry.Type != EntryType.StartOfNode)
            {
                return false;
            }

            // Bound before the node is entered, so a binder that reports a failure sees the owner's position.
            if (entry.TypeName != null && Binder != null)
            {
                type = Binder.BindToType(entry.TypeName);
            }

            Enter(entry, false);
            return true;
        }

        public bool ExitNode()
        {
            return Exit(false);
        }

        public bool EnterArray(out long length)
        {
            var entry = Current;
            if (entry == null || entry.Type != EntryType.StartOfArray)
            {
                length = 0;
                return false;
            }

            length = entry.Children.Count;
            Enter(entry, true);
            return true;
        }

        public bool ExitArray()
        {
            return Exit(true);
        }

        public bool ReadPrimitiveArray<T>(out T[] array) where T : struct
        {
            array = null;
            var entry = Current;
            if (entry == null || entry.Type != EntryType.StartOfArray)
            {
                return false;
            }

            var values = new T[entry.Children.Count];
            for (var i = 0; i < values.Length; i++)
            {
                var child = entry.Children[i];
                if (child.Value == null || child.Type == EntryType.String)
                {
                    return false;
                }

                try
                {
                    values[i] = (T) Convert.ChangeType(child.Value, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is InvalidCastException || e is OverflowException || e is FormatException)
                {
                    return false;
                }
            }

            array = values;
            Advance();
            return true;
        }

        public bool ReadNull()
        {
            return Read(EntryType.Null, out _);
        }

        // This format stores no references: these entries never occur, so the reads fail.
        public bool ReadInternalReference(out int id)
        {
            id = -1;
            return false;
        }

        public bool ReadExternalReference(out int index)
        {
            index = -1;
            return false;
        }

        public bool ReadExternalReference(out Guid guid)
        {
            guid = Guid.Empty;
            return false;
        }

        public bool ReadExternalReference(out string id)
        {
            id = null;
            return false;
        }

        public bool ReadChar(out char value)
        {
            value = default;
            var entry = Current;
            if (entry == null || entry.Type != EntryType.String || ((string) entry.Value).Length != 1)
            {
                return false;
            }

            value = ((string) entry.Value)[0];
            Advance();
            return true;
        }

        public bool ReadString(out string value)
        {
            value = null;
            if (!Read(EntryType.String, out var stored))
            {
                return false;
            }

            value = (string) stored;
            return true;
        }

        public bool ReadGuid(out Guid value)
        {
            value = Guid.Empty;
            var entry = Current;
            if (entry == null || entry.Type != EntryType.String || !Guid.TryParse((string) entry.Value, out value))
            {
                return false;
            }

            Advance();
            return true;
        }

        public bool ReadSByte(out sbyte value)
        {
            var ok = ReadInteger(sbyte.MinValue, sbyte.MaxValue, out var stored);
            value = (sbyte) stored;
            return ok;
        }

        public bool ReadInt16(out short value)
        {
            var ok = ReadInteger(short.MinValue, short.MaxValue, out var stored);
            value = (short) stored;
            return ok;
        }

        public bool ReadInt32(out int value)
        {
            var ok = ReadInteger(int.MinValue, int.MaxValue, out var stored);
            value = (int) stored;
            return ok;
        }

        public bool ReadInt64(out long value)
        {
            var ok = ReadInteger(long.MinValue, long.MaxValue, out var stored);
            value = (long) stored;
            return ok;
        }

        public bool ReadByte(out byte value)
        {
            var ok = ReadInteger(byte.MinValue, byte.MaxValue, out var stored);
            value = (byte) stored;
            return ok;
        }

        public bool ReadUInt16(out ushort value)
        {
            var ok = ReadInteger(ushort.MinValue, ushort.MaxValue, out var stored);
            value = (ushort) stored;
            return ok;
        }

        public bool ReadUInt32(out uint value)
        {
            var ok = ReadInteger(uint.MinValue, uint.MaxValue, out var stored);
            value = (uint) stored;
            return ok;
        }

        public bool ReadUInt64(out ulong value)
        {
            var ok = ReadInteger(ulong.MinValue, ulong.MaxValue, out var stored);
            value = (ulong) stored;
            return ok;
        }

        public bool ReadDecimal(out decimal value)
        {
            value = 0;
            var entry = Current;
            if (entry == null || (entry.Type != EntryType.Integer && entry.Type != EntryType.FloatingPoint))
            {
                return false;
            }

            try
            {
                value = Convert.ToDecimal(entry.Value, CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                return false;
            }

            Advance();
            return true;
        }

        public bool ReadSingle(out float value)
        {
            var ok = ReadDouble(out var stored);
            value = (float) stored;
            return ok;
        }

        public bool ReadDouble(out double value)
        {
            value = 0;
            var entry = Current;
            if (entry == null || (entry.Type != EntryType.Integer && entry.Type != EntryType.FloatingPoint))
            {
                return false;
            }

            value = Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture);
            Advance();
            return true;
        }

        public bool ReadBoolean(out bool value)
        {
            var ok = Read(EntryType.Boolean, out var stored);
            value = ok && (bool) stored;
            return ok;
        }

        public void SkipEntry()
        {
            // A node or an array is one entry, so skipping it skips all it holds. At the end of a node or
            // array there is nothing to skip: ExitNode/ExitArray leave it.
            Advance();
        }

        public void PrepareNewSerializationSession()
        {
            // Nothing to clear: this reader remembers nothing across values (it reads no references).
        }

        public string GetDataDump()
        {
            return _text;
        }

        public void Dispose()
        {
            Load(null);
        }

        private Entry Current
        {
            get
            {
                var frame = _frames.Peek();
                return frame.Index < frame.Entries.Count ? frame.Entries[frame.Index] : null;
            }
        }

        private void Advance()
        {
            var frame = _frames.Peek();
            if (frame.Index < frame.Entries.Count)
            {
                frame.Index++;
            }
        }

        private bool Read(EntryType type, out object value)
        {
            var entry = Current;
            if (entry == null || entry.Type != type)
            {
                value = null;
                return false;
            }

            value = entry.Value;
            Advance();
            return true;
        }

        /// <summary>
        /// An integer entry within [min, max]; one outside stays unread so a wider read can take it.
        /// </summary>
        private bool ReadInteger(decimal min, decimal max, out decimal value)
        {
            value = 0;
            var entry = Current;
            if (entry == null || entry.Type != EntryType.Integer)
            {
                return false;
            }

            var stored = (decimal) entry.Value;
            if (stored < min || stored > max)
            {
                return false;
            }

            value = stored;
            Advance();
            return true;
        }

        private void Enter(Entry entry, bool isArray)
        {
            // The entry counts as read in its owner; its own entries are read in the new frame.
            Advance();
            _frames.Push(new Frame { Owner = entry, Entries = entry.Children, IsArray = isArray });
        }

        private bool Exit(bool isArray)
        {
            var frame = _frames.Peek();
            if (frame.Owner == null || frame.IsArray != isArray)
            {
                return false;
            }

            _frames.Pop();
            return true;
        }

        private void Load(string json)
        {
            _text = json ?? string.Empty;
            _frames.Clear();
            var top = new List<Entry>();
            if (!string.IsNullOrWhiteSpace(json))
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (Next(reader))
                    {
                        top.Add(Parse(reader, string.Empty));
                    }

                    if (Next(reader))
                    {
                        throw new JsonReaderException($"Unexpected {reader.TokenType} after the top-level value.");
                    }
                }
            }

            _frames.Push(new Frame { Entries = top });
        }

        private static bool Next(JsonTextReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                {
                    return true;
                }
            }

            return false;
        }

        private static Entry Parse(JsonTextReader reader, string name)
        {
            var entry = new Entry { Name = name };
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    entry.Type = EntryType.StartOfNode;
                    entry.Children = new List<Entry>();
                    while (Next(reader) && reader.TokenType == JsonToken.PropertyName)
                    {
                        var property = (string) reader.Value;
                        if (!Next(reader))
                        {
                            break;
                        }

                        if (property == "$type" && reader.TokenType == JsonToken.String)
                        {
                            entry.TypeName = (string) reader.Value;
                        }
                        else if (property == "$id" && reader.TokenType == JsonToken.Integer)
                        {
                            entry.Id = Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            entry.Children.Add(Parse(reader, property));
                        }
                    }

                    return entry;
                case JsonToken.StartArray:
                    entry.Type = EntryType.StartOfArray;
                    entry.Children = new List<Entry>();
                    while (Next(reader) && reader.TokenType != JsonToken.EndArray)
                    {
                        entry.Children.Add(Parse(reader, string.Empty));
                    }

                    return entry;
                case JsonToken.Integer:
                    if (reader.Value is BigInteger big)
                    {
                        // Larger than a long: kept as an integer while a decimal holds it, else as a float.
                        var fits = big >= new BigInteger(decimal.MinValue) && big <= new BigInteger(decimal.MaxValue);
                        entry.Type = fits ? EntryType.Integer : EntryType.FloatingPoint;
                        entry.Value = fits ? (object) (decimal) big : (double) big;
                    }
                    else
                    {
                        entry.Type = EntryType.Integer;
                        entry.Value = Convert.ToDecimal(reader.Value, CultureInfo.InvariantCulture);
                    }

                    return entry;
                case JsonToken.Float:
                    entry.Type = EntryType.FloatingPoint;
                    entry.Value = Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                    return entry;
                case JsonToken.String:
                    entry.Type = EntryType.String;
                    entry.Value = (string) reader.Value;
                    return entry;
                case JsonToken.Boolean:
                    entry.Type = EntryType.Boolean;
                    entry.Value = (bool) reader.Value;
                    return entry;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    entry.Type = EntryType.Null;
                    return entry;
                default:
                    throw new JsonReaderException($"Unexpected {reader.TokenType} at {reader.Path}.");
            }
        }
    }
}
