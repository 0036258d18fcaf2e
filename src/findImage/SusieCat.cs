/*
 * Reads a thumbnail catalog file whose signature is SUECAT, one record at a time. The constructor
 * opens the file and checks the signature; if that fails, every later ReadHeader returns false.
 * Callers loop on ReadHeader, which stops at the next 16- or 24-bit icon record and exposes its
 * size. They then call ReadBody to decode the name and pixels into image, or SkipBody to seek to
 * the next record; NextThumb does both steps. Static helpers map a thumbnail name to a path beside
 * or below the catalog.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using IxbeLio;

namespace findImage
{
    public class SusieCat : IDisposable
    {
        /// <summary>
        /// Only records whose type byte equals this value are decoded; all other types are skipped.
        /// </summary>
        private const int ICON_INF = 0x01;
        private FileStream rfs;
        private BinaryReader br;
        private int iconType;
        private int fnameLength;
        /// <summary>
        /// False until the signature passes, and false again after the end of the file or any read
        /// error. While it is false, every ReadHeader call returns false.
        /// </summary>
        private bool isSusieCatalog = false;
        public string catalogFname { get; private set; }
        public long length { get; private set; }
        public int bitDepth { get; private set; }
        public int width { get; private set; }
        public int height { get; private set; }
        public uint time { get; private set; }
        public string fname { get; private set; }
        public byte[] image;
        /// <summary>
        /// Stream offset where the current record begins. The record length is counted from here,
        /// which is how SkipBody finds the next record.
        /// </summary>
        long startPos;

        /// <summary>
        /// Any exception while opening the file or checking the signature is swallowed, leaving
        /// isSusieCatalog false. Dispose still closes whatever streams were opened.
        /// </summary>
        public SusieCat(string fname)
        {
            catalogFname = fname;
            try
            {
                rfs = new FileStream(fname, FileMode.Open, FileAccess.Read, FileShare.Read);
                br = new BinaryReader(rfs);
                if (SuecatHeader(br))
                {
                    isSusieCatalog = true;
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            if (br != null)
            {
                br.Close();
            }
            if (rfs != null)
            {
                rfs.Close();
            }
        }

        /// <summary>
        /// is Susie Catalog File?
        /// </summary>
        private bool SuecatHeader(BinaryReader br)
        {
            // The file must begin with the six chars SUECAT. Bytes are then skipped up to the
            // first 0xF2, which must be followed by 0xF7 and 0. Reaching the end while searching
            // throws, and the constructor catches it.
            if (new String(br.ReadChars(6)) != "SUECAT") return false;
            do
            {
            }
            while (br.ReadByte() != 0xF2);
            if (br.ReadByte() != 0xF7) return false;
            if (br.ReadByte() != 0) return false;

            return true;
        }

        public long CurrentPosition()
        {
            return rfs.Position;
        }

        public bool ReadHeader()
        {
            if (!isSusieCatalog)
            {
                return false;
            }
            image = null;
            try
            {
                while (true)
                {
                    // Fewer than 10 bytes left cannot hold a record header, so the catalog ends.
                    // The header read below takes exactly 10 bytes: a 4-byte length, the type
                    // byte, the depth byte, and 2-byte width and height.
                    if (rfs.Position > rfs.Length - 10)
                    {
                        isSusieCatalog = false;
                        return false;
                    }
                    startPos = br.BaseStream.Position;
                    length = br.ReadInt32();
                    // SkipBody can't get past a length of 0 or less, so the catalog ends as broken.
                    if (length <= 0)
                    {
                        isSusieCatalog = false;
                        return false;
                    }
                    // Records with another type or depth are skipped by seeking to startPos +
                    // length, and the loop tries the next record.
                    iconType = br.ReadByte();
                    if (iconType != ICON_INF)
                    {
                        SkipBody();
                        continue;
                    }
                    bitDepth = br.ReadByte();
                    if (bitDepth != 16 && bitDepth != 24)
                    {
                        SkipBody();
                        continue;
                    }
                    // Width and height are signed 16-bit values, read little-endian by
                    // BinaryReader.
                    width = br.ReadInt16();
                    height = br.ReadInt16();
                    break;
                }
            }
            catch (Exception)
            {
                isSusieCatalog = false;
                return false;
            }
            return true;
        }

        public void ReadBody()
        {
            // Must follow a successful ReadHeader, since it continues at the end of that header: a
            // 4-byte time, a name-length byte, the Shift_JIS name, then the pixels.
            time = br.ReadUInt32();
            fnameLength = br.ReadByte();
            byte[] fnameBytes = br.ReadBytes(fnameLength);
            fname = System.Text.Encoding.GetEncoding("SHIFT_JIS").GetString(fnameBytes);
            int pix;
            // Always three bytes per pixel whatever the depth. New arrays are zero-filled, so a
            // 24-bit body cut short leaves the tail zero.
            image = new byte[width * 3 * height];
            switch (bitDepth)
            {
                case 24:
                    byte[] body = br.ReadBytes(width * height * 3);
                    Buffer.BlockCopy(body, 0, image, 0, Math.Min(body.Length, image.Length));
                    break;
                case 16:
                    pix = 0;
                    for (int y = 0; y < height; ++y)
                    {
                        for (int x = 0; x < width; ++x)
                        {
                            // Each 16-bit pixel is split 5-6-5 and widened to 8 bits per channel.
                            // Since + binds tighter than <<, the middle value is the whole 6-bit
                            // field shifted by 2. For example, c0 = 0xFF and c1 = 0xFF give 248,
                            // 252, 248.
                            int c0 = br.ReadByte();
                            int c1 = br.ReadByte();
                            image[pix++] = (byte)((c0 >> 3) << 3);
                            image[pix++] = (byte)(((c0 & 7) << 3) + (c1 >> 5) << 2);
                            image[pix++] = (byte)((c1 & 31) << 3);
                        }
                    }
                    break;
            }
        }

        public void SkipBody()
        {
            // Lands on the next record whether or not the body was read, because length counts
            // from the record's start.
            br.BaseStream.Seek(startPos + length, SeekOrigin.Begin);
        }

        /// <summary>
        /// Combines ReadHeader and ReadBody for callers that want every icon record decoded.
        /// </summary>
        public bool NextThumb()
        {
            if (ReadHeader())
            {
                // A record cut short ends the catalog as broken, as ReadHeader does.
                try
                {
                    ReadBody();
                }
                catch (Exception)
                {
                    isSusieCatalog = false;
                    return false;
                }
                return true;
            }
            return false;
        }

        public bool isArchives()
        {
            return isArchives(catalogFname);
        }

        /// <summary>
        /// Any catalog not named _THUMBNL.SUE, in any letter case, counts as an archive catalog.
        /// </summary>
        private static bool isArchives(string fname)
        {
            return Path.GetFileName(fname).ToUpper() != "_THUMBNL.SUE";
        }


        public Bitmap getBitmap()
        {
            // The stride width*3 matches the packed three-byte pixels that ReadBody stores in
            // image.
            Bitmap img = new Bitmap(width, height);
            ImageProcess.resizeImage(image, width, height, width * 3, img);
            ImageProcess.flipud(img);
            return img;
        }

        /// <summary>
        /// On Windows, an archive catalog puts the thumbnail in a folder named after the catalog,
        /// so pics\a.sue with x.jpg gives pics\a\x.jpg, while pics\_THUMBNL.SUE gives pics\x.jpg.
        /// </summary>
        public static String GetThumbFullPathName(string sueFname, string thumbFname)
        {
            string fullFname;
            if (isArchives(sueFname))
            {
                fullFname = Path.GetDirectoryName(sueFname)
                    + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(sueFname)
                    + Path.DirectorySeparatorChar + thumbFname;
            }
            else
            {
                fullFname = Path.GetDirectoryName(sueFname)
                    + Path.DirectorySeparatorChar + thumbFname;
            }
            return fullFname;
        }
    }
}
