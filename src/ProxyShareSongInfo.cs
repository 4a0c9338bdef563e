/*
 * One page of shared songs, with the current page number and the page count.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ProxyShareSongInfo
{
	public int SumPage;

	public int page = 1;

	public List<ShareSongInfo> songInfoList = new List<ShareSongInfo>();

	/// <summary>
	/// Goes back to page 1 with zero pages and an empty list.
	/// </summary>
	public void Init()
	{
		this.page = 1;
		this.SumPage = 0;
		this.songInfoList.Clear();
	}
}
