// Stand-in for the host platform's logger (Aurora.Api): writes each line to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Aurora.Api
{
    public class Logger
    {
        private readonly string _name;

        public Logger(string name)
        {
            _name = name;
        }

        /// <summary>Information.</summary>
        public void I(string message, string func = "")
        {
            Write("I", message, func);
        }

        /// <summary>Error.</summary>
        public void E(string message, string func = "")
        {
            Write("E", message, func);
        }

        /// <summary>Information tagged with the calling function (entry mark when no message).</summary>
        public void FuncI(string message = "", [CallerMemberName] string func = "")
        {
            Write("I", message == "" ? "Enter" : message, func);
        }

        /// <summary>Error tagged with the calling function.</summary>
        public void FuncE(string message, [CallerMemberName] string func = "")
        {
            Write("E", message, func);
        }

        private void Write(string level, string message, string func)
        {
            string where = string.IsNullOrEmpty(func) ? _name : $"{_name}.{func}";
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {where} : {message}");
        }
    }
}
