namespace BelbeTia.Services
{
    public enum VerifyLevel
    {
        /// <summary>
        /// Service files were checked (possibly too) and game is valid
        /// Good to launch game
        /// </summary>
        Status = 0,
        /// <summary>
        /// Levels are numbered apart from Status at zero; a stored value depends on these explicit
        /// numbers.
        /// </summary>
        FileFullTimes = 1,
        DetectTimes = 2,
        ServiceFilesExist = 3,
        ServiceFilesHash = 4,
    }
}
