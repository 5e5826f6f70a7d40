/*
 * Turns a data node's weekly "availability" object into open, close or unknown statuses keyed by
 * date for the coming seven days. It sits on the Vertikal application object, so
 * BaseApplication.GetModule can fetch it.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class AvailablityModule : MonoBehaviour
{
    public enum Status { Open, Close, Unknown }

    public class AvailableInfos
    {
        public Dictionary<string, Status> statusByDate = new Dictionary<string, Status>();
    }

    // "availability" donne le statut par jour de la semaine ("Monday": "open"), étendu aux sept jours à partir d'aujourd'hui.
    public AvailableInfos GetAvailablity(DataNode pNode)
    {
        // A node without "availability" yields null rather than an empty result.
        JSONNode lWeek = pNode.ContentNode["availability"];
        if (lWeek == null)
            return null;

        AvailableInfos lInfos = new AvailableInfos();
        // If today is Friday, the dates Friday through Thursday are looked up by English day name.
        // Missing days are left out of the dictionary, and any value besides "open" or "close"
        // becomes Unknown.
        for (int i = 0; i < 7; i++)
        {
            DateTime lDate = DateTime.Now.Date.AddDays(i);
            string lStatus = lWeek[lDate.DayOfWeek.ToString()];
            if (lStatus != null)
                lInfos.statusByDate[lDate.ToString("yyyy-MM-dd")] = lStatus == "open" ? Status.Open : lStatus == "close" ? Status.Close : Status.Unknown;
        }
        return lInfos;
    }
}
