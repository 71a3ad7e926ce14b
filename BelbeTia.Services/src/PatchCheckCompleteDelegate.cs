/*
 * Callback that receives the ServicePatcher whose patch check has finished.
 */
namespace BelbeTia.Services
{
    public delegate void PatchCheckCompleteDelegate(ServicePatcher patcher);
}
