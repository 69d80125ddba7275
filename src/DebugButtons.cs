// The developer HUD's remove-ads button: asks the store like the real button does (it stays unpaid).
using Common.Ads.Unlock;

public class DebugButtons
{
    public void OnRemoveAdsDebug()
    {
        AdUnlockHandler.get.TryToUnlockAds();
    }
}
