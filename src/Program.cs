/*
 * Starts the Windows Forms application. It reads the data file name and user ID from the app
 * settings and connects Agent with that file, resolved against the program's base folder. It then
 * checks that the user exists. Only when sign-in succeeds does it open a LuckyBagRuleForm, passing
 * the first command-line argument to the form when there is one.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Torvoza.Core;

namespace Torvoza.Eip
{
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFile"]);
            if (!SignIn(ConfigurationManager.AppSettings["UserID"], dataFile))
            {
                return;
            }
            Application.Run(args.Length > 0 ? new LuckyBagRuleForm(args[0]) : new LuckyBagRuleForm());
        }

        /// <summary>Connects to the server and signs the user in; false (after a message) when the user is unknown.</summary>
        public static bool SignIn(string userId, string dataFile)
        {
            Agent.Connect(dataFile);
            DataRow user = Agent.Generic.GetUser(userId);
            if (user == null)
            {
                MessageBox.Show("用户不存在", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // The ID kept for the rest of the program is the UserID read from the returned row
            // with spaces trimmed, not the ID that was passed in.
            GlobalObject.UserID = Convert.ToString(user["UserID"]).Trim();
            return true;
        }
    }
}
