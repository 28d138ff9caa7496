using System.IO;
using System.Threading.Tasks;

namespace Utilities
{
    /// <summary>
    /// Copies a stream through a buffer of a fixed size, reporting each chunk.
    /// </summary>
    public class BufferWriter
    {
        private readonly byte[] buffer;

        public BufferWriter(int size)
        {
            buffer = new byte[size];
        }

        public async Task CopyAsync(Stream src, Stream dst, IWriteProgress progress)
        {
            int read;
            while ((read = await src.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await dst.WriteAsync(buffer, 0, read);
                progress.ChunkWritten(read);
            }
        }
    }
}
