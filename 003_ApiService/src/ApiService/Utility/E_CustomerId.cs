/*
 * Byte customer codes numbered 0 to 7 by position. Only the first four carry a CustomerId string.
 */
namespace ApiService.Utility;

using ApiService.Customers;

public enum e_CustomerId : byte
{
    [CustomerId("galrelia")] SE,
    [CustomerId("jalnetro")] CL,
    [CustomerId("dortemex")] T6,
    [CustomerId("anonymous")] AN,
    BP,
    AO,
    RM,
    S3,
}
