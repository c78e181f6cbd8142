/*
 * Plain named constants; nothing in the shown code gives any of them behaviour.
 */
namespace AlriNo
{
    public enum AlririoGUIOptionViewTypes
    {
        /// <summary>
        /// The values are distinct powers of two, so they can be combined with bitwise OR; for
        /// example, GORender | GOCapture is 5. The enum has no Flags attribute, and 0 matches no
        /// member.
        /// </summary>
        GORender = 1,
        GONx = 2,
        GOCapture = 4,
    }

    public enum ActivePanel
    {
        ActivePanel_Home = 0,
        ActivePanel_Audio = 1,
        ActivePanel_Voice = 2,
        ActivePanel_Recording = 3,
        ActivePanel_WavesNX = 4,
    }

    public enum AppType
    {
        MainGUI = 0,
        JackGUI = 1,
    }

    public enum AudioDisableStates
    {
        AudioEnableUserInterface = 0,
        AudioEnhancementsAreDisabled = 1,
        AudioPlaybackDeviceDisabled = 2,
        AudioPlaybackDeviceWithoutWaves = 3,
    }

    public enum CameraType
    {
        BackCamera = 0,
        FrontCamera = 1,
    }

    public enum CaptureDeviceStateType
    {
        eDefaultDeviceAvailable = 0,
        eDefaultDeviceNotAvailable = 1,
        eDefaultDeviceNotSupported = 2,
    }

    public enum CodecVendor
    {
        Conexant = 0,
        Realtek = 1,
        Idt = 2,
        CirrusLogic = 3,
        Via = 4,
    }

    public enum DefaultDeviceState
    {
        /// <summary>
        /// Numbering starts at 1, so an unset field of this type holds 0, which is neither member.
        /// </summary>
        DeviceIsDefault = 1,
        DeviceIsNotDefault = 2,
    }

    public enum FirstEncounterDialogStates
    {
        eFED_None = 0,
        eFED_EnabledByUser = 1,
        eFED_FullyEnabled = 2,
        eFED_UserPressedNotNow = 3,
        eFED_UserActivatedNx = 4,
    }

    public enum ProductType
    {
        Mainstream = 0,
        Premiume = 1,
        Predator = 2,
    }
}
