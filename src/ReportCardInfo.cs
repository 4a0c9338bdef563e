/*
 * Report card values, all held as strings: join and first-song details, rank and percent pairs for
 * country, advance and PK, activity counts, study time, points and a share url.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[SerializeField]
public class ReportCardInfo
{
	public string joinTime;

	public string firstSong;

	public string dayNum;

	public string countryRank;

	public string countryPercent;

	public string advanceRank;

	public string advancePercent;

	public string pkRank;

	public string pkPercent;

	public string advanceCount;

	public string practiceCount;

	public string studyTime;

	public string studySongCount;

	public string fullMarkSong;

	public string pkCount;

	public string invateCount;

	public string integral;

	public string shareUrl;
}
