/*
 * Access to a custom native template ad: its template id, its asset names, the text and image
 * bytes looked up by key, a click on a named asset, and impression recording.
 */
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    internal interface ICustomNativeTemplateClient
    {
        string GetTemplateId();
        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();
        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
