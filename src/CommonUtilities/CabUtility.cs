/*
 * Reads and writes single-cabinet MS-CAB files entirely in memory. Compress lays all files end to
 * end as one folder and cuts it into 32 KiB blocks, deflating each after the CK prefix. It then
 * writes the header, folder entry, file entries and blocks in that order, with offsets computed
 * beforehand. Decompress checks the signature, inflates each folder through ReadFolder and slices
 * every file out of its folder's bytes. MSZIP blocks need the folder output built so far as
 * history, so blocks must be read in order.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Reads and writes Microsoft cabinet files (MS-CAB): folders stored or compressed with MSZIP.
    /// </summary>
    public static class CabUtility
    {
        private const int HeaderSize = 36;
        private const int BlockSize = 32768;
        private const ushort FlagReservePresent = 0x0004;
        private const ushort CompressionNone = 0;
        private const ushort CompressionMsZip = 1;

        /// <summary>
        /// Writes the files, each under its own name, into one MSZIP folder of a new cabinet.
        /// </summary>
        /// <returns>the message that names the cabinet written</returns>
        public static string Compress(string[] files, string cabFile)
        {
            // folder collects the uncompressed bytes of all files, and fileEntries the file
            // entries; both are written after the header once their sizes are known.
            MemoryStream folder = new MemoryStream();
            MemoryStream fileEntries = new MemoryStream();
            BinaryWriter entryWriter = new BinaryWriter(fileEntries);
            foreach (string file in files)
            {
                byte[] content = File.ReadAllBytes(file);
                DateTime lastWrite = File.GetLastWriteTime(file);
                string name = Path.GetFileName(file);
                // UTF-8 gives one byte per character only when every character is ASCII, so equal
                // lengths select the plain archive attribute below.
                byte[] nameBytes = Encoding.UTF8.GetBytes(name);
                entryWriter.Write((uint)content.Length);
                // The file's start inside the folder's uncompressed data is the folder length
                // before this file is appended; for example, files of 100 and 50 bytes start at 0
                // and 100.
                entryWriter.Write((uint)folder.Length);
                entryWriter.Write((ushort)0);
                entryWriter.Write((ushort)(((lastWrite.Year - 1980) << 9) | (lastWrite.Month << 5) | lastWrite.Day));
                // The DOS time keeps seconds halved, so 13:45:31 becomes (13 << 11) | (45 << 5) |
                // 15 = 28079, and odd seconds lose one.
                entryWriter.Write((ushort)((lastWrite.Hour << 11) | (lastWrite.Minute << 5) | (lastWrite.Second / 2)));
                // Archive, and UTF-8 for a name that is not plain ASCII.
                entryWriter.Write((ushort)(nameBytes.Length == name.Length ? 0x20 : 0xA0));
                entryWriter.Write(nameBytes);
                entryWriter.Write((byte)0);
                folder.Write(content, 0, content.Length);
            }

            MemoryStream blocks = new MemoryStream();
            BinaryWriter blockWriter = new BinaryWriter(blocks);
            byte[] uncompressed = folder.ToArray();
            int blockCount = 0;
            // The folder is cut into 32768-byte pieces: 70000 bytes give blocks of 32768, 32768
            // and 4464, so blockCount is 3. An empty folder gives no blocks.
            for (int offset = 0; offset < uncompressed.Length; offset += BlockSize, blockCount++)
            {
                int length = Math.Min(BlockSize, uncompressed.Length - offset);
                MemoryStream compressed = new MemoryStream();
                compressed.WriteByte((byte)'C');
                compressed.WriteByte((byte)'K');
                // leaveOpen keeps compressed usable after the deflate stream is disposed, and
                // disposing flushes the final deflate bits. Each block is deflated on its own, so
                // it never refers back into earlier blocks.
                using (DeflateStream deflate = new DeflateStream(compressed, CompressionMode.Compress, true))
                {
                    deflate.Write(uncompressed, offset, length);
                }
                byte[] sizes = new byte[4];
                BitConverter.GetBytes((ushort)compressed.Length).CopyTo(sizes, 0);
                BitConverter.GetBytes((ushort)length).CopyTo(sizes, 2);
                // The checksum of the block data seeds the checksum of the two size fields, which
                // is how the CFDATA checksum covers both.
                blockWriter.Write(Checksum(sizes, Checksum(compressed.ToArray(), 0)));
                blockWriter.Write(sizes);
                blockWriter.Write(compressed.ToArray());
            }

            // The file entries start after the header and one 8-byte folder entry. With one file
            // named a.xml, the entry takes 16 + 5 + 1 = 22 bytes, so filesOffset is 44 and
            // dataOffset is 66.
            int filesOffset = HeaderSize + 8;
            int dataOffset = filesOffset + (int)fileEntries.Length;
            using (BinaryWriter writer = new BinaryWriter(File.Create(cabFile)))
            {
                // The header fields in order are: signature, reserved, total size, reserved, file
                // entries offset, reserved, version 1.3, one folder, file count, zero flags (so no
                // reserve area), set ID and cabinet index. The write order must match the offsets
                // computed above.
                writer.Write(Encoding.ASCII.GetBytes("MSCF"));
                writer.Write((uint)0);
                writer.Write((uint)(dataOffset + blocks.Length));
                writer.Write((uint)0);
                writer.Write((uint)filesOffset);
                writer.Write((uint)0);
                writer.Write((byte)3);
                writer.Write((byte)1);
                writer.Write((ushort)1);
                writer.Write((ushort)files.Length);
                writer.Write((ushort)0);
                writer.Write((ushort)0);
                writer.Write((ushort)0);
                writer.Write((uint)dataOffset);
                writer.Write((ushort)blockCount);
                writer.Write(CompressionMsZip);
                writer.Write(fileEntries.ToArray());
                writer.Write(blocks.ToArray());
            }

            return string.Format(ApplicationMessage.CatalogCabFileGenerated, cabFile);
        }

        /// <summary>
        /// Writes every file of the cabinet into the folder.
        /// </summary>
        /// <returns>false when the file is not a cabinet</returns>
        public static bool Decompress(string cabFile, string destinationFolder)
        {
            byte[] cab = File.ReadAllBytes(cabFile);
            // Input that is too short for a header, or lacks the MSCF signature, returns false;
            // other malformed input fails with exceptions from the reads.
            if (cab.Length < HeaderSize || Encoding.ASCII.GetString(cab, 0, 4) != "MSCF")
            {
                return false;
            }

            using (BinaryReader reader = new BinaryReader(new MemoryStream(cab)))
            {
                uint filesOffset = BitConverter.ToUInt32(cab, 16);
                ushort folderCount = BitConverter.ToUInt16(cab, 26);
                ushort fileCount = BitConverter.ToUInt16(cab, 28);
                ushort flags = BitConverter.ToUInt16(cab, 30);
                int folderReserve = 0;
                int dataReserve = 0;
                reader.BaseStream.Position = HeaderSize;
                // With the reserve flag set, the header carries the header reserve size and the
                // per-folder and per-block reserve sizes; the header reserve bytes themselves are
                // skipped.
                if ((flags & FlagReservePresent) != 0)
                {
                    ushort headerReserve = reader.ReadUInt16();
                    folderReserve = reader.ReadByte();
                    dataReserve = reader.ReadByte();
                    reader.BaseStream.Position += headerReserve;
                }

                byte[][] folders = new byte[folderCount][];
                for (int folder = 0; folder < folderCount; folder++)
                {
                    uint dataStart = reader.ReadUInt32();
                    ushort blockCount = reader.ReadUInt16();
                    ushort compression = reader.ReadUInt16();
                    reader.BaseStream.Position += folderReserve;
                    // Reading the blocks moves the stream away, so the position of the next folder
                    // entry is kept and restored afterwards.
                    long nextFolder = reader.BaseStream.Position;
                    reader.BaseStream.Position = dataStart;
                    // Only the low four bits name the compression type; the higher bits carry
                    // parameters of other methods.
                    folders[folder] = ReadFolder(reader, blockCount, compression & 0x000F, dataReserve);
                    reader.BaseStream.Position = nextFolder;
                }

                reader.BaseStream.Position = filesOffset;
                for (int file = 0; file < fileCount; file++)
                {
                    uint size = reader.ReadUInt32();
                    uint offset = reader.ReadUInt32();
                    ushort folderIndex = reader.ReadUInt16();
                    reader.BaseStream.Position += 6;
                    string name = ReadName(reader);
                    byte[] data = folders[folderIndex];
                    // Backslashes in stored names become the local separator, so for a name with a
                    // subfolder that folder is created first.
                    string target = Path.Combine(destinationFolder, name.Replace('\\', Path.DirectorySeparatorChar));
                    DirectoryUtility.CreateDirectory(Path.GetDirectoryName(target));
                    using (FileStream stream = File.Create(target))
                    {
                        stream.Write(data, (int)offset, (int)size);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Blocks are read and appended in order, because each MSZIP block inflates against the
        /// output of the blocks before it.
        /// </summary>
        private static byte[] ReadFolder(BinaryReader reader, int blockCount, int compression, int dataReserve)
        {
            MemoryStream output = new MemoryStream();
            for (int block = 0; block < blockCount; block++)
            {
                reader.ReadUInt32();
                ushort compressedSize = reader.ReadUInt16();
                ushort uncompressedSize = reader.ReadUInt16();
                reader.BaseStream.Position += dataReserve;
                byte[] data = reader.ReadBytes(compressedSize);
                if (compression == CompressionNone)
                {
                    output.Write(data, 0, data.Length);
                }
                else if (compression == CompressionMsZip)
                {
                    InflateMsZipBlock(data, uncompressedSize, output);
                }
                else
                {
                    throw new NotSupportedException(string.Format("Cabinet compression type {0} is not supported.", compression));
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// An MSZIP block is "CK" and a deflate stream that may refer back into the previous 32 KiB
        /// of the folder's output. DeflateStream takes no preset dictionary, so that history goes in
        /// front of the block as a stored deflate block, and only what follows it is kept.
        /// </summary>
        private static void InflateMsZipBlock(byte[] data, int uncompressedSize, MemoryStream output)
        {
            if (data.Length < 2 || data[0] != 'C' || data[1] != 'K')
            {
                throw new InvalidDataException("MSZIP block without its CK signature.");
            }

            // The history is at most the last 32 KiB of the folder output, and it is empty for the
            // first block.
            int historyLength = (int)Math.Min(output.Length, BlockSize);
            MemoryStream input = new MemoryStream();
            // Byte 0 is a deflate block header with BFINAL 0 and BTYPE 00 (stored); its padding
            // aligns the length fields that follow to a byte boundary.
            input.WriteByte(0);
            input.Write(BitConverter.GetBytes((ushort)historyLength), 0, 2);
            // These are LEN and its ones' complement NLEN, little-endian: a 32768-byte history
            // gives 00 80 and FF 7F.
            input.Write(BitConverter.GetBytes((ushort)~historyLength), 0, 2);
            input.Write(output.GetBuffer(), (int)output.Length - historyLength, historyLength);
            // The block's own deflate data follows without the CK bytes. Since the stored block is
            // not final, inflation continues into that data, and back-references can reach the
            // stored history.
            input.Write(data, 2, data.Length - 2);
            input.Position = 0;

            byte[] inflated = new byte[historyLength + uncompressedSize];
            int read = 0;
            using (DeflateStream deflate = new DeflateStream(input, CompressionMode.Decompress))
            {
                int count;
                // Read may return fewer bytes than asked for, so reading repeats until the buffer
                // is full or the stream ends.
                while (read < inflated.Length && (count = deflate.Read(inflated, read, inflated.Length - read)) > 0)
                {
                    read += count;
                }
            }

            if (read != inflated.Length)
            {
                throw new InvalidDataException("MSZIP block shorter than its stated size.");
            }

            // Only the bytes after the history are new. With 40000 bytes of output and a full
            // block, the history is 32768 and the inflated buffer 65536, so bytes from 32768 on
            // are appended.
            output.Write(inflated, historyLength, uncompressedSize);
        }

        /// <summary>
        /// The CFDATA checksum: the data's little-endian 32-bit words, and the 1 to 3 bytes left
        /// over taken high byte first, all combined with exclusive or.
        /// </summary>
        private static uint Checksum(byte[] data, uint seed)
        {
            uint checksum = seed;
            int words = data.Length / 4;
            for (int word = 0; word < words; word++)
            {
                checksum ^= BitConverter.ToUInt32(data, word * 4);
            }

            uint rest = 0;
            for (int index = words * 4; index < data.Length; index++)
            {
                rest = (rest << 8) | data[index];
            }

            // For example, the bytes 01 02 03 04 05 06 give the word 0x04030201 and the rest
            // 0x0506, so with seed 0 the result is 0x04030707.
            return checksum ^ rest;
        }

        private static string ReadName(BinaryReader reader)
        {
            MemoryStream name = new MemoryStream();
            byte character;
            while ((character = reader.ReadByte()) != 0)
            {
                name.WriteByte(character);
            }

            return Encoding.UTF8.GetString(name.ToArray());
        }
    }
}
