/*
 * Holds a single content string as an auto-property.
 */
using System.Runtime.CompilerServices;

public class VersionNewContent
{
	public string content
	{
		get;
		set;
	}
}
