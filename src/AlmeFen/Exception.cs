/*
 * Library exception that carries a Code category with its message, so handlers can tell parse,
 * I/O, timeout and hash failures apart.
 */
namespace AlmeFen 
{
    using UnityEngine;

    /// <summary>
    /// Inside namespace AlmeFen the bare name Exception refers to this class, not System.Exception.
    /// </summary>
    public class Exception : System.Exception
    {
        /// <summary>
        /// Initializer reports Parse both for a missing end marker and for a version mismatch after
        /// redownload.
        /// </summary>
        public enum Code {
            Unknown             = 0,
            FileIO              = 1,
            FileEOF             = 2,
            Timeout             = 3,
            Md5Hash             = 4,
            Parse               = 5,
        }
        
        public Code code;
        
        public Exception(string msg,
                         Code code)
            : base(msg)
        {
            this.code = code;
        }
        /// <summary>
        /// Renders as type, code and message, e.g. "AlmeFen.Exception [code:Parse] ", with the
        /// message empty here.
        /// </summary>
        public override string ToString()
        {
            string prefix = GetType().ToString();
            string ex = "[code:" + code + "]";
            string msg = Message;
    
            return prefix + " " + ex + " " + msg;
        }
    }
}
