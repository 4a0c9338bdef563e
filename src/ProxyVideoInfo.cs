/*
 * Holds one page of video entries with paging counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProxyVideoInfo
{
    public int currentPage;
    public int sumPage;
    public List<VideoInfo> videoInfo = new List<VideoInfo>();

    public void Init()
    {
        // Sets both counters to -1 for no page loaded and empties the list in place.
        currentPage = -1;
        sumPage = -1;
        videoInfo.Clear();
    }
}
