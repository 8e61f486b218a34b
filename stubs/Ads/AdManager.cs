// Stand-in for the game's ad plugin (AdManager over the Google Mobile Ads SDK; neither can be had here):
// no network, it only keeps whether the banner is up.
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}
}

public static class AdManager
{
	// Whether a banner is on screen.
	public static bool BannerShown { get; private set; }

	public static bool IsBannerAdAvailable (GoogleMobileAds.Api.AdPosition position)
	{
		return true;
	}

	public static bool ShouldShowPMBannerAds ()
	{
		return true;
	}

	public static void ShowPMBannerAd (GoogleMobileAds.Api.AdPosition position)
	{
		BannerShown = true;
	}

	public static void DestroyBannerAd ()
	{
		BannerShown = false;
	}
}
