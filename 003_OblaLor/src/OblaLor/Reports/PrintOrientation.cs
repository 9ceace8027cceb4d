/*
 * Page orientations for printing; Default is zero, the enum's default value.
 */
namespace OblaLor.Reports
{
    public enum PrintOrientation
    {
        Default = 0,
        Portrait = 1,
        Landscape = 2
    }
}
