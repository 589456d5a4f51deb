/*
 * Turns on visual styles, then runs the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace CS_Part_UDA_Into_Drawing_List_ML018
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainDialog());
        }
    }
}
