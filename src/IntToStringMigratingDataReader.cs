using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using BigAmbitions.SaveSystem.Legacy;
using OdinSerializer;

/// <summary>
/// A <see cref="IDataReader"/> that wraps another reader and translates legacy integer entries
/// (<see cref="EntryType.Integer"/>) into string entries for fields that have a registered mapper.
///
/// The inner binder is wrapped in an <see cref="EnumToStringAliasingBinder"/> so that the enum type
/// names passed to the constructor are resolved as <see cref="string"/>.
/// </summary>
public sealed class IntToStringMigratingDataReader 
    : IDataReader
{
    private readonly IDataReader _inner;
    private readonly IReadOnlyDictionary<string, ILegacyMapper> _migrations;

    /// <summary>
    /// Declaring enum <see cref="Type.FullName"/> values that are handed to
    /// <see cref="EnumToStringAliasingBinder"/> so they are read as <see cref="string"/>.
    /// </summary>
    private readonly HashSet<string> _enumTypeNameSet;

    /// <summary>
    /// Mapper and name of each currently-entered array, pushed on <see cref="EntryType.StartOfArray"/>
    /// and popped in <see cref="ExitArray"/>.
    /// </summary>
    private readonly Stack<ILegacyMapper> _arrayMapperStack = new Stack<ILegacyMapper>();
    private readonly Stack<string> _arrayNameStack = new Stack<string>();

    /// <summary>
    /// Container type names (e.g. "CtyStaffContainer") for composed mapper keys.
    /// Populated by <see cref="EnterNode"/>.
    /// </summary>
    private readonly Stack<string> _containerTypeStack = new Stack<string>();

    /// <summary>
    /// Stack of entry names corresponding to the node currently being entered.
    /// The name is the last non-empty entry name peeked when <see cref="EnterNode"/> is called.
    /// Used as a fallback array name when an array starts without a name of its own.
    /// </summary>
    private readonly Stack<string> _nodeOwnerNameStack = new Stack<string>();

    /// <summary>
    /// Parallel to <see cref="EnterNode"/> calls: tracks whether <see cref="_nodeOwnerNameStack"/> received a
    /// push for the current node (only when <see cref="lastNonEmptyEntryName"/> was non-empty), so that
    /// <see cref="ExitNode"/> only pops what was pushed and the stacks stay in sync.
    /// </summary>
    private readonly Stack<bool> _pushedOwnerNameStack = new Stack<bool>();
    internal string lastNonEmptyEntryName;
    private readonly Stack<bool> _pushedDictionaryOwnerStack = new Stack<bool>();
    private readonly Stack<bool> _pushedContainerTypeStack = new Stack<bool>();

    /// <summary>
    /// Stack of owner names for currently-entered dictionary nodes. When a
    /// <see cref="IsDictionaryType"/> node is entered, the last-peeked entry name
    /// (e.g. "ResourceNeedsCounter", "OwnedLots", "LoadedRadius") is saved here.
    /// </summary>
    private readonly Stack<string> _dictionaryOwnerNameStack = new Stack<string>();

    /// <summary>
    /// Runtime types of the currently-entered nodes (one entry per successful <see cref="EnterNode"/>,
    /// <c>null</c> when the node has no type). Walked by <see cref="TryGetMapper"/> for type-scoped keys.
    /// </summary>
    private readonly Stack<Type> _runtimeTypeStack = new Stack<Type>();

    /// <summary>
    /// Stack of the names of each currently-entered node.
    /// </summary>
    private readonly Stack<string> _typeStack = new Stack<string>();

    private readonly HashSet<string> _thrownWarningKeys = new HashSet<string>();

    /// <param name="inner">The inner data reader.</param>
    /// <param name="migrations">Flat migration dictionary. Typically baked for a specific declaring type.</param>
    /// <param name="enumTypeNamesToAliasToString">
    /// Declaring enum <c>FullName</c>s whose Odin deserializers must be aliased to <see cref="string"/> (see
    /// <see cref="EnumToStringAliasingBinder"/>).
    /// </param>
    public IntToStringMigratingDataReader(IDataReader inner,
        IReadOnlyDictionary<string, ILegacyMapper> migrations,
        IReadOnlyCollection<string> enumTypeNamesToAliasToString)
    {
        _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        _migrations = migrations ?? throw new ArgumentNullException(nameof(migrations));
        if (enumTypeNamesToAliasToString == null)
        {
            throw new ArgumentNullException(nameof(enumTypeNamesToAliasToString));
        }

        // Matching is ordinal, so an enum name must equal Type.FullName exactly, including case.
        _enumTypeNameSet = new HashSet<string>(enumTypeNamesToAliasToString, StringComparer.Ordinal);
        // Setting the binder after the set is built lets the aliasing binder see every enum name.
        // A null inner binder stays null rather than being wrapped.
        _inner.Binder = _inner.Binder is null
            ? null
            : new EnumToStringAliasingBinder(_inner.Binder, _enumTypeNameSet, this);
    }

    // ────────────────────────────────────────────────────────────────
    // PeekEntry: translate entry types based on which mapper will consume the value
    // ────────────────────────────────────────────────────────────────

    public EntryType PeekEntry(out string name)
    {
        var result = _inner.PeekEntry(out name);

        if (!string.IsNullOrEmpty(name))
        {
            // An empty name never overwrites the last name, so nodes and arrays written without
            // names inherit the member name peeked just before them.
            lastNonEmptyEntryName = name;
        }

        // Inside a dictionary, the "comparer" entry is reported as null so it gets skipped.
        if (_dictionaryOwnerNameStack.Count > 0 && string.Equals(name, "comparer", StringComparison.Ordinal))
        {
            // Reporting "comparer" as Null makes the caller call ReadNull, which skips the whole
            // comparer entry instead of deserializing it.
            return EntryType.Null;
        }

        // StartOfArray: push name/mapper (arrayNameStack tracks per-nesting-level identity).
        if (result == EntryType.StartOfArray)
        {
            // Fallback order for an unnamed array: its own name, then the enclosing dictionary
            // owner, then the enclosing node owner, then the inner node name. For example, the
            // entry array of a dictionary stored under "OwnedLots" is keyed "OwnedLots".
            var arrayName = !string.IsNullOrEmpty(name)
                ? name
                : (_dictionaryOwnerNameStack.Count > 0
                    ? _dictionaryOwnerNameStack.Peek()
                    : (_nodeOwnerNameStack.Count > 0
                        ? _nodeOwnerNameStack.Peek()
                        : CurrentNodeName));
            _arrayNameStack.Push(arrayName);
            // A null mapper is still pushed, so the mapper and name stacks stay the same depth as
            // open arrays. ExitArray pops both.
            _arrayMapperStack.Push(TryGetMapper(arrayName));
            return result;
        }

        // Only integer entries are ever reported as something else. Every other entry type passes
        // through unchanged.
        if (result != EntryType.Integer)
        {
            return result;
        }

        // Named entries: if we have a mapper for them, report them as String. Otherwise pass through.
        if (!string.IsNullOrEmpty(name))
        {
            switch (name)
            {
                case "$k":
                case "$v":
                {
                    // Dictionary key/value: use name derived from owner.
                    return ResolveMapperForStringRead(name) is null ? EntryType.Integer : EntryType.String;
                }
            }

            // Fall through to the default name-based lookup.
            return TryGetMapper(name) is null ? EntryType.Integer : EntryType.String;
        }

        // Unnamed entry: use the enclosing array's mapper if we have one.
        if (_arrayMapperStack.Count > 0 && _arrayMapperStack.Peek() != null)
        {
            // An unnamed integer inside an array with a mapper, such as an enum list element, is
            // reported as String.
            return EntryType.String;
        }

        return EntryType.Integer;
    }

    // ────────────────────────────────────────────────────────────────
    // ReadString: translate both native strings and legacy ints back to a single
    // owner-scoped logical string via the mapper.
    // ────────────────────────────────────────────────────────────────

    public bool ReadString(out string value)
    {
        // PeekEntry must be called BEFORE reading to determine type.
        var entryType = _inner.PeekEntry(out var peekedName);
        var mapper = ResolveMapperForStringRead(peekedName);

        // Null mapper: delegate to inner for native entries.
        if (mapper == null)
            return _inner.ReadString(out value);

        // Native string entry
        if (entryType == EntryType.String)
        {
            if (!_inner.ReadString(out value)) return false;

            // A native string that holds an int is re-mapped.
            if (int.TryParse(value, out var intValue))
            {
                // A numeric string with no mapping becomes empty, not the raw digits, so the value
                // is never mistaken for a logical name.
                value = mapper.TryMap(intValue, out var logical) ? logical : string.Empty;
            }
            return true;
        }

        // Integer entry
        if (entryType == EntryType.Integer)
        {
            if (_inner.ReadInt32(out var intValue))
            {
                // The TryMap result is ignored. The entry is consumed, so this returns true with
                // whatever value the mapper sets on a miss.
                mapper.TryMap(intValue, out value);
                return true;
            }

            // The Int64 path is tried only after ReadInt32 fails. The cast to int keeps the low 32
            // bits, so a value outside the int range maps as a wrapped number.
            if (_inner.ReadInt64(out var longValue))
            {
                mapper.TryMap((int) longValue, out value);
                return true;
            }
            value = string.Empty;
            return false;
        }

        if (entryType != EntryType.Null)
        {
            return _inner.ReadString(out value);
        }

        // Null entry: read it as a null string.
        if (!_inner.ReadNull())
        {
            value = string.Empty;
            return false;
        }
        // A stored null stays null rather than becoming empty. This differs from the failure
        // paths, which return an empty string.
        value = null;
        return true;
    }

    /// <summary>
    /// Determines which mapper to apply for a ReadString call given the entry's name (may be
    /// empty for unnamed entries such as array elements).
    /// Returns null if no mapper is registered for this entry (caller should delegate to inner).
    /// </summary>
    private ILegacyMapper ResolveMapperForStringRead(string entryName)
    {
        if (string.IsNullOrEmpty(entryName))
        {
            // Unnamed entries use the mapper of the enclosing array, if any.
            if (_arrayMapperStack.Count > 0)
                return _arrayMapperStack.Peek();
            return null;
        }

        // Odin dictionary key/value entries ("$k"/"$v"). Derive mapper name from
        // the owner context and append ".key"/".value".
        if (entryName == "$k" || entryName == "$v")
        {
            string derivedName;
            // The array name wins over the dictionary owner because a dictionary's pairs sit
            // inside the array whose name was derived from that owner. For example, a "$k" under
            // "OwnedLots" looks up "OwnedLots.key".
            if (_arrayNameStack.Count > 0)
            {
                derivedName = _arrayNameStack.Peek();
            }
            else if (_dictionaryOwnerNameStack.Count > 0)
            {
                derivedName = _dictionaryOwnerNameStack.Peek();
            }
            else
            {
                return null;
            }

            if (string.IsNullOrEmpty(derivedName))
            {
                return null;
            }

            var suffix = entryName == "$k" ? ".key" : ".value";
            return TryGetMapper(derivedName + suffix);
        }

        return TryGetMapper(entryName);
    }

    /// <summary>
    /// Single mapper lookup used by <see cref="ReadString"/> and pass-through detection in <see cref="PeekEntry"/>.
    /// Resolution order: **(0) container type + member name** using <see cref="_containerTypeStack"/>, **(1)
    /// runtime type chain** (<c>Type.Name + "." + name</c> then <c>Type.FullName + "." + name</c>,
    /// e.g. <c>LevelDesign.FeatureToggles.BackgroundChange</c>), **(2)** <c>"typeName.member"</c> for the type
    /// at the top of <see cref="_typeStack"/> when no runtime types are known, **(3)** bare member name.
    /// </summary>
    private ILegacyMapper TryGetMapper(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        // Container-scoped composed key:
        // "CtyStaffContainer" + "StaffManager" = "CtyStaffContainer.StaffManager"
        if (_containerTypeStack.Count > 0)
        {
            // Most specific first: the innermost container type plus member, such as
            // "CtyStaffContainer.StaffManager", beats every runtime-type and bare key.
            string containerKey = _containerTypeStack.Peek() + "." + name;
            if (_migrations.TryGetValue(containerKey, out var containerMapper))
            {
                return containerMapper;
            }
        }

        // Full runtime ancestry from innermost to outermost, including base types. At each type the
        // short name is tried first, then the full name.
        if (_runtimeTypeStack.Count > 0)
        {
            // Stack enumeration runs from the innermost node outward, so the closest owning type
            // wins. Within a type, base types are tried after the type itself.
            foreach (var type in _runtimeTypeStack)
            {
                // Collections and typeless nodes are skipped so that a List or Dictionary never
                // acts as the owner in a "Type.member" key.
                if (IsIgnoredMigrationType(type))
                {
                    continue;
                }
                for (var t = type; t != null; t = t.BaseType)
                {
                    var shortName = t.Name + "." + name;
                    if (_migrations.TryGetValue(shortName, out var shortMapper))
                    {
                        return shortMapper;
                    }

                    var fullTypeName = t.FullName;
                    if (!string.IsNullOrEmpty(fullTypeName))
                    {
                        var fullName = fullTypeName + "." + name;
                        if (_migrations.TryGetValue(fullName, out var fullMapper))
                        {
                            return fullMapper;
                        }
                    }
                }
            }
        }
        else if (_typeStack.Count > 0)
        {
            var typeKey = _typeStack.Peek() + "." + name;
            if (_migrations.TryGetValue(typeKey, out var typeMapper))
            {
                return typeMapper;
            }
        }

        // A bare member-name key is the last resort and applies at any depth, so it matches every
        // owner with that member name.
        return _migrations.TryGetValue(name, out var bare) ? bare : null;
    }

    /// <summary>
    /// Build a debug context dump for a ReadString invocation.
    /// </summary>
    internal string GetDebugContext(string entryName = null)
    {
        var sb = new StringBuilder(256);
        sb.Append("Path=");
        if (_typeStack.Count == 0)
        {
            sb.Append("<root>");
        }
        else
        {
            var types = _typeStack.ToArray();
            for (var i = types.Length - 1; i >= 0; i--)
            {
                // Five is the length of "Path=", so a separator is written only between names,
                // never right after the prefix.
                if (sb.Length > 5)
                {
                    sb.Append('/');
                }
                sb.Append(types[i]);
            }
        }
        if (!string.IsNullOrEmpty(entryName))
        {
            sb.Append('.');
            sb.Append(entryName);
        }
        else if (IsInArrayNode && _arrayNameStack.Count > 0)
        {
            sb.Append('.');
            sb.Append(_arrayNameStack.Peek());
            sb.Append("[]");
        }
        sb.Append(" CurrentNodeName=");
        sb.Append(CurrentNodeName);
        sb.Append(" Depth=");
        sb.Append(CurrentNodeDepth);
        sb.Append(" NodeId=");
        sb.Append(CurrentNodeId);
        sb.Append(" InArray=");
        sb.Append(IsInArrayNode);

        return sb.ToString();
    }

    // ────────────────────────────────────────────────────────────────
    // EnterNode / ExitNode: keep a parallel type stack for debugging and name-aware lookups
    // ────────────────────────────────────────────────────────────────

    public bool EnterNode(out Type type)
    {
        if (!_inner.EnterNode(out type))
        {
            return false;
        }

        // Old saves often use empty node names; fall back to the node's type name.
        string typeName = string.IsNullOrEmpty(_inner.CurrentNodeName)
            ? (type == null ? CurrentNodeName : type.Name)
            : _inner.CurrentNodeName;
        _typeStack.Push(typeName);
        _runtimeTypeStack.Push(type);
        // Each flag stack records whether its paired name stack was pushed for this node, so
        // ExitNode pops exactly one level per node even when nothing was pushed.
        _pushedOwnerNameStack.Push(!string.IsNullOrEmpty(lastNonEmptyEntryName));
        if (!string.IsNullOrEmpty(lastNonEmptyEntryName))
        {
            _nodeOwnerNameStack.Push(lastNonEmptyEntryName);
        }
        // A dictionary owner is recorded only when a name is known. An anonymous dictionary's
        // pairs then resolve through an enclosing array name, or get no mapper.
        var isDict = type != null && IsDictionaryType(type) && !string.IsNullOrEmpty(lastNonEmptyEntryName);
        _pushedDictionaryOwnerStack.Push(isDict);
        if (isDict)
        {
            _dictionaryOwnerNameStack.Push(lastNonEmptyEntryName);
        }
        var isContainer = type != null && IsContainerType(type);
        _pushedContainerTypeStack.Push(isContainer);
        if (isContainer)
        {
            _containerTypeStack.Push(type.Name);
        }

        return true;
    }

    public bool ExitNode()
    {
        if (!_inner.ExitNode())
        {
            return false;
        }

        // Pops are guarded so an ExitNode without a matching tracked EnterNode cannot throw. Under
        // normal pairing, every flag stack has one entry per entered node.
        if (_typeStack.Count > 0)
        {
            _typeStack.Pop();
        }
        if (_runtimeTypeStack.Count > 0)
        {
            _runtimeTypeStack.Pop();
        }
        if (_pushedOwnerNameStack.Count > 0 && _pushedOwnerNameStack.Pop() && _nodeOwnerNameStack.Count > 0)
        {
            _nodeOwnerNameStack.Pop();
        }
        if (_pushedDictionaryOwnerStack.Count > 0 && _pushedDictionaryOwnerStack.Pop() && _dictionaryOwnerNameStack.Count > 0)
        {
            _dictionaryOwnerNameStack.Pop();
        }
        if (_pushedContainerTypeStack.Count > 0 && _pushedContainerTypeStack.Pop() && _containerTypeStack.Count > 0)
        {
            _containerTypeStack.Pop();
        }

        return true;
    }

    public bool ExitArray()
    {
        if (!_inner.ExitArray())
        {
            return false;
        }

        // Both stacks pop together to stay the same depth. Arrays entered through EnterArray
        // alone, without a StartOfArray peek, push nothing here, which is why the pops are
        // guarded.
        PopIfAny(_arrayMapperStack);
        PopIfAny(_arrayNameStack);
        return true;
    }

    private static bool IsIgnoredMigrationType(Type type)
    {
        if (type == null)
            return true;

        // String and byte[] are not ignored; other enumerable objects (Lists, Dictionaries) are skipped
        // so we don't treat them as the owning "type" for fields.
        if (type == typeof(string))
            return false;
        if (type == typeof(byte[]))
            return false;

        try
        {
            return typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
        }
        catch (TypeLoadException)
        {
            // Can't even evaluate IsAssignableFrom on this type — treat as ignored.
            return true;
        }
    }

    /// <summary>
    /// <c>true</c> when <paramref name="t"/> is a custom type (no primitives, strings, enums or collections other than byte[]).
    /// </summary>
    private static bool IsContainerType(Type t)
    {
        if (t == null) return false;
        if (t.IsPrimitive) return false;
        if (t == typeof(string)) return false;
        if (t.IsEnum) return false;
        try
        {
            // byte[] counts as a container, so it can push a container name. Any type whose
            // assignability check throws is also treated as a container.
            if (typeof(System.Collections.IEnumerable).IsAssignableFrom(t) && t != typeof(byte[]))
                return false;
        }
        catch (TypeLoadException) { return true; }
        return true;
    }

    private static bool IsDictionaryType(Type type)
    {
        if (type == null)
            return false;
        try
        {
            // Only the exact Dictionary<,> definition matches. Derived types and other IDictionary
            // implementations are not tracked as dictionaries.
            return type.IsGenericType
                && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>);
        }
        catch (TypeLoadException)
        {
            return false;
        }
    }

    private static void PopIfAny<T>(Stack<T> stack)
    {
        if (stack.Count == 0)
        {
            return;
        }

        stack.Pop();
    }

    // ────────────────────────────────────────────────────────────────
    // Pass-through delegations
    // ────────────────────────────────────────────────────────────────

    public DeserializationContext Context
    {
        get => _inner.Context;
        set => _inner.Context = value;
    }

    public int CurrentNodeDepth => _inner.CurrentNodeDepth;
    public int CurrentNodeId => _inner.CurrentNodeId;
    public string CurrentNodeName => _inner.CurrentNodeName;

    [Obsolete]
    public Stream Stream
    {
        get => _inner.Stream;
        set => _inner.Stream = value;
    }

    public bool IsInArrayNode => _inner.IsInArrayNode;

    public TwoWaySerializationBinder Binder
    {
        get => _inner.Binder;
        // Any binder assigned later is wrapped again, so the enum aliasing survives when a caller
        // replaces the binder.
        set => _inner.Binder = value is null
            ? null
            : new EnumToStringAliasingBinder(value, _enumTypeNameSet, this);
    }

    public void Dispose()
    {
        _inner.Dispose();
    }

    public bool EnterArray(out long length)
    {
        return _inner.EnterArray(out length);
    }

    public string GetDataDump()
    {
        return _inner.GetDataDump();
    }

    public void PrepareNewSerializationSession()
    {
        _inner.PrepareNewSerializationSession();
    }

    public bool ReadBoolean(out bool value)
    {
        return _inner.ReadBoolean(out value);
    }

    public bool ReadByte(out byte value)
    {
        return _inner.ReadByte(out value);
    }

    public bool ReadChar(out char value)
    {
        return _inner.ReadChar(out value);
    }

    public bool ReadDecimal(out decimal value)
    {
        return _inner.ReadDecimal(out value);
    }

    public bool ReadDouble(out double value)
    {
        return _inner.ReadDouble(out value);
    }

    public bool ReadExternalReference(out Guid guid)
    {
        return _inner.ReadExternalReference(out guid);
    }

    public bool ReadExternalReference(out int index)
    {
        return _inner.ReadExternalReference(out index);
    }

    public bool ReadExternalReference(out string id)
    {
        return _inner.ReadExternalReference(out id);
    }

    public bool ReadGuid(out Guid value)
    {
        return _inner.ReadGuid(out value);
    }

    public bool ReadInt16(out short value)
    {
        return _inner.ReadInt16(out value);
    }

    public bool ReadInt32(out int value)
    {
        return _inner.ReadInt32(out value);
    }

    public bool ReadInt64(out long value)
    {
        return _inner.ReadInt64(out value);
    }

    public bool ReadInternalReference(out int id)
    {
        return _inner.ReadInternalReference(out id);
    }

    public bool ReadNull()
    {
        // The raw name is peeked here because PeekEntry on this reader reports a "comparer" of any
        // type as Null. Skipping it consumes whatever was actually stored.
        _inner.PeekEntry(out var peekedName);
        if (string.Equals(peekedName, "comparer", StringComparison.Ordinal))
        {
            SkipEntry();
            return true;
        }

        return _inner.ReadNull();
    }

    public bool ReadPrimitiveArray<T>(out T[] array) where T : struct
    {
        return _inner.ReadPrimitiveArray(out array);
    }

    public bool ReadSByte(out sbyte value)
    {
        return _inner.ReadSByte(out value);
    }

    public bool ReadSingle(out float value)
    {
        return _inner.ReadSingle(out value);
    }

    public bool ReadUInt16(out ushort value)
    {
        return _inner.ReadUInt16(out value);
    }

    public bool ReadUInt32(out uint value)
    {
        return _inner.ReadUInt32(out value);
    }

    public bool ReadUInt64(out ulong value)
    {
        return _inner.ReadUInt64(out value);
    }

    public void SkipEntry() => SkipEntry(false);

    /// <param name="nested">
    /// True for an entry inside a skipped one. Such an entry was never peeked through <see cref="PeekEntry"/>,
    /// so an array there pushed no name or mapper.
    /// </param>
    private void SkipEntry(bool nested)
    {
        // Peek what's at the head. If it's a node start (composite value),
        // we must consume the node. If it's an array start, we
        // must consume the array. Otherwise, fall back to the
        // inner skip logic.
        var entryType = _inner.PeekEntry(out _);

        if (entryType == EntryType.StartOfNode)
        {
            if (!_inner.EnterNode(out _))
                return;

            // Skip every entry inside this node until we hit its EndOfNode.
            // Nested nodes are handled by the recursive call.
            while (true)
            {
                var nextEntry = _inner.PeekEntry(out _);
                if (nextEntry == EntryType.EndOfNode) break;
                SkipEntry(true);
            }
            // The ExitNode and ExitArray results are ignored. Skipping is best-effort and has no
            // failure to report.
            _inner.ExitNode();
        }
        else if (entryType == EntryType.StartOfArray)
        {
            if (!_inner.EnterArray(out var length))
                return;

            // A negative length means the array runs until EndOfArray.
            if (length >= 0)
            {
                for (long i = 0; i < length; i++)
                    SkipEntry(true);
            }
            else
            {
                while (true)
                {
                    var nextEntry = _inner.PeekEntry(out _);
                    if (nextEntry == EntryType.EndOfArray) break;
                    SkipEntry(true);
                }
            }
            // The array the caller peeked pushed its name and mapper, so its ExitArray pops them.
            if (nested) _inner.ExitArray();
            else ExitArray();
        }
        else
        {
            // Primitives, strings, null, references: delegate.
            _inner.SkipEntry();
        }
    }
}
