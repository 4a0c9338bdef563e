/*
 * Paged list of server songs with the current page and the page count.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ProxySongInfo
{
	public int page;

	public int SumPage;

	public List<SongInfoServer> songInfoList = new List<SongInfoServer>();

	/// <summary>
	/// Returns to page 1 with zero pages and an empty list; page starts at 0 until Init runs.
	/// </summary>
	public void Init()
	{
		this.page = 1;
		this.SumPage = 0;
		this.songInfoList.Clear();
	}
}
