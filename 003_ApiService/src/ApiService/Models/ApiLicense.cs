/*
 * Holds a license key. ShortKey is at most its first five characters, or null when Key is null.
 */
using System;

namespace ApiService.Models
{
    public class ApiLicense
    {
        public string Key { get; set; }
        public string ShortKey => Key?.Substring(0, Math.Min(Key?.Length ?? 0, 5));
    }
}
