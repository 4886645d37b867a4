#region Using Directives

using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using de.welvavia.config_lib;
using Selsatia.Common.Core;
using System.Reflection;
using Quadconverter;

#endregion

namespace de.welvavia.config_system
{
    static class Program
    {
        private const string expertName = "HS+FS Experte";
        internal static readonly ProjectInfo ProjectInfo = new ProjectInfo(Assembly.GetExecutingAssembly());
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string sMainPath = Path.GetDirectoryName(Application.ExecutablePath);

            string strPortPath = string.Empty;
            string strBasePath = string.Empty;
            
            string strTApp = string.Empty;
            
            string strPath = string.Empty;
            string strUserName = string.Empty;
            string strApplicationName = string.Empty;

            // Get the command-line arguments.
            string[] commandLineArgs = Environment.GetCommandLineArgs();

            if( commandLineArgs != null && commandLineArgs.Length >= 3)
            {
                strBasePath = commandLineArgs[1];
                strPortPath = commandLineArgs[2];
            }
            if( commandLineArgs.Length >= 4)
            {
                // Specify the menu element that starts when the system configuration is started.
                // Allows to start the config with a user expert context
                CConfig.SystemStartNode = commandLineArgs[3];
            }
            if( commandLineArgs.Length >= 5)
            {
                strTApp = commandLineArgs[4];
            }
            else if (strPortPath.Length > 0) // Fallback: if no Temp path is defined it is derived from the port path
            {
                // The PUBLIC folder path is cut off the port path; a port path outside it (or no
                // PUBLIC) gives no user and application name.
                string strPublic = Environment.GetEnvironmentVariable("PUBLIC");
                string[] pathparts = strPublic != null && strPortPath.StartsWith(strPublic, StringComparison.OrdinalIgnoreCase)
                    ? strPortPath.Substring(strPublic.Length).Split(Path.DirectorySeparatorChar ) : new string[0];
                
                if(pathparts.Length > 3) 
                {
                    strUserName = pathparts[2];
                    strApplicationName = pathparts[3];
                }
                
                strTApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine(strUserName, strApplicationName));
                
                // Fallback for Vista
                if(!Directory.Exists(strTApp))
                {
                    strTApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), strApplicationName);
                }
            }

            // Settings must be read before the optional language argument below, so a language
            // given on the command line overrides the one from config.xml.
            CConfig.readConfigData(Path.Combine(strTApp, "config.xml"));

            if( commandLineArgs.Length >= 6)
            {
                // Optional: Define language
                CConfig.LanguageCode = commandLineArgs[5];
            }

            // Setting default language
            CTranslate.Lng.LanguageCode = CConfig.LanguageCode;
            // Open language file
            CTranslate.Lng.Open(Path.Combine(sMainPath, "language.xml"));

            // Open Error log
            CLog.Error.Init(Path.Combine(strTApp, "error_qcsys.log"));
            // Open Msg/Status log
            CLog.Msg.Init(Path.Combine(strTApp, "info_qcsys.log"));

            // Check if the config is allready running
            strPath = "QCONFIG";
            // Refuses to start while the main configuration holds its mutex key.
            if (CMutex.Exist(CMutex.CreateKey(string.Empty, strPath)))
            {
                MessageBox.Show(CTranslate.Lng.Translate("#msg.system.config.running"), CTranslate.Lng.Translate("#msg.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                CLog.Error.Log("QCSYSTEM: Config is running.");
                Application.Exit();
                return;
            }

            // Check if allready running
            strPath = "QCSYSTEM";
            if (CMutex.Exist(CMutex.CreateKey(string.Empty, strPath)))
            {
                MessageBox.Show(CTranslate.Lng.Translate("#msg.system.running"), CTranslate.Lng.Translate("#msg.error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                CLog.Error.Log("QCSYSTEM: App is already running.");
                Application.Exit();
                return;
            }

            // create a mutex to inform other's
            CMutex.Create(CMutex.CreateKey(string.Empty, strPath));

            // Check parameters
            if (strBasePath.Length == 0 || strPortPath.Length == 0)
            {
                Application.Exit();
                return;
            }

            // Set Path
            CConfig.BasePath = strPortPath;
            CConfig.ClientPath = Path.Combine(strPortPath, "client");
            CConfig.PluginPath = Path.Combine(strPortPath, "plugins");
            CConfig.TemplatePath = Path.Combine(strPortPath, "templates");

            // Log startup
            CLog.Msg.Log(string.Format("Start - Parameters{0}1: [{1}]{0}2: [{2}]{0}3: [{3}]{0}4: [{4}]{0}5: [{5}]", Environment.NewLine, strBasePath, strPortPath, CConfig.SystemStartNode, strTApp, CConfig.LanguageCode));

            // Start application
            Application.Run(new FMain());
        }
    }
}
