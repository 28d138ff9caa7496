using System;
using System.IO;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// A shortcut to a file, written as a .lnk file in the Shell Link binary format: the header,
    /// the link info with the local path of the target, then the description and the working
    /// folder.
    /// </summary>
    public class Shortcut
    {
        public string Link { get; set; }
        public string Description { get; set; }
        public string WorkDir { get; set; }

        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        // HasLinkInfo | HasName | HasWorkingDir | IsUnicode
        private const uint LinkFlags = 0x02 | 0x04 | 0x10 | 0x80;
        private const uint HeaderSize = 0x4C;
        private const uint LinkInfoHeaderSize = 0x1C;
        private const uint VolumeIdSize = 0x11;
        private const uint DriveFixed = 3;
        private const uint ShowNormal = 1;

        public void Create(string path)
        {
            byte[] basePath = Encoding.Default.GetBytes(Link + "\0");
            uint basePathOffset = LinkInfoHeaderSize + VolumeIdSize;
            uint suffixOffset = basePathOffset + (uint)basePath.Length;

            using (var w = new BinaryWriter(File.Create(path)))
            {
                // ShellLinkHeader: times, size, icon, hot key and reserved fields stay zero
                w.Write(HeaderSize);
                w.Write(LinkClsid.ToByteArray());
                w.Write(LinkFlags);
                w.Write(new byte[4 + 3 * 8 + 4 + 4]);
                w.Write(ShowNormal);
                w.Write(new byte[2 + 2 + 4 + 4]);

                // LinkInfo with a VolumeID of an empty label and an empty common path suffix
                w.Write(suffixOffset + 1);
                w.Write(LinkInfoHeaderSize);
                w.Write(1u);
                w.Write(LinkInfoHeaderSize);
                w.Write(basePathOffset);
                w.Write(0u);
                w.Write(suffixOffset);
                w.Write(VolumeIdSize);
                w.Write(DriveFixed);
                w.Write(0u);
                w.Write(0x10u);
                w.Write((byte)0);
                w.Write(basePath);
                w.Write((byte)0);

                WriteString(w, Description ?? "");
                WriteString(w, WorkDir ?? "");

                // TerminalBlock
                w.Write(0u);
            }
        }

        private static void WriteString(BinaryWriter w, string text)
        {
            w.Write((ushort)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
