/// <summary>
/// NetworkManager.Postの最後の引数(drop)に渡す値
/// </summary>
public static class WebAPIType
{
	public const int Common = 0;
}
