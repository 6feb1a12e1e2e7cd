using System.IO;
using System.Linq;
using System.Web;

namespace CyveDex.Models
{
    // The kinds of file the site keeps in its served upload folders: pictures, and for documents also PDF.
    public static class UploadType
    {
        static readonly string[] Images = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        /// <summary>
        /// Goes only by the extension of the file name, ignoring case, so a file named d.txt that
        /// holds PNG bytes is no image.
        /// </summary>
        public static bool IsImage(HttpPostedFileBase file)
        {
            return Images.Contains(Path.GetExtension(file.FileName).ToLowerInvariant());
        }

        // True when one of the files was chosen and is no picture.
        public static bool AnyNotImage(params HttpPostedFileBase[] files)
        {
            // Null and empty uploads are skipped, so a file field left blank passes.
            return files.Any(f => f != null && f.ContentLength > 0 && !IsImage(f));
        }

        /// <summary>
        /// PDF is the only type accepted here besides pictures.
        /// </summary>
        public static bool IsDocument(HttpPostedFileBase file)
        {
            return IsImage(file) || Path.GetExtension(file.FileName).ToLowerInvariant() == ".pdf";
        }
    }
}
