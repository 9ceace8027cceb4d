/*
 * Defines a three-member enum listing Detail, Warning and Error.
 */
using OblaLor;

using AccpacCOMAPI;

namespace Veltato.Sage300.Core.ExtensionMethods
{    
    /// <summary>
    /// With no explicit values, Detail is 0, Warning 1 and Error 2.
    /// </summary>
    public enum LogType { Detail, Warning, Error }
}
