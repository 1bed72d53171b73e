/*
 * Exception whose message prerun shows to the user as the error embed's text.
 */
using DSTXFramework;
using System;

namespace DSTXFramework
{
    public class ChatCommandException : Exception
    {
        public ChatCommandException(string message) : base(message) { }
    }
}
