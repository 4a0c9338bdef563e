/*
 * Student row with identity fields, a state and total points.
 */
using System.Runtime.CompilerServices;

public class TeaStudentInfo
{
	public string account;

	public string token;

	public string name;

	public string headNumber;

	public int state;

	public int totalIntegral;

	/// <summary>
	/// Returns a new object that copies every field except totalIntegral, which stays 0.
	/// </summary>
	public TeaStudentInfo CopySelf()
	{
		return new TeaStudentInfo
		{
			account = this.account,
			headNumber = this.headNumber,
			name = this.name,
			state = this.state,
			token = this.token
		};
	}
}
