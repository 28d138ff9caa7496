namespace Utilities
{
    /// <summary>
    /// Hears the byte count of each chunk written by BufferWriter.
    /// </summary>
    public interface IWriteProgress
    {
        void ChunkWritten(int bytes);
    }
}
