// Stand-in for the AdMob plug-in (GoogleMobileAds.Api): no network; a load completes on the next
// frame, and showing an ad prints a line.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class BannerView
    {
        private bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        /// <summary>
        /// The banner shows on the next frame and raises OnAdLoaded once, unless destroyed first.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Engine.nextFrame.Add(() =>
            {
                if (destroyed)
                    return;
                Engine.Out.WriteLine("[ads] banner shown");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            destroyed = true;
            Engine.Out.WriteLine("[ads] banner destroyed");
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Engine.nextFrame.Add(() => loaded = true);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            loaded = false;
            Engine.Out.WriteLine("[ads] interstitial shown");
        }
    }
}
