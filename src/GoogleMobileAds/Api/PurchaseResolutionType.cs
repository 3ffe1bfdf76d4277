/*
 * Purchase outcomes numbered implicitly from zero, so Failure is the default value.
 */
namespace GoogleMobileAds.Api
{
    public enum PurchaseResolutionType
    {
        Failure, Success, Cancelled, InvalidProduct
    }
}
