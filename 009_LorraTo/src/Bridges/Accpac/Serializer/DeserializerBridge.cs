using System.Xml;
using LorraTo.Settings;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.Serializer;

namespace LorraTo.Bridges.Accpac.Serializer
{
    /// <summary>
    /// Bridge to use deserializer from serializer library
    /// </summary>
    internal class DeserializerBridge : ASerializerBridge
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opts"></param>
        /// <param name="input"></param>
        public DeserializerBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        /// <summary>
        /// De-serializes the provided serialized xml.
        /// </summary>
        /// <param name="serializer"></param>
        /// <param name="xmlDoc"></param>
        /// <param name="errorManager"></param>
        /// <param name="keyfield"></param>
        /// <returns></returns>
        protected override XmlDocument Serialize(SuperViewSerializer serializer, XmlDocument xmlDoc, ErrorManager errorManager, string keyfield)
        {
            // The keyfield argument is not used by this bridge; the deserializer's document is
            // returned as-is.
            return serializer.Deserialize(xmlDoc, errorManager);
        }
    }
}
