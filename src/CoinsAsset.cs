/// <summary>
/// Holds the no-ads product identifier, the same string IABHandler registers.
/// </summary>
public class CoinsAsset {
	public const string NO_ADS_LIFETIME_PRODUCT_ID = "pro_pack1";
}
