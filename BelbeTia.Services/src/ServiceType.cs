/*
 * Service kinds as distinct powers of two that can be combined bitwise, with Unknown as zero.
 */
using System;

namespace BelbeTia.Services
{
    [Serializable()]
    public enum ServiceType
    {
        Unknown = 0x00,
        Game = 0x01,
        Mod = 0x02,
        Map = 0x04,
        Filter = 0x08
    }
}
