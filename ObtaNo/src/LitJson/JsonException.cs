/*
 * Exception raised for JSON errors. The internal constructors build a message naming an invalid
 * parser token or an invalid input character. The public constructors take a caller's message.
 * Each kind has an overload that wraps an inner exception.
 */
using System;

namespace LitJson
{
    public class JsonException : ApplicationException
    {
        public JsonException () : base ()
        {
        }

        internal JsonException (ParserToken token) :
            base (String.Format (
                    "Invalid token '{0}' in input string", token))
        {
        }

        internal JsonException (ParserToken token,
                                    Exception inner_exception) :
            base (String.Format (
                    "Invalid token '{0}' in input string", token),
                  inner_exception)
        {
        }

        /// <summary>
        /// The character arrives as an int from the reader and is cast to char only so the message
        /// shows it as text.
        /// </summary>
        internal JsonException (int c) :
            base (String.Format (
                    "Invalid character '{0}' in input string", (char) c))
        {
        }

        internal JsonException (int c, Exception inner_exception) :
            base (String.Format (
                    "Invalid character '{0}' in input string", (char) c),
                  inner_exception)
        {
        }


        public JsonException (string message) : base (message)
        {
        }

        public JsonException (string message,
                                  Exception inner_exception) :
            base (message, inner_exception)
        {
        }
    }
}
