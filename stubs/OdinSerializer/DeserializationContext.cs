// Stand-in for OdinSerializer.DeserializationContext (outside serializer package): the state of one read.
namespace OdinSerializer
{
    /// <summary>
    /// The state a data reader reads with: the binder that turns stored type names into types.
    /// </summary>
    public sealed class DeserializationContext
    {
        public DeserializationContext()
        {
            Binder = new DefaultSerializationBinder();
        }

        public TwoWaySerializationBinder Binder { get; set; }
    }
}
