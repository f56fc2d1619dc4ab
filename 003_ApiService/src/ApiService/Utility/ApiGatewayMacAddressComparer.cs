/*
 * Treats two gateways as equal when their mac_address strings are equal, so hash-based collections
 * and LINQ set operations keep one gateway per MAC.
 */
using System.Collections.Generic;
using ApiService.Models;

namespace ApiService.Utility
{
    public sealed class ApiGatewayMacAddressComparer : IEqualityComparer<ApiGateway>
    {
        public bool Equals(ApiGateway? x, ApiGateway? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return x.mac_address == y.mac_address;
        }
        public int GetHashCode(ApiGateway? gateway)
        {
            // Null gateways and null MACs both hash to 0, which agrees with Equals.
            if (gateway is null) return 0;

            if (gateway.mac_address is not null)
                return gateway.mac_address.GetHashCode();

            return 0;
        }
    }
}
