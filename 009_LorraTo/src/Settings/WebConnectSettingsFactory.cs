/*
 * Turns one OPTIONS element into the matching settings object by reading its TYPE element as an
 * integer enum value and switching on it. An entry with no TYPE is treated as Accpac. A TYPE that
 * matches no handled case throws ArgumentException, and non-numeric text makes Convert.ToInt32
 * throw.
 */
using System;
using System.Xml;

namespace LorraTo.Settings
{
    public class WebConnectSettingsFactory
    {
        static public WebConnectSettings LoadSettings(System.Xml.XmlNode node)
        {
            WebConnectSettingsType type;

            XmlNode typeNode = node.SelectSingleNode(WebConnectSettings.TypeNode);

            if (typeNode == null)
            {
                type = WebConnectSettingsType.Accpac;
            }
            else
            {
                // InnerXml is used, so the TYPE content must be a bare number with no markup.
                type = (WebConnectSettingsType)Convert.ToInt32(typeNode.InnerXml);
            }

            switch (type)
            {
                case WebConnectSettingsType.Accpac:
                    return new Accpac.AccpacServerOptions(node);
                case WebConnectSettingsType.ODBC:
                    return new ODBC.ODBCSettings(node);
                case WebConnectSettingsType.Adagio:
                    return new Adagio.AdagioSettings(node);
                case WebConnectSettingsType.MSSQL:
                    return new MSSQL.MSSQLSettings(node);
                default:
                    throw new ArgumentException("Unhandled type <" + type + ">");
            }
        }
    }
}
