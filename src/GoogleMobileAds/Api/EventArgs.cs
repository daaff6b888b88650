/*
 * Event payloads for ad callbacks: a load-failure message, or a custom native template ad.
 */
using System;
namespace GoogleMobileAds.Api
{
    
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
