/// <summary>
/// AssetBundleRx.LoadBundleTextで読むテキストの形式
/// </summary>
public enum BundleType
{
	JSON,
	CSV,
	TXT,
}
