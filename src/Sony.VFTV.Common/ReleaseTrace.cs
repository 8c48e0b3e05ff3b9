using System;

namespace Sony.VFTV.Common
{
    /// <summary>
    /// The module's trace: a timestamped line each, on the console.
    /// </summary>
    public static class ReleaseTrace
    {
        /// <summary>
        /// Writes a trace line.
        /// </summary>
        public static void Output(string format, params object[] args)
        {
            string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text);
        }

        /// <summary>
        /// Writes a detail trace line.
        /// </summary>
        public static void LowerOutput(string text)
        {
            Output(text);
        }

        /// <summary>
        /// The browser's trace.
        /// </summary>
        public static class BrowserCSTrace
        {
            /// <summary>
            /// Writes an error line.
            /// </summary>
            public static void ErrorOutput(string text)
            {
                Output("ERROR " + text);
            }
        }

        /// <summary>
        /// The framework's trace.
        /// </summary>
        public static class FrameWorkCSTrace
        {
            /// <summary>
            /// Writes a trace line.
            /// </summary>
            public static void NormalTrace(string text)
            {
                Output(text);
            }
        }
    }
}
