// Stand-in for OdinSerializer.EntryType (outside serializer package): the kinds of entry a data reader reports.
namespace OdinSerializer
{
    /// <summary>
    /// What the next entry of an <see cref="IDataReader"/> holds.
    /// </summary>
    public enum EntryType
    {
        String,
        Integer,
        FloatingPoint,
        Boolean,
        Null,
        StartOfNode,
        EndOfNode,
        StartOfArray,
        EndOfArray,
        EndOfStream
    }
}
