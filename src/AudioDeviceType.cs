/*
 * Defines named integer codes for kinds of audio device, numbered consecutively from zero.
 */
namespace AlriNo
{
    public enum AudioDeviceType
    {
        AudioDevice_Speakers = 0,
        AudioDevice_Headphones = 1,
        AudioDevice_ExternalSpkrs = 2,
        AudioDevice_TorritixSpkrs = 3,
        AudioDevice_Headset = 4,
        AudioDevice_SurroundSpeakers = 5,
        /// <summary>
        /// Highest code; explicit values keep each member's number even if members are reordered.
        /// </summary>
        AudioDevice_CustomDevice = 6
    }
}
