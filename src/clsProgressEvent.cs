/*
 * Event data for progress handlers: counts, message, error flag, file key, a parameter dictionary
 * and start and end times.
 */
using System;
using System.Collections.Generic;
namespace mm60PlgSv連合会取り込み
{
    public class clsProgressEvent : EventArgs
    {
         public int TotalCount;
         public int Count;
         public bool IsException = false;
         public string Message = "";
         public string FileKey = "";

         public Dictionary<string, object> paramDic;
         public DateTime StartTime;
         public DateTime EndTime;

         /// <summary>
         /// Overwrites EndTime with the current time; for example, 3.456 seconds gives "3.46".
         /// </summary>
         public string TotalSeconds()
         {
             EndTime = DateTime.Now;
             return (EndTime - StartTime).TotalSeconds.ToString("f2");
         }
    }
}
