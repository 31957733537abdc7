/*
 * Prepares startup state from the command line, then runs the App. Three arguments set the web
 * patient ID and write a user name, password and remember setting through Helper.WriteXml. One
 * argument is read as a link whose patient ID follows a colon. The theme is then read back from
 * the configuration.
 */
namespace cyleLio
{
    internal class Program
    {
        /// <summary>
        /// Starts cyleLio
        /// </summary>
        /// <param name="args">may contain 3 elements: Web patientID, username and password.
        /// A single element is a web link that carries the patient ID after a ':'.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Main(string[] args)
        {
            cyleLio.Common.ConfigNode configNode;
            if (args.Length == 3)
            {
                // Convert.ToInt32 throws on non-numeric text, so a bad ID stops startup before any
                // setting is written.
                cyleLio.Common.Helper.PatientID_Web = System.Convert.ToInt32(args[0].Trim());
                configNode = cyleLio.Common.ConfigNode.UserName;
                cyleLio.Common.Helper.WriteXml(configNode.ToString(), args[1].Trim());
                configNode = cyleLio.Common.ConfigNode.Password;
                cyleLio.Common.Helper.WriteXml(configNode.ToString(), args[2].Trim());
                configNode = cyleLio.Common.ConfigNode.Remember;
                cyleLio.Common.Helper.WriteXml(configNode.ToString(), GetString(2052));
            }
            else if (args.Length != 0)
            {
                // After two looked-up strings are removed, only a split into exactly two parts
                // sets the ID, e.g. "x:42" gives 42.
                string[] inputArgs = args[0].Replace(GetString(8766), "").Replace(GetString(8796), "").Split(new char[1]
                {
                    ':'
                });
                if (inputArgs.Length == 2)
                {
                    cyleLio.Common.Helper.PatientID_Web = System.Convert.ToInt32(inputArgs[1]);
                }
            }
            // Themes is set before the App is created.
            configNode = cyleLio.Common.ConfigNode.Themes;
            cyleLio.Common.Helper.Themes = cyleLio.Common.Helper.ReadXml(configNode.ToString());
            cyleLio.App application = new cyleLio.App();
            application.InitializeComponent();
            application.Run();
        }

        private static string GetString(int id)
        {
            return (string)b9YHCTK85IKoJpLjyj.X81rrb8acXynQBcdwt.MLtfBL1f6D(id);
        }
    }
}
