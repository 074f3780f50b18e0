/*
 * Exception type for the application's own errors. It has message, parameterless and serialization
 * constructors, and the last lets the [Serializable] type be rebuilt when deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Welvidor.GlobalEntities
{
    /// <summary>
    /// Create custom exception
    /// </summary>
    [Serializable]
    public class CustomException : Exception
    {
        public CustomException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public CustomException(string message)
            : base(message)
        {

        }
        public CustomException() : base()
        {

        }
    }
}
