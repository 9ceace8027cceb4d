namespace Sage300
{
    public static class Globals
    {
        /// <summary>
        /// The error text Sage 300 gives once a session is no longer valid; ServerManager signs on again when a
        /// request fails with it.
        /// </summary>
        public const string ServerInvalid = "The session is not open.";
    }
}
