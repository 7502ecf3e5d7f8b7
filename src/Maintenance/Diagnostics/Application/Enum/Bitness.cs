/*
 * Two bitness values, X86 and X64.
 */
namespace Maintenance.Diagnostics.Application.Enum
{
    public enum Bitness
    {
        X86,
        X64
    }
}
