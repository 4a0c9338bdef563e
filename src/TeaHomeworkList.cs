/*
 * Homework summary with completed and total student counts and a state.
 */
using System.Runtime.CompilerServices;

public class TeaHomeworkList
{
	public int homeworkId;

	public string teacherName;

	public string completeTime;

	public int completedStudent;

	public int totalStudent;

	public int state;
}
