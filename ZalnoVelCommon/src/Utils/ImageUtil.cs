/*
 * Draws placeholder covers for local books and saves them as PNG files in GlobalData.CoverPath.
 * Each cover is a background image or solid colour, a border and the book name centred in the
 * card. The file name comes from an MD5 hash of the file path, so the same book always maps to the
 * same file and redrawing overwrites it. The deleted variant gets its own suffix so both files can
 * coexist. The name is returned even when drawing fails, because the failure is only logged.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// Covers for local books: the book's name drawn on a plain card, saved in GlobalData.CoverPath.
    /// The names returned are relative to that folder, as the shelf's books expect.
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// The default card is 120 by 150 pixels.
        /// </summary>
        public static string CreateCover(string bookName, string filePath, string background, int width = 120, int height = 150)
        {
            return Draw(bookName, filePath, background, width, height, false);
        }

        /// <summary>
        /// The grey cover shown once the book's file is gone.
        /// </summary>
        public static string CreateDeleteCover(string bookName, string filePath, string background, int width = 120, int height = 150)
        {
            return Draw(bookName, filePath, background, width, height, true);
        }

        private static string Draw(string bookName, string filePath, string background, int width, int height, bool deleted)
        {
            string name;
            using (MD5 md5 = MD5.Create())
            {
                // The 16-byte hash becomes 47 characters of dashed hex, and removing the dashes
                // leaves 32 uppercase hex characters, giving for example "local_<32 hex>.png". The
                // hash falls back to bookName when filePath is null, and then to an empty input.
                name = "local_" + BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(filePath ?? bookName ?? ""))).Replace("-", "")
                    + (deleted ? "_del.png" : ".png");
            }
            try
            {
                Directory.CreateDirectory(GlobalData.CoverPath);
                using (Bitmap bitmap = new Bitmap(width, height))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // A background file is stretched to fill the whole card. An empty or missing
                    // path falls back to a flat fill.
                    if (!string.IsNullOrEmpty(background) && File.Exists(background))
                    {
                        // Image.FromFile keeps the file locked until the image is disposed, so the
                        // using block releases it right after drawing.
                        using (Image image = Image.FromFile(background))
                        {
                            graphics.DrawImage(image, 0, 0, width, height);
                        }
                    }
                    else
                    {
                        graphics.Clear(deleted ? Color.Gainsboro : Color.FromArgb(0xF3, 0xE9, 0xD2));
                    }
                    using (Pen pen = new Pen(deleted ? Color.Gray : Color.FromArgb(0x8B, 0x5A, 0x2B), 2))
                    using (Font font = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold, GraphicsUnit.Pixel))
                    using (Brush brush = new SolidBrush(deleted ? Color.Gray : Color.FromArgb(0x5C, 0x3A, 0x1A)))
                    {
                        // The border is inset by 4 pixels. At width 120 it runs from x 4 to 115,
                        // which leaves 4 pixels on each side around the 2-pixel pen.
                        graphics.DrawRectangle(pen, 4, 4, width - 9, height - 9);
                        StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                        // The text box is inset by 10 pixels, which gives 100 by 130 at the
                        // default size. A long name wraps inside the box and stays centred both
                        // ways.
                        graphics.DrawString(bookName ?? "", font, brush, new RectangleF(10, 10, width - 20, height - 20), format);
                    }
                    // Saving overwrites any earlier cover with the same name.
                    bitmap.Save(Path.Combine(GlobalData.CoverPath, name), ImageFormat.Png);
                }
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("ImageUtil: cover of " + bookName + " not made.", e);
            }
            return name;
        }
    }
}
