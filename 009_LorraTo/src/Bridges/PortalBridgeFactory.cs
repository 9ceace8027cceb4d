/*
 * Chooses and constructs the APortalBridge subclass that serves one request from Altezo. GetBridge
 * branches first on the input's InputType, then on its ConnectionType, and for several connection
 * types also on the SettingsType of the connection settings, so one kind of request can map to an
 * MSSQL, ODBC, Accpac or Adagio implementation. Database queries are delegated to
 * GetDatabaseBridge. Combinations without an implementation throw an exception, and the factory
 * keeps no state between calls.
 */
using System;
using LorraTo.Bridges.Accpac;
using LorraTo.Bridges.Accpac.OrderCreator;
using LorraTo.Bridges.Accpac.Serializer;
using LorraTo.Bridges.Adagio;
using LorraTo.Bridges.AddCard;
using LorraTo.Bridges.Database;
using LorraTo.Input;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Settings.MSSQL;

namespace LorraTo.Bridges
{
    /// <summary>
    /// Factory class for getting implementations of APortalBridge
    /// </summary>
    public class PortalBridgeFactory
    {
        /// <summary>
        /// Gets a portal bridge depending on inputs.
        /// </summary>
        /// <param name="opts">The connection settings.</param>
        /// <param name="input">The input from Altezo.</param>
        /// <returns>A portal bridge depending on inputs.</returns>
        public static APortalBridge GetBridge(WebConnectSettings opts, AltezoInput input)
        {
            // The outer switch handles only Command and Query; any other InputType falls to the
            // default and raises ArgumentException naming the value.
            switch (input.InputType)
            {
                case InputType.Command:
                    // Commands branch on the connection type; this inner switch has no default, so
                    // a type not listed here, such as RetrieveSettings, falls through to the
                    // exception after it.
                    switch (input.Type)
                    {
                        case ConnectionType.AccpacView:
                            // Requires opts to be an AccpacServerOptions instance; the cast throws
                            // InvalidCastException for any other settings object.
                            return new AccpacUpdaterPortalBridge((AccpacServerOptions)opts, input);
                        case ConnectionType.Database:
                            // Database updates accept Accpac and MSSQL settings through the MSSQL
                            // updater and ODBC settings through the ODBC updater; Adagio and any
                            // other settings type reach the exception below.
                            if (opts.SettingsType == WebConnectSettingsType.Accpac ||
                                 opts.SettingsType == WebConnectSettingsType.MSSQL)
                            {
                                return new MSSQLUpdaterPortalBridge(opts, input);
                            }
                            else if (opts.SettingsType == WebConnectSettingsType.ODBC)
                            {
                                return new OdbcUpdater(opts, input);
                            }                    
                            else 
                            {
                                throw new Exception("Updating through " + opts.SettingsType + " has not been implemented.");
                            }
                        case ConnectionType.InsertAccpacView:
                            throw new Exception("Inserting into Views has not been implemented.");
                        case ConnectionType.InsertDatabase:
                            // Only ODBC settings get a dedicated inserter; every other settings
                            // type, Adagio included, is sent to the MSSQL inserter.
                            if (opts.SettingsType == WebConnectSettingsType.ODBC)
                            {
                                return new OdbcInserter(opts, input);
                            }
                            else 
                            {
                                return new MSSQLInserter(opts, input);
                            }
                        case ConnectionType.Serializer:
                            return new SerializerBridge(opts, input);
                        case ConnectionType.DeleteDatabase:
                            // Deletes split the same way as inserts: ODBC to its own deleter,
                            // every other settings type to the MSSQL deleter.
                            if (opts.SettingsType == WebConnectSettingsType.ODBC)
                            {
                                return new OdbcDeleter(opts, input);
                            }
                            else 
                            {
                                return new MSSQLDeleter(opts, input);
                            }
                        case ConnectionType.CreateARReceipt:
                            // AR receipts pick the implementation by settings type: Accpac and
                            // Adagio each have one, while MSSQL or ODBC settings throw.
                            if(opts.SettingsType == WebConnectSettingsType.Accpac) return new ARReceiptCreator(opts, input);
                            else if(opts.SettingsType == WebConnectSettingsType.Adagio) return new AdagioCashCreator(opts, input);
                            else throw new Exception($"{opts.SettingsType} does not support AR Receipts.");
                        case ConnectionType.AddCardPaytelligence:
                            return new PayTelCardInserterPortalBridge(opts, input);
                        case ConnectionType.AddCardSageExchange:
                            return new SageCardInserter(opts, input);
                        case ConnectionType.CardInserter:
                            // The choice of card inserter is handed to CardInserterFactory with
                            // the same settings and input.
                            return CardInserterFactory.GetCardInserterBridge(opts, input);
                        case ConnectionType.AuthenticationChangePassword:
                            return new Authentication.N49LoginChangePasswordBridge(opts, input);
                        case ConnectionType.OrderCreator:
                            if(opts.SettingsType == WebConnectSettingsType.Accpac) return new OEOrderCreator(opts, input);
                            else throw new Exception($"{opts.SettingsType} Does not support order creation.");
                        case ConnectionType.PriceQuery:
                            if (opts.SettingsType == WebConnectSettingsType.Accpac) return new PriceQuery(opts, input);
                            else throw new Exception($"{opts.SettingsType} Does not support price query.");
                        case ConnectionType.AuthenticationRequestResetPassword:
                            return new Authentication.N49LoginRequestPasswordChangeBridge(opts, input);
                        case ConnectionType.AuthenticationResetPasswordChange:
                            return new Authentication.N49LoginResetPasswordChangeBridge(opts, input);
                        case ConnectionType.AuthenticationLogin:
                            return new Authentication.N49LoginBridge(opts, input);
                        case ConnectionType.UpdateSettings:
                            if (opts.SettingsType == WebConnectSettingsType.Accpac) return new SageSettingUpdate(opts, input);
                            else throw new Exception($"{opts.SettingsType} Does not support updating settings.");
                        case ConnectionType.TestSettings:
                            // Testing settings is allowed for every settings type; SettingTest
                            // itself branches on the type when its output is requested.
                            return new SettingTest(opts, input);
                    }

                    // Reached only when the command's connection type matched no case above, for
                    // example a Command whose type is RetrieveSettings.
                    throw new Exception(input.Type + " does not allow Commands");
                case InputType.Query:
                    // Query inputs must be AltezoQuery instances; the cast throws
                    // InvalidCastException if a query-type input is some other AltezoInput.
                    var queryInput = (AltezoQuery)input;
                    switch (queryInput.Type)
                    {
                        // Accpac view queries need Accpac settings, and that is checked before
                        // opts is cast to AccpacServerOptions.
                        case ConnectionType.AccpacView:
                            if (opts.SettingsType == WebConnectSettingsType.Accpac)
                            {
                                return new AccpacViewPortalBridge((AccpacServerOptions)opts, input);
                            }
                            else
                            {
                                throw new Exception(opts.SettingsType + " does not allow Accpac View queries.");
                            }                            
                        case ConnectionType.Database:
                            // Database queries are routed by settings type in GetDatabaseBridge
                            // rather than here.
                            return GetDatabaseBridge(opts, input);
                        case ConnectionType.Serializer:
                            return new DeserializerBridge(opts, input);
                        case ConnectionType.RetrieveSettings:
                            if (opts.SettingsType == WebConnectSettingsType.Accpac) return new SageSettingRetrieve(opts, input);
                            else throw new Exception($"{opts.SettingsType} Does not suport retrieving settings.");
                        default:
                            // Unlike the command branch, an unmatched query type, such as
                            // TestSettings, hits a default and throws ArgumentException rather
                            // than a plain Exception.
                            throw new ArgumentException("Unhandled Connection Type: " + queryInput.Type.ToString());
                    }

                default:
                    throw new ArgumentException("Unhandled Input Type: " + input.InputType.ToString());
            }
        }

        /// <summary>
        /// Gets a portal bridge depending on the database type.
        /// </summary>
        /// <param name="opts">The connection options.</param>
        /// <param name="input">The data from Altezo.</param>
        /// <returns>A portal bridge depending on the database type.</returns>
        private static ADatabasePortalBridge GetDatabaseBridge(WebConnectSettings opts, AltezoInput input)
        {
            // Accpac, Adagio and MSSQL settings all share the MSSQL query bridge, ODBC gets its
            // own, and any other settings type throws ArgumentException.
            switch (opts.SettingsType)
            {
                case WebConnectSettingsType.Accpac:
                case WebConnectSettingsType.Adagio:
                case WebConnectSettingsType.MSSQL:
                    return new MSSQLPortalBridge(opts, input);
                case WebConnectSettingsType.ODBC:
                    return new OdbcPortalBridge(opts, input);
                default:
                    throw new ArgumentException("Unhandled Settings Type: " + opts.SettingsType.ToString());
            }
        }
    }
}
