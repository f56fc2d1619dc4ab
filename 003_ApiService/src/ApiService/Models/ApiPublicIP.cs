/*
 * Holds a public IP address as a single string.
 */
#nullable disable
namespace ApiService.Models
{
    public sealed class ApiPublicIP
    {
        public string ip { get; set; }
    }
}
