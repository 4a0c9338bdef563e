/*
 * One study record with song, timing, learn type, score and total, record id, speed stored as a
 * string, and a share value.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class StudyRecordInfo
{
	public string songName;

	public string studyTime;

	public string timeLength;

	public int learnType;

	public int score;

	public int totalScore;

	public int recordId;

	public int songId;

	public string speed;

	public int share;
}
