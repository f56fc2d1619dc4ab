/*
 * Hand-written protobuf message with one repeated field. MergeFrom(CodedInputStream) reads it,
 * WriteTo and CalculateSize write and size it through the same codec, and Parser builds a new
 * instance for the bytes to be merged into.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace sw.j1grpc
{
    /// <summary>
    /// The J1 sensors of a stored memory as one protobuf message: field 1 repeats one
    /// DiaSensorElements per sensor. TabCustomer stores its bytes in the database.
    /// </summary>
    public sealed class SwSensors : IMessage<SwSensors>
    {
        /// <summary>
        /// Tag 10 is field number 1 with wire type 2 (1 &lt;&lt; 3 | 2), the length-delimited form
        /// each embedded DiaSensorElements takes.
        /// </summary>
        private static readonly FieldCodec<DiaSensorElements> _ListCodec = FieldCodec.ForMessage(10, DiaSensorElements.Parser);

        public static MessageParser<SwSensors> Parser { get; } = new MessageParser<SwSensors>(() => new SwSensors());

        public RepeatedField<DiaSensorElements> List { get; } = new RepeatedField<DiaSensorElements>();

        MessageDescriptor IMessage.Descriptor => null;

        /// <summary>
        /// A null message merges nothing; otherwise its elements are appended after the ones
        /// already held.
        /// </summary>
        public void MergeFrom(SwSensors message)
        {
            if (message != null)
                List.Add(message.List);
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            // ReadTag returns 0 at the end of input, which ends the loop; any other field is
            // skipped, so bytes with extra fields still parse.
            while ((tag = input.ReadTag()) != 0)
            {
                if (tag == 10)
                    List.AddEntriesFrom(input, _ListCodec);
                else
                    input.SkipLastField();
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            List.WriteTo(output, _ListCodec);
        }

        public int CalculateSize()
        {
            return List.CalculateSize(_ListCodec);
        }

        public SwSensors Clone()
        {
            var clone = new SwSensors();
            // Each element is cloned, so editing the copy leaves this message unchanged.
            foreach (var element in List)
                clone.List.Add(element.Clone());
            return clone;
        }

        public bool Equals(SwSensors other)
        {
            // RepeatedField.Equals compares elements in order, so the same sensors in another
            // order are unequal.
            return other != null && List.Equals(other.List);
        }

        public override bool Equals(object other) => Equals(other as SwSensors);

        public override int GetHashCode() => List.GetHashCode();
    }
}
