namespace CalnoRix.Languages {
    using System;
    
    
    /// <summary>
    ///   문자열을 현지화하는 등을 위한 강력한 형식의 리소스 클래스입니다.
    /// </summary>
    // 이 클래스는 ResGen 또는 Visual Studio와 같은 도구를 통해 StronglyTypedResourceBuilder
    // 클래스에서 자동으로 생성되었습니다.
    // 멤버를 추가하거나 제거하려면 .ResX 파일을 편집한 후 /str 옵션을 사용하여 ResGen을
    // 다시 실행하거나 VS 프로젝트를 다시 빌드하십시오.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Texts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texts() {
        }
        
        /// <summary>
        ///   이 클래스에서 사용하는 캐시된 ResourceManager 인스턴스를 반환합니다.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalnoRix.Languages.Texts", typeof(Texts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   이 강력한 형식의 리소스 클래스를 사용하여 모든 리소스 조회에 대한 현재 스레드의 CurrentUICulture
        ///   속성을 재정의합니다.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccountNotLinkedWarning {
            get {
                return ResourceManager.GetString("AccountNotLinkedWarning", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AlternateDNSServer {
            get {
                return ResourceManager.GetString("AlternateDNSServer", resourceCulture);
            }
        }
        
        public static string AppAlreadyRunning {
            get {
                return ResourceManager.GetString("AppAlreadyRunning", resourceCulture);
            }
        }
        
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string Audio {
            get {
                return ResourceManager.GetString("Audio", resourceCulture);
            }
        }
        
        public static string AudioQuality {
            get {
                return ResourceManager.GetString("AudioQuality", resourceCulture);
            }
        }
        
        public static string AuthCompleted {
            get {
                return ResourceManager.GetString("AuthCompleted", resourceCulture);
            }
        }
        
        public static string Authenticate {
            get {
                return ResourceManager.GetString("Authenticate", resourceCulture);
            }
        }
        
        public static string AuthVerifyResultInvalid {
            get {
                return ResourceManager.GetString("AuthVerifyResultInvalid", resourceCulture);
            }
        }
        
        public static string AuthVerifyResultSuccess {
            get {
                return ResourceManager.GetString("AuthVerifyResultSuccess", resourceCulture);
            }
        }
        
        public static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }
        
        public static string AutoDisplayConfigration {
            get {
                return ResourceManager.GetString("AutoDisplayConfigration", resourceCulture);
            }
        }
        
        public static string AutoExit {
            get {
                return ResourceManager.GetString("AutoExit", resourceCulture);
            }
        }
        
        public static string AutoScreenOff {
            get {
                return ResourceManager.GetString("AutoScreenOff", resourceCulture);
            }
        }
        
        public static string AuxTerminal {
            get {
                return ResourceManager.GetString("AuxTerminal", resourceCulture);
            }
        }
        
        public static string Bass {
            get {
                return ResourceManager.GetString("Bass", resourceCulture);
            }
        }
        
        public static string Baudrate {
            get {
                return ResourceManager.GetString("Baudrate", resourceCulture);
            }
        }
        
        public static string BitPerSec {
            get {
                return ResourceManager.GetString("BitPerSec", resourceCulture);
            }
        }
        
        public static string Busy {
            get {
                return ResourceManager.GetString("Busy", resourceCulture);
            }
        }
        
        public static string BusyStreaming {
            get {
                return ResourceManager.GetString("BusyStreaming", resourceCulture);
            }
        }
        
        public static string Camera1Tab {
            get {
                return ResourceManager.GetString("Camera1Tab", resourceCulture);
            }
        }
        
        public static string Camera2Tab {
            get {
                return ResourceManager.GetString("Camera2Tab", resourceCulture);
            }
        }
        
        public static string CameraControlPort {
            get {
                return ResourceManager.GetString("CameraControlPort", resourceCulture);
            }
        }
        
        public static string CameraSettings {
            get {
                return ResourceManager.GetString("CameraSettings", resourceCulture);
            }
        }
        
        public static string CameraSettingsTitle {
            get {
                return ResourceManager.GetString("CameraSettingsTitle", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string Canceled {
            get {
                return ResourceManager.GetString("Canceled", resourceCulture);
            }
        }
        
        public static string CannotProceed {
            get {
                return ResourceManager.GetString("CannotProceed", resourceCulture);
            }
        }
        
        public static string Cause {
            get {
                return ResourceManager.GetString("Cause", resourceCulture);
            }
        }
        
        public static string CheckAvailableDrives {
            get {
                return ResourceManager.GetString("CheckAvailableDrives", resourceCulture);
            }
        }
        
        public static string CheckMovingTime {
            get {
                return ResourceManager.GetString("CheckMovingTime", resourceCulture);
            }
        }
        
        public static string CheckResult {
            get {
                return ResourceManager.GetString("CheckResult", resourceCulture);
            }
        }
        
        public static string ClockHour {
            get {
                return ResourceManager.GetString("ClockHour", resourceCulture);
            }
        }
        
        public static string COMPort {
            get {
                return ResourceManager.GetString("COMPort", resourceCulture);
            }
        }
        
        public static string COMSetting {
            get {
                return ResourceManager.GetString("COMSetting", resourceCulture);
            }
        }
        
        public static string ConfigMode {
            get {
                return ResourceManager.GetString("ConfigMode", resourceCulture);
            }
        }
        
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        public static string ConfirmUseManuelMode {
            get {
                return ResourceManager.GetString("ConfirmUseManuelMode", resourceCulture);
            }
        }
        
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        
        public static string ConnectionPortNumber {
            get {
                return ResourceManager.GetString("ConnectionPortNumber", resourceCulture);
            }
        }
        
        public static string ConnnectionLostWarning {
            get {
                return ResourceManager.GetString("ConnnectionLostWarning", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string Control {
            get {
                return ResourceManager.GetString("Control", resourceCulture);
            }
        }
        
        public static string ControllerDefault {
            get {
                return ResourceManager.GetString("ControllerDefault", resourceCulture);
            }
        }
        
        public static string ControlType {
            get {
                return ResourceManager.GetString("ControlType", resourceCulture);
            }
        }
        
        public static string ConvertImage {
            get {
                return ResourceManager.GetString("ConvertImage", resourceCulture);
            }
        }
        
        public static string CopyCompleted {
            get {
                return ResourceManager.GetString("CopyCompleted", resourceCulture);
            }
        }
        
        public static string CopyImageFromFTPServer {
            get {
                return ResourceManager.GetString("CopyImageFromFTPServer", resourceCulture);
            }
        }
        
        public static string CopyImageFromUSB {
            get {
                return ResourceManager.GetString("CopyImageFromUSB", resourceCulture);
            }
        }
        
        public static string CouldNotStartWebBrowser {
            get {
                return ResourceManager.GetString("CouldNotStartWebBrowser", resourceCulture);
            }
        }
        
        public static string CountDownNotUsed {
            get {
                return ResourceManager.GetString("CountDownNotUsed", resourceCulture);
            }
        }
        
        public static string CountDownWhenStartRecording {
            get {
                return ResourceManager.GetString("CountDownWhenStartRecording", resourceCulture);
            }
        }
        
        public static string CurrentApplicationVersion {
            get {
                return ResourceManager.GetString("CurrentApplicationVersion", resourceCulture);
            }
        }
        
        public static string CurrentFirmwareVersion {
            get {
                return ResourceManager.GetString("CurrentFirmwareVersion", resourceCulture);
            }
        }
        
        public static string DataBits {
            get {
                return ResourceManager.GetString("DataBits", resourceCulture);
            }
        }
        
        public static string DataExist {
            get {
                return ResourceManager.GetString("DataExist", resourceCulture);
            }
        }
        
        public static string DefaultDisplayMode {
            get {
                return ResourceManager.GetString("DefaultDisplayMode", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteAllIRData {
            get {
                return ResourceManager.GetString("DeleteAllIRData", resourceCulture);
            }
        }
        
        public static string DeleteIRData {
            get {
                return ResourceManager.GetString("DeleteIRData", resourceCulture);
            }
        }
        
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }
        
        public static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }
        
        public static string DoYouWantToProceed {
            get {
                return ResourceManager.GetString("DoYouWantToProceed", resourceCulture);
            }
        }
        
        public static string Drive {
            get {
                return ResourceManager.GetString("Drive", resourceCulture);
            }
        }
        
        public static string ElevationDown {
            get {
                return ResourceManager.GetString("ElevationDown", resourceCulture);
            }
        }
        
        public static string ElevationDownForSecond {
            get {
                return ResourceManager.GetString("ElevationDownForSecond", resourceCulture);
            }
        }
        
        public static string ElevationOperation {
            get {
                return ResourceManager.GetString("ElevationOperation", resourceCulture);
            }
        }
        
        public static string ElevationStop {
            get {
                return ResourceManager.GetString("ElevationStop", resourceCulture);
            }
        }
        
        public static string ElevationUp {
            get {
                return ResourceManager.GetString("ElevationUp", resourceCulture);
            }
        }
        
        public static string ElevationUpForSecond {
            get {
                return ResourceManager.GetString("ElevationUpForSecond", resourceCulture);
            }
        }
        
        public static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        public static string EraseRecordingFiles {
            get {
                return ResourceManager.GetString("EraseRecordingFiles", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorCode {
            get {
                return ResourceManager.GetString("ErrorCode", resourceCulture);
            }
        }
        
        public static string EthCableNotLinked {
            get {
                return ResourceManager.GetString("EthCableNotLinked", resourceCulture);
            }
        }
        
        public static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }
        
        public static string ExportSettings {
            get {
                return ResourceManager.GetString("ExportSettings", resourceCulture);
            }
        }
        
        public static string FactoryDefaultWarning {
            get {
                return ResourceManager.GetString("FactoryDefaultWarning", resourceCulture);
            }
        }
        
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        public static string FileManagement {
            get {
                return ResourceManager.GetString("FileManagement", resourceCulture);
            }
        }
        
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        public static string FileSize {
            get {
                return ResourceManager.GetString("FileSize", resourceCulture);
            }
        }
        
        public static string Finished {
            get {
                return ResourceManager.GetString("Finished", resourceCulture);
            }
        }
        
        public static string FirmwareFile {
            get {
                return ResourceManager.GetString("FirmwareFile", resourceCulture);
            }
        }
        
        public static string FirmwareFileNotFound {
            get {
                return ResourceManager.GetString("FirmwareFileNotFound", resourceCulture);
            }
        }
        
        public static string FirmwareUpdateAsSerialNotification {
            get {
                return ResourceManager.GetString("FirmwareUpdateAsSerialNotification", resourceCulture);
            }
        }
        
        public static string FollowedInputSelection {
            get {
                return ResourceManager.GetString("FollowedInputSelection", resourceCulture);
            }
        }
        
        public static string FTPServer {
            get {
                return ResourceManager.GetString("FTPServer", resourceCulture);
            }
        }
        
        public static string Gateway {
            get {
                return ResourceManager.GetString("Gateway", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string GetDNSServerAddressAutomatically {
            get {
                return ResourceManager.GetString("GetDNSServerAddressAutomatically", resourceCulture);
            }
        }
        
        public static string GetIPAddressAutomatically {
            get {
                return ResourceManager.GetString("GetIPAddressAutomatically", resourceCulture);
            }
        }
        
        public static string HDMIEDIDSelection {
            get {
                return ResourceManager.GetString("HDMIEDIDSelection", resourceCulture);
            }
        }
        
        public static string HDMIOutput {
            get {
                return ResourceManager.GetString("HDMIOutput", resourceCulture);
            }
        }
        
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        public static string ImportSettings {
            get {
                return ResourceManager.GetString("ImportSettings", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string InitializeAllSettings {
            get {
                return ResourceManager.GetString("InitializeAllSettings", resourceCulture);
            }
        }
        
        public static string InputSelect1 {
            get {
                return ResourceManager.GetString("InputSelect1", resourceCulture);
            }
        }
        
        public static string InputSelect2 {
            get {
                return ResourceManager.GetString("InputSelect2", resourceCulture);
            }
        }
        
        public static string InputSelectForMode {
            get {
                return ResourceManager.GetString("InputSelectForMode", resourceCulture);
            }
        }
        
        public static string InputSelection1 {
            get {
                return ResourceManager.GetString("InputSelection1", resourceCulture);
            }
        }
        
        public static string InputSelection2 {
            get {
                return ResourceManager.GetString("InputSelection2", resourceCulture);
            }
        }
        
        public static string InputWhenStart {
            get {
                return ResourceManager.GetString("InputWhenStart", resourceCulture);
            }
        }
        
        public static string InterlockingSettingWhenProjectorOff {
            get {
                return ResourceManager.GetString("InterlockingSettingWhenProjectorOff", resourceCulture);
            }
        }
        
        public static string InterlockingSettingWhenProjectorOn {
            get {
                return ResourceManager.GetString("InterlockingSettingWhenProjectorOn", resourceCulture);
            }
        }
        
        public static string InternetConnTestFailure {
            get {
                return ResourceManager.GetString("InternetConnTestFailure", resourceCulture);
            }
        }
        
        public static string InternetNotAvailable {
            get {
                return ResourceManager.GetString("InternetNotAvailable", resourceCulture);
            }
        }
        
        public static string InternetNotAvailableOnPC {
            get {
                return ResourceManager.GetString("InternetNotAvailableOnPC", resourceCulture);
            }
        }
        
        public static string InvalidStreamKey {
            get {
                return ResourceManager.GetString("InvalidStreamKey", resourceCulture);
            }
        }
        
        public static string IPAddress {
            get {
                return ResourceManager.GetString("IPAddress", resourceCulture);
            }
        }
        
        public static string IRLearning {
            get {
                return ResourceManager.GetString("IRLearning", resourceCulture);
            }
        }
        
        public static string IWBApplicationUpdate {
            get {
                return ResourceManager.GetString("IWBApplicationUpdate", resourceCulture);
            }
        }
        
        public static string IWBCommFailure {
            get {
                return ResourceManager.GetString("IWBCommFailure", resourceCulture);
            }
        }
        
        public static string IWBController {
            get {
                return ResourceManager.GetString("IWBController", resourceCulture);
            }
        }
        
        public static string IWBTabName {
            get {
                return ResourceManager.GetString("IWBTabName", resourceCulture);
            }
        }
        
        public static string KeepLastVolume {
            get {
                return ResourceManager.GetString("KeepLastVolume", resourceCulture);
            }
        }
        
        public static string KeepSubboardStandby {
            get {
                return ResourceManager.GetString("KeepSubboardStandby", resourceCulture);
            }
        }
        
        public static string Large {
            get {
                return ResourceManager.GetString("Large", resourceCulture);
            }
        }
        
        public static string LastUsedInput {
            get {
                return ResourceManager.GetString("LastUsedInput", resourceCulture);
            }
        }
        
        public static string LastUsedUSBPort {
            get {
                return ResourceManager.GetString("LastUsedUSBPort", resourceCulture);
            }
        }
        
        public static string Learn {
            get {
                return ResourceManager.GetString("Learn", resourceCulture);
            }
        }
        
        public static string Learning {
            get {
                return ResourceManager.GetString("Learning", resourceCulture);
            }
        }
        
        public static string LecturerCamera {
            get {
                return ResourceManager.GetString("LecturerCamera", resourceCulture);
            }
        }
        
        public static string LecturerDisplayMode {
            get {
                return ResourceManager.GetString("LecturerDisplayMode", resourceCulture);
            }
        }
        
        public static string LinkedAccount {
            get {
                return ResourceManager.GetString("LinkedAccount", resourceCulture);
            }
        }
        
        public static string LivecastAccountManager {
            get {
                return ResourceManager.GetString("LivecastAccountManager", resourceCulture);
            }
        }
        
        public static string LivecastAuthStartInfo {
            get {
                return ResourceManager.GetString("LivecastAuthStartInfo", resourceCulture);
            }
        }
        
        public static string LivecastService {
            get {
                return ResourceManager.GetString("LivecastService", resourceCulture);
            }
        }
        
        public static string LivecastToSUrl {
            get {
                return ResourceManager.GetString("LivecastToSUrl", resourceCulture);
            }
        }
        
        public static string LiveStreamingTerms {
            get {
                return ResourceManager.GetString("LiveStreamingTerms", resourceCulture);
            }
        }
        
        public static string LoadFromFile {
            get {
                return ResourceManager.GetString("LoadFromFile", resourceCulture);
            }
        }
        
        public static string Logo {
            get {
                return ResourceManager.GetString("Logo", resourceCulture);
            }
        }
        
        public static string MACAddress {
            get {
                return ResourceManager.GetString("MACAddress", resourceCulture);
            }
        }
        
        public static string MACAddressChangingWarning {
            get {
                return ResourceManager.GetString("MACAddressChangingWarning", resourceCulture);
            }
        }
        
        public static string MainBoardFirmwareUpdate {
            get {
                return ResourceManager.GetString("MainBoardFirmwareUpdate", resourceCulture);
            }
        }
        
        public static string ManageAccount {
            get {
                return ResourceManager.GetString("ManageAccount", resourceCulture);
            }
        }
        
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        public static string Margin {
            get {
                return ResourceManager.GetString("Margin", resourceCulture);
            }
        }
        
        public static string MaxRecordingDuration {
            get {
                return ResourceManager.GetString("MaxRecordingDuration", resourceCulture);
            }
        }
        
        public static string MaxStreamingDuration {
            get {
                return ResourceManager.GetString("MaxStreamingDuration", resourceCulture);
            }
        }
        
        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        public static string MidRange {
            get {
                return ResourceManager.GetString("MidRange", resourceCulture);
            }
        }
        
        public static string MinDot {
            get {
                return ResourceManager.GetString("MinDot", resourceCulture);
            }
        }
        
        public static string MinuteAfter {
            get {
                return ResourceManager.GetString("MinuteAfter", resourceCulture);
            }
        }
        
        public static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        public static string MoveToUSBMemory {
            get {
                return ResourceManager.GetString("MoveToUSBMemory", resourceCulture);
            }
        }
        
        public static string MustAgreeToLivecastTerms {
            get {
                return ResourceManager.GetString("MustAgreeToLivecastTerms", resourceCulture);
            }
        }
        
        public static string Mute {
            get {
                return ResourceManager.GetString("Mute", resourceCulture);
            }
        }
        
        public static string MuteOff {
            get {
                return ResourceManager.GetString("MuteOff", resourceCulture);
            }
        }
        
        public static string MuteOn {
            get {
                return ResourceManager.GetString("MuteOn", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string Network {
            get {
                return ResourceManager.GetString("Network", resourceCulture);
            }
        }
        
        public static string NetworkAdapterSelection {
            get {
                return ResourceManager.GetString("NetworkAdapterSelection", resourceCulture);
            }
        }
        
        public static string NetworkSetting {
            get {
                return ResourceManager.GetString("NetworkSetting", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoData {
            get {
                return ResourceManager.GetString("NoData", resourceCulture);
            }
        }
        
        public static string NoResponse {
            get {
                return ResourceManager.GetString("NoResponse", resourceCulture);
            }
        }
        
        public static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", resourceCulture);
            }
        }
        
        public static string NotUse {
            get {
                return ResourceManager.GetString("NotUse", resourceCulture);
            }
        }
        
        public static string NoUSBStorage {
            get {
                return ResourceManager.GetString("NoUSBStorage", resourceCulture);
            }
        }
        
        public static string NoValidCredentials {
            get {
                return ResourceManager.GetString("NoValidCredentials", resourceCulture);
            }
        }
        
        public static string NumofSending {
            get {
                return ResourceManager.GetString("NumofSending", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OSDEnabled {
            get {
                return ResourceManager.GetString("OSDEnabled", resourceCulture);
            }
        }
        
        public static string OSDSettings {
            get {
                return ResourceManager.GetString("OSDSettings", resourceCulture);
            }
        }
        
        public static string OSDSettingsTitle {
            get {
                return ResourceManager.GetString("OSDSettingsTitle", resourceCulture);
            }
        }
        
        public static string ParityBit {
            get {
                return ResourceManager.GetString("ParityBit", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        public static string PCPowerControl {
            get {
                return ResourceManager.GetString("PCPowerControl", resourceCulture);
            }
        }
        
        public static string PermissionDeniedByUser {
            get {
                return ResourceManager.GetString("PermissionDeniedByUser", resourceCulture);
            }
        }
        
        public static string PIPPosition {
            get {
                return ResourceManager.GetString("PIPPosition", resourceCulture);
            }
        }
        
        public static string PIPSettings {
            get {
                return ResourceManager.GetString("PIPSettings", resourceCulture);
            }
        }
        
        public static string PIPSettingsTitle {
            get {
                return ResourceManager.GetString("PIPSettingsTitle", resourceCulture);
            }
        }
        
        public static string PIPSize {
            get {
                return ResourceManager.GetString("PIPSize", resourceCulture);
            }
        }
        
        public static string Platform {
            get {
                return ResourceManager.GetString("Platform", resourceCulture);
            }
        }
        
        public static string PleaseReconnectAfterRebootProperly {
            get {
                return ResourceManager.GetString("PleaseReconnectAfterRebootProperly", resourceCulture);
            }
        }
        
        public static string PleaseWaitForCompletion {
            get {
                return ResourceManager.GetString("PleaseWaitForCompletion", resourceCulture);
            }
        }
        
        public static string Port1 {
            get {
                return ResourceManager.GetString("Port1", resourceCulture);
            }
        }
        
        public static string PortCantUse {
            get {
                return ResourceManager.GetString("PortCantUse", resourceCulture);
            }
        }
        
        public static string PortInUse {
            get {
                return ResourceManager.GetString("PortInUse", resourceCulture);
            }
        }
        
        public static string PortNumber {
            get {
                return ResourceManager.GetString("PortNumber", resourceCulture);
            }
        }
        
        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        public static string PowerControl {
            get {
                return ResourceManager.GetString("PowerControl", resourceCulture);
            }
        }
        
        public static string PowerControlWhenStartExit {
            get {
                return ResourceManager.GetString("PowerControlWhenStartExit", resourceCulture);
            }
        }
        
        public static string PowerOff {
            get {
                return ResourceManager.GetString("PowerOff", resourceCulture);
            }
        }
        
        public static string PowerOffButton {
            get {
                return ResourceManager.GetString("PowerOffButton", resourceCulture);
            }
        }
        
        public static string PowerOn {
            get {
                return ResourceManager.GetString("PowerOn", resourceCulture);
            }
        }
        
        public static string PowerOnButton {
            get {
                return ResourceManager.GetString("PowerOnButton", resourceCulture);
            }
        }
        
        public static string PreferredDNSServer {
            get {
                return ResourceManager.GetString("PreferredDNSServer", resourceCulture);
            }
        }
        
        public static string Preset {
            get {
                return ResourceManager.GetString("Preset", resourceCulture);
            }
        }
        
        public static string PrivacyPolicy {
            get {
                return ResourceManager.GetString("PrivacyPolicy", resourceCulture);
            }
        }
        
        public static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        public static string Projector {
            get {
                return ResourceManager.GetString("Projector", resourceCulture);
            }
        }
        
        public static string Protocol {
            get {
                return ResourceManager.GetString("Protocol", resourceCulture);
            }
        }
        
        public static string QualityHigh {
            get {
                return ResourceManager.GetString("QualityHigh", resourceCulture);
            }
        }
        
        public static string QualityLow {
            get {
                return ResourceManager.GetString("QualityLow", resourceCulture);
            }
        }
        
        public static string QualityMedium {
            get {
                return ResourceManager.GetString("QualityMedium", resourceCulture);
            }
        }
        
        public static string QualityVeryHigh {
            get {
                return ResourceManager.GetString("QualityVeryHigh", resourceCulture);
            }
        }
        
        public static string QualityVeryLow {
            get {
                return ResourceManager.GetString("QualityVeryLow", resourceCulture);
            }
        }
        
        public static string Recheck {
            get {
                return ResourceManager.GetString("Recheck", resourceCulture);
            }
        }
        
        public static string RecopyUserCode {
            get {
                return ResourceManager.GetString("RecopyUserCode", resourceCulture);
            }
        }
        
        public static string Recording {
            get {
                return ResourceManager.GetString("Recording", resourceCulture);
            }
        }
        
        public static string RecordingDetailSettings {
            get {
                return ResourceManager.GetString("RecordingDetailSettings", resourceCulture);
            }
        }
        
        public static string RecordingFiles {
            get {
                return ResourceManager.GetString("RecordingFiles", resourceCulture);
            }
        }
        
        public static string RecordingQuality {
            get {
                return ResourceManager.GetString("RecordingQuality", resourceCulture);
            }
        }
        
        public static string RepeatForConfirm {
            get {
                return ResourceManager.GetString("RepeatForConfirm", resourceCulture);
            }
        }
        
        public static string Rescan {
            get {
                return ResourceManager.GetString("Rescan", resourceCulture);
            }
        }
        
        public static string RevokeAuth {
            get {
                return ResourceManager.GetString("RevokeAuth", resourceCulture);
            }
        }
        
        public static string RMSBoard {
            get {
                return ResourceManager.GetString("RMSBoard", resourceCulture);
            }
        }
        
        public static string RMSFirmwareUpdate {
            get {
                return ResourceManager.GetString("RMSFirmwareUpdate", resourceCulture);
            }
        }
        
        public static string RMSMicomFirmwareUpdate {
            get {
                return ResourceManager.GetString("RMSMicomFirmwareUpdate", resourceCulture);
            }
        }
        
        public static string Run {
            get {
                return ResourceManager.GetString("Run", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveToFile {
            get {
                return ResourceManager.GetString("SaveToFile", resourceCulture);
            }
        }
        
        public static string Scan {
            get {
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }
        
        public static string Scanning {
            get {
                return ResourceManager.GetString("Scanning", resourceCulture);
            }
        }
        
        public static string ScreenDown {
            get {
                return ResourceManager.GetString("ScreenDown", resourceCulture);
            }
        }
        
        public static string ScreenDownForSecond {
            get {
                return ResourceManager.GetString("ScreenDownForSecond", resourceCulture);
            }
        }
        
        public static string ScreenElevation {
            get {
                return ResourceManager.GetString("ScreenElevation", resourceCulture);
            }
        }
        
        public static string ScreenOperation {
            get {
                return ResourceManager.GetString("ScreenOperation", resourceCulture);
            }
        }
        
        public static string ScreenStop {
            get {
                return ResourceManager.GetString("ScreenStop", resourceCulture);
            }
        }
        
        public static string ScreenUp {
            get {
                return ResourceManager.GetString("ScreenUp", resourceCulture);
            }
        }
        
        public static string ScreenUpForSecond {
            get {
                return ResourceManager.GetString("ScreenUpForSecond", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchAgain {
            get {
                return ResourceManager.GetString("SearchAgain", resourceCulture);
            }
        }
        
        public static string SearchStreamKey {
            get {
                return ResourceManager.GetString("SearchStreamKey", resourceCulture);
            }
        }
        
        public static string SearchStreamKeyHelp {
            get {
                return ResourceManager.GetString("SearchStreamKeyHelp", resourceCulture);
            }
        }
        
        public static string SecDot {
            get {
                return ResourceManager.GetString("SecDot", resourceCulture);
            }
        }
        
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        public static string SecondAfter {
            get {
                return ResourceManager.GetString("SecondAfter", resourceCulture);
            }
        }
        
        public static string SecondAfterComma {
            get {
                return ResourceManager.GetString("SecondAfterComma", resourceCulture);
            }
        }
        
        public static string SendImage {
            get {
                return ResourceManager.GetString("SendImage", resourceCulture);
            }
        }
        
        public static string SendingInterval {
            get {
                return ResourceManager.GetString("SendingInterval", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string ServiceNotReady {
            get {
                return ResourceManager.GetString("ServiceNotReady", resourceCulture);
            }
        }
        
        public static string SetAsDefaultValue {
            get {
                return ResourceManager.GetString("SetAsDefaultValue", resourceCulture);
            }
        }
        
        public static string SetClock {
            get {
                return ResourceManager.GetString("SetClock", resourceCulture);
            }
        }
        
        public static string SetClockWithPC {
            get {
                return ResourceManager.GetString("SetClockWithPC", resourceCulture);
            }
        }
        
        public static string SetDefaultVolumeWhenStart {
            get {
                return ResourceManager.GetString("SetDefaultVolumeWhenStart", resourceCulture);
            }
        }
        
        public static string SettingsApplied {
            get {
                return ResourceManager.GetString("SettingsApplied", resourceCulture);
            }
        }
        
        public static string Show {
            get {
                return ResourceManager.GetString("Show", resourceCulture);
            }
        }
        
        public static string Small {
            get {
                return ResourceManager.GetString("Small", resourceCulture);
            }
        }
        
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        public static string SslCertVerifyFailed {
            get {
                return ResourceManager.GetString("SslCertVerifyFailed", resourceCulture);
            }
        }
        
        public static string StopBits {
            get {
                return ResourceManager.GetString("StopBits", resourceCulture);
            }
        }
        
        public static string StopCurrentProcessBeforeClose {
            get {
                return ResourceManager.GetString("StopCurrentProcessBeforeClose", resourceCulture);
            }
        }
        
        public static string Streaming {
            get {
                return ResourceManager.GetString("Streaming", resourceCulture);
            }
        }
        
        public static string StreamingQuality {
            get {
                return ResourceManager.GetString("StreamingQuality", resourceCulture);
            }
        }
        
        public static string StreamingRecordingAllowed {
            get {
                return ResourceManager.GetString("StreamingRecordingAllowed", resourceCulture);
            }
        }
        
        public static string StreamKey {
            get {
                return ResourceManager.GetString("StreamKey", resourceCulture);
            }
        }
        
        public static string StreamKeyCopyFailed {
            get {
                return ResourceManager.GetString("StreamKeyCopyFailed", resourceCulture);
            }
        }
        
        public static string StreamKeyNotFound {
            get {
                return ResourceManager.GetString("StreamKeyNotFound", resourceCulture);
            }
        }
        
        public static string StreamKeyNotSpecifiedWarning {
            get {
                return ResourceManager.GetString("StreamKeyNotSpecifiedWarning", resourceCulture);
            }
        }
        
        public static string StreamKeySetupGuide {
            get {
                return ResourceManager.GetString("StreamKeySetupGuide", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string StudentCamera {
            get {
                return ResourceManager.GetString("StudentCamera", resourceCulture);
            }
        }
        
        public static string StudentDeviceCamera {
            get {
                return ResourceManager.GetString("StudentDeviceCamera", resourceCulture);
            }
        }
        
        public static string StudentDeviceScreen {
            get {
                return ResourceManager.GetString("StudentDeviceScreen", resourceCulture);
            }
        }
        
        public static string StudentDisplayMode {
            get {
                return ResourceManager.GetString("StudentDisplayMode", resourceCulture);
            }
        }
        
        public static string SubnetMask {
            get {
                return ResourceManager.GetString("SubnetMask", resourceCulture);
            }
        }
        
        public static string System {
            get {
                return ResourceManager.GetString("System", resourceCulture);
            }
        }
        
        public static string SystemSetting {
            get {
                return ResourceManager.GetString("SystemSetting", resourceCulture);
            }
        }
        
        public static string TermsOfService {
            get {
                return ResourceManager.GetString("TermsOfService", resourceCulture);
            }
        }
        
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        public static string ThereAreNoRecordingFiles {
            get {
                return ResourceManager.GetString("ThereAreNoRecordingFiles", resourceCulture);
            }
        }
        
        public static string TimeIsWayOff {
            get {
                return ResourceManager.GetString("TimeIsWayOff", resourceCulture);
            }
        }
        
        public static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string TouchPadSetting {
            get {
                return ResourceManager.GetString("TouchPadSetting", resourceCulture);
            }
        }
        
        public static string TransferImage {
            get {
                return ResourceManager.GetString("TransferImage", resourceCulture);
            }
        }
        
        public static string Transmission {
            get {
                return ResourceManager.GetString("Transmission", resourceCulture);
            }
        }
        
        public static string Treble {
            get {
                return ResourceManager.GetString("Treble", resourceCulture);
            }
        }
        
        public static string UnableToConnect {
            get {
                return ResourceManager.GetString("UnableToConnect", resourceCulture);
            }
        }
        
        public static string UnspecifiedError {
            get {
                return ResourceManager.GetString("UnspecifiedError", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateAfterWarning {
            get {
                return ResourceManager.GetString("UpdateAfterWarning", resourceCulture);
            }
        }
        
        public static string UpdateAuto {
            get {
                return ResourceManager.GetString("UpdateAuto", resourceCulture);
            }
        }
        
        public static string UpdateComplete {
            get {
                return ResourceManager.GetString("UpdateComplete", resourceCulture);
            }
        }
        
        public static string UpdateFailed {
            get {
                return ResourceManager.GetString("UpdateFailed", resourceCulture);
            }
        }
        
        public static string UpdatingWarning {
            get {
                return ResourceManager.GetString("UpdatingWarning", resourceCulture);
            }
        }
        
        public static string USBMemoryCheck {
            get {
                return ResourceManager.GetString("USBMemoryCheck", resourceCulture);
            }
        }
        
        public static string USBMemoryRemainedCapacity {
            get {
                return ResourceManager.GetString("USBMemoryRemainedCapacity", resourceCulture);
            }
        }
        
        public static string USBPortForHDMI3 {
            get {
                return ResourceManager.GetString("USBPortForHDMI3", resourceCulture);
            }
        }
        
        public static string USBPortForHDMI3VGA {
            get {
                return ResourceManager.GetString("USBPortForHDMI3VGA", resourceCulture);
            }
        }
        
        public static string Use {
            get {
                return ResourceManager.GetString("Use", resourceCulture);
            }
        }
        
        public static string UsePassword {
            get {
                return ResourceManager.GetString("UsePassword", resourceCulture);
            }
        }
        
        public static string UseProjector2 {
            get {
                return ResourceManager.GetString("UseProjector2", resourceCulture);
            }
        }
        
        public static string UserCode {
            get {
                return ResourceManager.GetString("UserCode", resourceCulture);
            }
        }
        
        public static string UserID {
            get {
                return ResourceManager.GetString("UserID", resourceCulture);
            }
        }
        
        public static string UseStartPage {
            get {
                return ResourceManager.GetString("UseStartPage", resourceCulture);
            }
        }
        
        public static string UseThisPCIPAddress {
            get {
                return ResourceManager.GetString("UseThisPCIPAddress", resourceCulture);
            }
        }
        
        public static string UseWOL {
            get {
                return ResourceManager.GetString("UseWOL", resourceCulture);
            }
        }
        
        public static string UsingDNSServerAddressBelow {
            get {
                return ResourceManager.GetString("UsingDNSServerAddressBelow", resourceCulture);
            }
        }
        
        public static string UsingIPAddressBelow {
            get {
                return ResourceManager.GetString("UsingIPAddressBelow", resourceCulture);
            }
        }
        
        public static string VerifyAuth {
            get {
                return ResourceManager.GetString("VerifyAuth", resourceCulture);
            }
        }
        
        public static string VideoQuality {
            get {
                return ResourceManager.GetString("VideoQuality", resourceCulture);
            }
        }
        
        public static string ViewAsASCII {
            get {
                return ResourceManager.GetString("ViewAsASCII", resourceCulture);
            }
        }
        
        public static string VisitAndReadTheTerms {
            get {
                return ResourceManager.GetString("VisitAndReadTheTerms", resourceCulture);
            }
        }
        
        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        
        public static string WhenExit {
            get {
                return ResourceManager.GetString("WhenExit", resourceCulture);
            }
        }
        
        public static string WhenStart {
            get {
                return ResourceManager.GetString("WhenStart", resourceCulture);
            }
        }
        
        public static string WiFi {
            get {
                return ResourceManager.GetString("WiFi", resourceCulture);
            }
        }
        
        public static string WiFiAPName {
            get {
                return ResourceManager.GetString("WiFiAPName", resourceCulture);
            }
        }
        
        public static string WOLSetting {
            get {
                return ResourceManager.GetString("WOLSetting", resourceCulture);
            }
        }
        
        public static string WritingBoard {
            get {
                return ResourceManager.GetString("WritingBoard", resourceCulture);
            }
        }
        
        public static string WritingDisplayMode {
            get {
                return ResourceManager.GetString("WritingDisplayMode", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
