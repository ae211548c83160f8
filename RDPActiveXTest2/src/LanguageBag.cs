namespace RDPActiveXTest2
{
    /// <summary>
    /// The progress window's captions in the language last switched to, Traditional Chinese until then.
    /// </summary>
    public static class LanguageBag
    {
        public static string CONNECTING;
        public static string LOGGING;
        public static string FIRST_TIME_LOGGING;
        public static string REMOTEAPP_OPENNING;

        // One row a Lang, in the enum's order.
        private static readonly string[][] texts = new string[][]
        {
            new string[] { "連線中", "登入中", "首次登入中", "開啟程式中" },
            new string[] { "连线中", "登录中", "首次登录中", "开启程序中" },
            new string[] { "Connecting", "Logging in", "First-time logging in", "Opening RemoteApp" }
        };

        static LanguageBag()
        {
            setLang(Lang.cht);
        }

        public static void setLang(Lang lang)
        {
            string[] row = texts[(int) lang];
            CONNECTING = row[0];
            LOGGING = row[1];
            FIRST_TIME_LOGGING = row[2];
            REMOTEAPP_OPENNING = row[3];
        }
    }
}
