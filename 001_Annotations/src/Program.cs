using System;
using System.Windows.Forms;

namespace Annotations
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new RootForm());
        }
    }
}
