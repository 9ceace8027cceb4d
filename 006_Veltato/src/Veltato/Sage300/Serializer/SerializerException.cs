/*
 * Carries the XML node whose serialization failed; the message is copied from the wrapped
 * exception, and the string form first wraps its message in a plain Exception.
 */
using System;
using System.Xml;

namespace Veltato.Sage300.Serializer
{
    public class SerializerException : Exception
    {
        public XmlNode OriginatingNode { get; set; }

        public SerializerException(XmlNode node, Exception innerException) : base(innerException.Message, innerException)
        {
            OriginatingNode = node;
        }

        public SerializerException(XmlNode node, string message) : this(node, new Exception(message))
        { }
    }
}
