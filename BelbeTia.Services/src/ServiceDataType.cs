/*
 * Serializable enum of service data kinds, numbered in order from zero.
 */
using System;

namespace BelbeTia.Services
{
    [Serializable()]
    public enum ServiceDataType
    {
        Detect,
        Full,
        Files,
        Child,
        Modifications,
        File,
        Status
    }
}
