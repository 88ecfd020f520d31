using System;
using System.Windows.Forms;

namespace FreeApkDownloader
{
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(CreateForm(args));
        }

        /// <summary>
        /// A window holding the card of the app named by the arguments: asset id, name, size in
        /// bytes, vendor, version.
        /// </summary>
        public static Form CreateForm(string[] args)
        {
            AppControl card = new AppControl { AppId = args[0], AppSize = int.Parse(args[2]) };
            card.AppName.Text = args[1];
            card.Vendor.Text = args[3];
            card.Version.Text = args[4];
            Form form = new Form { Text = args[1], ClientSize = card.Size };
            form.Controls.Add(card);
            return form;
        }
    }
}
