/*
 * Formats a customer's address fields into one line: address, postal code, city, state in
 * parentheses, and country.
 */
using sw.j1grpc;

namespace MITEVEX.J1Comm.Extensions
{
    public static class ClienteExtension
    {
        public static string ToAddress(this Cliente c) => $"{c.Address} - {c.Postal}, {c.City} ({c.State}) - {c.Country}";
    }
}
