using System;

namespace custom_exception
{
    /// <summary>
    /// The application's own exception: its number, the component it comes from, the class and
    /// function that raised it, and a trace.
    /// </summary>
    public class CCustomException : Exception
    {
        public CCustomException(uint number, String source, String function, String trace)
        {
            Number = number;
            Source = source;
            Function = function;
            Trace = trace;
        }

        public uint Number { get; }
        public String Function { get; }
        public String Trace { get; }
    }
}
