/// <summary>
/// Plain classification entry holding an id and its name.
/// </summary>
public class ShareClassifyInfo
{
	public int classifyId;

	public string classifyName;
}
