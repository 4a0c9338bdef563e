/*
 * Plain message item holding an information text and a type string.
 */
using System.Runtime.CompilerServices;

public class MessageItemInfo
{
	public string information;

	public string type;
}
