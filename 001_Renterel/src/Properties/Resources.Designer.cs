namespace Renterel.Properties
{
    using System.Resources;

    /// <summary>
    /// The program's shared images (Properties/Resources.resx, files in Resources/).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Renterel.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Comment
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Comment"); }
        }

        internal static System.Drawing.Icon email
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("email"); }
        }

        internal static System.Drawing.Bitmap folder
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("folder"); }
        }

        internal static System.Drawing.Bitmap logo_excel
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("logo_excel"); }
        }

        internal static System.Drawing.Bitmap page
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("page"); }
        }

        internal static System.Drawing.Bitmap page_white_acrobat
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("page_white_acrobat"); }
        }

        internal static System.Drawing.Bitmap page_white_excel
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("page_white_excel"); }
        }

        internal static System.Drawing.Bitmap Pdf32
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pdf32"); }
        }

        internal static System.Drawing.Bitmap PrintHH
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PrintHH"); }
        }

        internal static System.Drawing.Bitmap PrintHS
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PrintHS"); }
        }

        internal static System.Drawing.Bitmap PrintPreviewHH
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PrintPreviewHH"); }
        }

        internal static System.Drawing.Bitmap PrintPreviewHS
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PrintPreviewHS"); }
        }

        internal static System.Drawing.Bitmap RefreshDocViewHS
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("RefreshDocViewHS"); }
        }

        internal static System.Drawing.Icon textdoc
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("textdoc"); }
        }

        internal static System.Drawing.Bitmap ZoomInHS
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ZoomInHS"); }
        }

        internal static System.Drawing.Bitmap ZoomOutHS
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ZoomOutHS"); }
        }
    }
}
