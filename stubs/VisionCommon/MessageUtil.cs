// Stand-in for the host's toast messages (VisionCommon).
namespace VisionCommon
{
    public static class MessageUtil
    {
        /// <summary>
        /// No host shows toasts here: the message goes to Trace.
        /// </summary>
        public static void ShowErrorToast(string message)
        {
            System.Diagnostics.Trace.WriteLine($"[Toast][Error] {message}");
        }
    }
}
