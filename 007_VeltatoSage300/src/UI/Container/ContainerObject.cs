/*
 * Launches a session object's UI inside an Accpac container. The keys and values are checked for
 * equal length and joined into a parameter string. The roto ID's CLSID is looked up, and an object
 * handle is created with those parameters. The container is then initialised, shown on the
 * caller's window handle and closed.
 */
using System;
using System.Text;
using AccpacCOMAPI;
using AccpacContainer;

namespace Veltato.Sage300.UI.Container
{
    public class ContainerObject
    {
        public static void LaunchUI(AccpacSession session, string rotoID, string[] keys, string[] values, int handle)
        {
            if (keys.Length != values.Length)
                throw new ArgumentException("LaunchUI: Number of keys does not match the number of values.");

            string parametersString = ContainerObject.BuildParameterList(keys, values);

            // If the lookup returns false, nothing is shown and no error is raised.
            if (session.GetObjectCLSID(rotoID, tagDistFileType.DF_DYNAMIC, out string clsid, out string progID))
            {
                session.CreateObjectHandle(rotoID, parametersString, out string objPathID, out clsid, out progID);
                IAccpacContainerObject container = new AccpacContainerObjectClass();
                container.Init(clsid, progID, objPathID, "", "");
                container.Show(handle);
                container.Close();
                container = null;
            }
        }
        /// <summary>
        /// Keys {"A","B"} and values {"1","2"} give "A=1\nB=2", with no trailing newline. Empty
        /// arrays give an empty string.
        /// </summary>
        private static string BuildParameterList(string[] keys, string[] values)
        {
            int parameterCount = keys.Length;
            StringBuilder list = new StringBuilder();

            for (int i = 0; i < parameterCount; i++)
            {
                list.Append(keys[i]);
                list.Append("=");
                list.Append(values[i]);
                if (i + 1 < parameterCount)
                {
                    list.Append("\n");
                }
            }

            return list.ToString();
        }
   }
}
