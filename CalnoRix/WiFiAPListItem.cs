/*
 * Display data for one Wi-Fi access point row: its name, whether its icons show, and the shapes
 * for the strength, security and connection icons.
 */
using System.Windows;
using System.Windows.Media;

namespace CalnoRix
{
    /// <summary>
    /// IWBConfigurationPanel의 WiFi AP 목록 항목
    /// </summary>
    public class WiFiAPListItem
    {
        public string Name { get; set; }
        public Visibility IconsVisibility { get; set; }
        public Geometry StrengthIcon { get; set; }
        public Geometry SecuredIcon { get; set; }
        public Geometry ConnectedIcon { get; set; }
    }
}
