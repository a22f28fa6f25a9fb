namespace RENDANOR.LTT.Resources
{
    /// <summary>
    /// The texts and sounds of the LTT program (Resources.resx).
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("RENDANOR.LTT.Resources.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string TXT_TEST_STATION => ResourceManager.GetString("TXT_TEST_STATION", Culture);

        public static string TXT_PROJECT_ID => ResourceManager.GetString("TXT_PROJECT_ID", Culture);

        public static string TXT_TESTORDER_ID => ResourceManager.GetString("TXT_TESTORDER_ID", Culture);

        public static string TXT_CABLE_ID => ResourceManager.GetString("TXT_CABLE_ID", Culture);

        public static string TXT_VIBRATION_AXIS => ResourceManager.GetString("TXT_VIBRATION_AXIS", Culture);

        public static string TXT_DUT_TYPE => ResourceManager.GetString("TXT_DUT_TYPE", Culture);

        public static string TXT_DUT_NAME => ResourceManager.GetString("TXT_DUT_NAME", Culture);

        public static string TXT_RUNTIME_CYCLE_COUNTER => ResourceManager.GetString("TXT_RUNTIME_CYCLE_COUNTER", Culture);

        public static string TXT_TEMP_ERR_COUNT_LAST_RESET => ResourceManager.GetString("TXT_TEMP_ERR_COUNT_LAST_RESET", Culture);

        public static string TXT_ERROR_NUMBER => ResourceManager.GetString("TXT_ERROR_NUMBER", Culture);

        public static string TXT_ERROR_TEXT => ResourceManager.GetString("TXT_ERROR_TEXT", Culture);

        /// <summary>
        /// A silent placeholder sound.
        /// </summary>
        public static global::System.IO.UnmanagedMemoryStream AlarmSound => ResourceManager.GetStream("AlarmSound", Culture);
    }
}
