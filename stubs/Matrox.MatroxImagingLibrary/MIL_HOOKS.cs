// Plain stand-in of the Matrox Imaging Library: the hook function types of displays and graphic lists.
namespace Matrox.MatroxImagingLibrary
{
    public delegate MIL_INT MIL_DISP_HOOK_FUNCTION_PTR(MIL_INT HookType, MIL_ID EventId, System.IntPtr UserDataPtr);
    public delegate MIL_INT MIL_GRA_HOOK_FUNCTION_PTR(MIL_INT HookType, MIL_ID EventId, System.IntPtr UserDataPtr);
}
