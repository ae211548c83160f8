using System;
using System.Windows.Forms;

namespace RDPActiveXTest2
{
    /// <summary>
    /// Does the web page's part: hosts UserControl1, prints each event and calls connect with the
    /// arguments app_cname server_name session_id use_tscon isFirst lang.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form page = new Form();
            UserControl1 control = new UserControl1();
            page.Controls.Add(control);
            control.testEvent += print("testEvent", null);
            control.onResult += print("onResult", null);
            control.onDiscon += print("onDiscon", page);
            control.onError += print("onError", page);
            control.onUnMask += new UnMaskHandler(() => Console.WriteLine("onUnMask"));
            page.Shown += new EventHandler((sender, e) => control.connect(args[0], args[1], int.Parse(args[2]), bool.Parse(args[3]), bool.Parse(args[4]), int.Parse(args[5])));
            Application.Run(page);
        }

        // Prints the event and its arguments, then closes the page if it is given.
        static TestHandler print(string name, Form closes)
        {
            return (app_cname, server_name, session_id, use_tscon, message, desc, connected) =>
            {
                Console.WriteLine(String.Join(" ", name, app_cname, server_name, session_id, use_tscon, message, desc, connected));
                if (closes != null)
                {
                    closes.Close();
                }
            };
        }
    }
}
