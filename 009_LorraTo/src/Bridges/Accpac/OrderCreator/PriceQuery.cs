using LorraTo.Settings;

namespace LorraTo.Bridges.Accpac.OrderCreator
{
    /// <summary>
    /// Bridge to use serializer from serializer library
    /// </summary>
    internal class PriceQuery : AccpacViewBridge
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opts"></param>
        /// <param name="input"></param>
        public PriceQuery(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        { }

        public override System.Xml.XmlDocument GetOutput()
        {
            throw new System.NotImplementedException("PriceQuery.GetOutput is not written yet.");
        }
    }
}
