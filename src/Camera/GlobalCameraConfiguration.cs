/*
 * Plain settings object that Manager wraps and serializes to settings/camera.json. It carries
 * stream resolutions, frame rate, the multicast block, RTSP options and credentials, a version
 * text and three images. The three enums are written by name through StringEnumConverter.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TALDEZA.TaldeTro;

namespace TALDEZA.TaldeTro.Camera
{
    public class GlobalCameraConfiguration
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public Resolution PrimaryResolution { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public Resolution SecondaryResolution { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public FrameRate CameraFrameRate { get; set; }

        public string MulticastAddressBlock { get; set; }

        public bool IsSecureRTSP { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string Version { get; set; }

        public bool IsAutoMulticast { get; set; }

        public CameraImage PrivacyImage { get; set; }
        public CameraImage OfflineImage { get; set; }
        public CameraImage ExitingPrivacyImage { get; set; }

        /// <summary>
        /// These defaults apply when no file loads, and Json.NET keeps them for any property
        /// missing from a loaded file; for example, a file without IsSecureRTSP loads as true.
        /// </summary>
        public GlobalCameraConfiguration()
        {
            PrimaryResolution = Resolution.Resolution1280x720;
            SecondaryResolution = Resolution.Resolution640x360;
            CameraFrameRate = FrameRate.Rate60Hz;
            MulticastAddressBlock = "";
            IsSecureRTSP = true;
            UserName = "";
            Password = "";
            Version = "";
            PrivacyImage = new CameraImage();
            ExitingPrivacyImage = new CameraImage();
            OfflineImage = new CameraImage();
            IsAutoMulticast = true;
        }
    }
}
