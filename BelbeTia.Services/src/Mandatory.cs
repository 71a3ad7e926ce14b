/*
 * Serializable three-level setting: optional, or required to join or to launch.
 */
using System;

namespace BelbeTia.Services
{
    [Serializable()]
    public enum Mandatory
    {
        Optional,
        Join,
        Launch
    }
}
