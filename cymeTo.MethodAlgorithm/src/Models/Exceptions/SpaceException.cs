/*
 * Exception that carries only a message and adds no members.
 */
using System;

namespace cymeTo.MethodAlgorithm.Models.Exceptions
{
    public class SpaceException : Exception
    {
        public SpaceException(string message):base(message)
        {

        }
    }
}
