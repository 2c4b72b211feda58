/// <summary>
/// Serializable data holder carrying a single integer status field.
/// </summary>
[System.Serializable]
public class APIJsonDataClass
{
	public int status;
}
