/*
 * Processor architecture, chosen from the operating system's bitness when checking frameworks.
 */
namespace Utilities
{
    public enum EArch { x86, x64 }
}
