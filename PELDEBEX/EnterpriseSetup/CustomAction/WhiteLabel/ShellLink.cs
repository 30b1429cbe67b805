using System;
using System.IO;
using System.Text;

namespace EnterpriseSetup.CustomAction.WhiteLabel
{
    /// <summary>
    /// A Windows shortcut to a local file, saved as a .lnk file in the Shell Link Binary File Format
    /// ([MS-SHLLINK]): header, LinkInfo with the target's local path, then the description, working
    /// folder, arguments and icon as counted UTF-16 strings.
    /// </summary>
    public class ShellLink
    {
        public string ShortCutFile { get; set; }
        public string Target { get; set; }
        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        public int IconIndex { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            // StringData in the format's order, with the LinkFlags bit that announces each.
            string[] strings = { Description, WorkingDirectory, Arguments, IconPath };
            int[] stringFlags = { 0x04, 0x10, 0x20, 0x40 };
            int flags = 0x02 | 0x80; // HasLinkInfo | IsUnicode
            for (int i = 0; i < strings.Length; i++)
                if (!string.IsNullOrEmpty(strings[i]))
                    flags |= stringFlags[i];

            byte[] basePath = Encoding.Default.GetBytes(Target + "\0");
            const int infoHeaderSize = 0x1C, volumeIdSize = 0x11;
            using (BinaryWriter w = new BinaryWriter(File.Create(ShortCutFile)))
            {
                // ShellLinkHeader: size, CLSID, flags, attributes (normal), 3 file times, file size,
                // icon index, show command (normal), hot key and reserved fields.
                w.Write(0x4C);
                w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                w.Write(flags);
                w.Write(0x80);
                w.Write(new byte[28]);
                w.Write(IconIndex);
                w.Write(1);
                w.Write(new byte[12]);
                // LinkInfo: VolumeIDAndLocalBasePath; a fixed drive with no label; empty common path suffix.
                w.Write(infoHeaderSize + volumeIdSize + basePath.Length + 1);
                w.Write(infoHeaderSize);
                w.Write(1);
                w.Write(infoHeaderSize);
                w.Write(infoHeaderSize + volumeIdSize);
                w.Write(0);
                w.Write(infoHeaderSize + volumeIdSize + basePath.Length);
                w.Write(volumeIdSize);
                w.Write(3);
                w.Write(0);
                w.Write(0x10);
                w.Write((byte)0);
                w.Write(basePath);
                w.Write((byte)0);
                foreach (string s in strings)
                    if (!string.IsNullOrEmpty(s))
                    {
                        w.Write((short)s.Length);
                        w.Write(Encoding.Unicode.GetBytes(s));
                    }
                w.Write(0); // terminal block
            }
        }
    }
}
