/*
 * Carries whether a checksum check passed.
 */
namespace Maintenance
{
    public class RunnerResults
    {
        public bool IsChecksumValid { get; set; }
    }
}
