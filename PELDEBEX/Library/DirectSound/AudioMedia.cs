/*
 * Answers whether capture and playback devices can be used by comparing a requested name with the
 * mixer device names that AudioCapture and AudioPlayback list. Both device checks follow one rule:
 * an exact name match succeeds, and otherwise the answer depends on whether the system reports a
 * default device. CheckMediaAvailability runs both checks and combines the two results into one
 * MediaAvailability value.
 */
using System;
using System.Security.Permissions;

namespace PELDEBEX.Library.DirectSound
{
    /// <summary>
    /// 设备辅助工具
    /// </summary>
    public class AudioMedia
    {
        /// <summary>
        /// 媒体可用性
        /// </summary>
        public enum MediaAvailability
        {
            /// <summary>
            /// 可用
            /// </summary>
            Available,
            /// <summary>
            /// 设备不可用
            /// </summary>
            NoDevices,
            /// <summary>
            /// 播放设备不可用
            /// </summary>
            NoPlaybackDevice,
            /// <summary>
            /// 录制设备不可用
            /// </summary>
            NoCaptureDevice,            
        }
        /// <summary>
        /// 检查指定的录音设备是否存在
        /// </summary>
        /// <param name="recordingDevice">录制设备的名称</param>
        /// <returns></returns>
        public static bool IsCaptureDeviceAvailable(string recordingDevice)
        {
            // The list holds the name of each recording mixer device; an empty list means there is
            // no capture hardware, and the method returns false without asking for a default.
            System.Collections.Generic.IList<string> captureDevices = AudioCapture.GetCaptureDevices();
            if (captureDevices != null && captureDevices.Count > 0)
            {
                foreach (string cap in captureDevices)
                {
                    // Matching is exact and case-sensitive, so a name that is only a prefix of a
                    // device name does not match here.
                    if (cap.Equals(recordingDevice))
                        return true;//表示存在
                }
                // With no exact match, a known default recording device still counts as available,
                // so an unknown or empty name yields true whenever the system has a default.
                string defaultCaptureDevice = AudioCapture.GetDefaultCaptureDevice();
                return !string.IsNullOrEmpty(defaultCaptureDevice);
            }
            else
            {
                return false;//表示不存在
            }
        }
        /// <summary>
        ///检查指定的回放设备是否存在
        /// </summary>
        /// <param name="playbackDevice">播放设备的名称</param>
        /// <returns></returns>
        public static bool IsPlaybackDeviceAvailable(string playbackDevice)
        {
            String[] playbackDevices=AudioPlayback.getPlaybackDevices();
            if (playbackDevices != null && playbackDevices.Length > 0)
            {
                foreach (string pla in playbackDevices)
                {
                    if (pla.Equals(playbackDevice)) 
                        return true;//表示存在
                }
                // Same fallback as for capture: with no exact name match, the result depends only
                // on whether a default playback mixer is found.
                string defaultPlaybackDevice=AudioPlayback.getDefaultPlaybackDevice();
                return !string.IsNullOrEmpty(defaultPlaybackDevice);
            }
            else
            {
                return false;//表示不存在
            }
        }
        /// <summary>
        /// 检查播放和录制设备是否可用
        /// </summary>
        /// <returns>媒体的可用性</returns>
        public static MediaAvailability CheckMediaAvailability(string playbackDevice, string recordingDevice)
        {
            if (string.IsNullOrEmpty(recordingDevice))
                recordingDevice = string.Empty;
            if (string.IsNullOrEmpty(playbackDevice))
                playbackDevice = string.Empty;
            bool isCapDevAvailable = IsCaptureDeviceAvailable(recordingDevice);
            bool isPlaDevAvailable = IsPlaybackDeviceAvailable(playbackDevice);
            // Both-missing is tested first, so NoCaptureDevice and NoPlaybackDevice each mean the
            // other device was found.
            if (!isCapDevAvailable && !isPlaDevAvailable)
                return MediaAvailability.NoDevices;
            else if (!isCapDevAvailable)
                return MediaAvailability.NoCaptureDevice;
            else if (!isPlaDevAvailable)
                return MediaAvailability.NoPlaybackDevice;
            else return MediaAvailability.Available;
        }       

    }
}
