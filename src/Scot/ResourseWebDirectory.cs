using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Text;

namespace Scot
{
    /// <summary>
    /// Serves the resources of a ResourceManager by name, letter case ignored: a string as html,
    /// a Bitmap as png and an Icon as ico.
    /// </summary>
    public class ResourseWebDirectory
    {
        ResourceManager resources;

        public ResourseWebDirectory(ResourceManager resources)
        {
            resources.IgnoreCase = true;
            this.resources = resources;
        }

        // the bytes of the resource, or null when there is none of that name
        internal byte[] Get(string name, out string contentType)
        {
            object value = resources.GetObject(name);
            MemoryStream data = new MemoryStream();
            contentType = "text/html; charset=utf-8";
            if (value is string)
                return Encoding.UTF8.GetBytes((string) value);
            if (value is Bitmap)
            {
                contentType = "image/png";
                ((Bitmap) value).Save(data, ImageFormat.Png);
            }
            else if (value is Icon)
            {
                contentType = "image/x-icon";
                ((Icon) value).Save(data);
            }
            else
                return null;
            return data.ToArray();
        }
    }
}
