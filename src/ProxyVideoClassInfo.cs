/*
 * Holds one page of video class entries with paging counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProxyVideoClassInfo
{
    public int currentPage;
    public int sumPage;
    public List<VideoClassInfo> videoClassInfo = new List<VideoClassInfo>();

    public void Init()
    {
        // -1 in both counters marks that no page has been loaded, and the list is emptied in
        // place.
        currentPage = -1;
        sumPage = -1;
        videoClassInfo.Clear();
    }
}
