/*
 * Lists controller models, with BLED_SW86 set to 8 so that 4 to 7 are unused, plus IR calibration
 * results and live-account info records.
 */
namespace CalnoRix
{
    public enum ControllerModel
    {
        Unknown_or_IAP = 0,
        ZALBEFEN_1000,
        ZALBEFEN_2000,
        RLC_3000,
        BLED_SW86 = 8,
    }

    public enum IRCalibrationResult : byte
    {
        Done = 0,
    }

    public struct LiveAuthSiteInfo
    {
        public string SiteUrl;
        public string UserCode;
    }

    public struct LivecastUserInfo
    {
        public bool HasAccountLinked;
        public string AccountEmail;
    }
}
