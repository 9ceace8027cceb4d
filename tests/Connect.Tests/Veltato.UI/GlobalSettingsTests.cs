/*
 * Checks that a company's fields come from the shared settings file the local file points to; both
 * files are written for the test, the shared one to a temp path.
 */
using System.IO;
using Veltato.UI.GlobalSettings;
using Xunit;

namespace Connect.Tests.VeltatoUI
{
    public class GlobalSettingsTests
    {
        [Fact]
        public void CompanyFieldsComeFromTheSharedFileTheLocalFileNames()
        {
            string shared = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(shared, "<settings><ID name=\"SAMLTD\"><Server>127.0.0.1,14330</Server><Database>SAMLTD</Database><User>ADMIN</User></ID></settings>");
            // The local file also gives SAMLTD a Server of LOCAL, yet the assertions expect the
            // shared file's value.
            File.WriteAllText(GlobalSettingsManager.LocalFileLocation,
                "<settings><settingsFileLocation>" + shared + "</settingsFileLocation><ID name=\"SAMLTD\"><Server>LOCAL</Server></ID></settings>");
            try
            {
                var company = GlobalSettingsManager.GetSettings()["SAMLTD"];

                Assert.Equal("127.0.0.1,14330", company.GetField("Server"));
                Assert.Equal("SAMLTD", company.GetField("Database"));
                Assert.Equal("ADMIN", company.GetField("User"));
            }
            finally
            {
                // Both files are deleted even when an assertion fails.
                File.Delete(GlobalSettingsManager.LocalFileLocation);
                File.Delete(shared);
            }
        }
    }
}
