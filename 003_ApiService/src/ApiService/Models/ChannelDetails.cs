#nullable disable
namespace ApiService.Models
{
    /// <summary>
    /// The channel part of RabbitConsumerDetails: the fields its ToString prints. The names are
    /// the JSON keys they are read from.
    /// </summary>
    public sealed class ChannelDetails
    {
        public string name { get; set; }
        public string node { get; set; }
        public string peer_host { get; set; }
        public int peer_port { get; set; }
    }
}
