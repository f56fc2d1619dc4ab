
/*
 * Plain data holder for one operator: id, display name, avatar and ordering position.
 */
namespace EllaLio.Core.Data.Analyzer
{
    public class Operator
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public string Avatar { get; set; }
        public int Order { get; set; }
    }
}
