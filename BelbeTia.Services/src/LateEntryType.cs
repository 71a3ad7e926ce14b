using System;

namespace BelbeTia.Services
{
    /// <summary>
    /// LateEntryType defines how the game handles mid-game entries into the server
    /// 
    /// Undefined : Late entry isn't known or set
    /// NotAllowed : Server will reject all connections after match start
    /// Allowed : No special late entry (Dedicated server games assume this even if PM is sent)
    /// LE2 : BF1942 'Single Life'
    /// Immediate : BF2 'Late Entry'; enable late-joins
    /// LE4 : BF1942 'Unlimited Lives'
    /// LE5 : BF1942 'Limited Lives'
    /// </summary>
    public enum LateEntryType
    {
        /// <summary>
        /// Undefined is set to -1 so the remaining values start at zero; NotAllowed is 0 and LE5 is
        /// 5.
        /// </summary>
        Undefined = -1,
        NotAllowed,
        Allowed,
        /// <summary>
        /// LE2, LE4 and LE5 keep their numeric slot names; renaming them would change nothing
        /// stored, but reordering would.
        /// </summary>
        LE2,
        Immediate,
        LE4,
        LE5
    }
}
