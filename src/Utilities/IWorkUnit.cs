namespace Utilities
{
    /// <summary>
    /// A step of the installer's work over the shared configuration.
    /// </summary>
    public interface IWorkUnit
    {
        void Run(Configuration config);
    }
}
