using System;

namespace BelbeTia.Services
{
    [Serializable()]
    public enum RuleValueType
    {
        /// <summary>
        /// Rule data type is invalid or unknown.
        /// </summary>
        None,
        /// <summary>
        /// YesNo, TrueFalse and OnOff are separate types even though each is two-valued, since they
        /// differ in presentation.
        /// </summary>
        YesNo,
        TrueFalse,
        OnOff,
        Lookup
    }
}
