/*
 * Checks that N49Session signs on to a company and reads its server and system names, and that a
 * wrong password throws and leaves an error on the shared session instance for ErrorManager to
 * collect.
 */
using System;
using System.IO;
using OblaLor;
using OblaLor.ErrorHandler;
using Xunit;

namespace Connect.Tests.OblaLor
{
    public class SessionTests
    {
        public SessionTests()
        {
            // Each test instance gets its own SAGE300_STUB_DATA folder under the temp path, named
            // by a fresh GUID in "N" form (32 hex digits, no dashes).
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Path.Combine(Path.GetTempPath(), "connect-tests", Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void SignsOnAndReadsTheCompanyDatabaseFromTheSystemView()
        {
            N49Session session = N49Session.CreateNewSession("", "66A", "XY", "XY0001", "ADMIN", "ADMIN", "SAMLTD", "Sample", true);
            Assert.True(session.Session.IsOpened);
            Assert.Equal("SAMLTD", session.CompanyID);
            Assert.Equal("localhost,14330", session.GetServerName());
            Assert.Equal("SAMSYS", session.GetSystemName());
        }

        [Fact]
        public void AWrongPasswordFailsWithTheSignOnError()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => N49Session.CreateNewSession("", "66A", "XY", "XY0001", "ADMIN", "WRONG", "SAMLTD", "Sample", true));
            Assert.Contains("password", ex.Message);

            ErrorManager errors = new ErrorManager();
            // The failed sign-on is read back through N49Session.GetInstance(), so the error must
            // still be held by that instance after CreateNewSession has thrown.
            errors.AddErrors(N49Session.GetInstance());
            Assert.Single(errors.Errors);
            Assert.Contains("password is incorrect", errors.Errors[0].Error);
        }
    }
}
