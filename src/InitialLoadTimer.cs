/*
 * Records load-phase timings and uploads them as a tab-separated text file. Each call to
 * StoreLoadtimeLocal adds a numbered entry, and with _sendInternally it immediately sends every
 * stored entry. When the upload request finishes, the entries and the counter are reset, so the
 * next report starts again at 0. The upload file name is built from the product name, the time,
 * the server subdomain, the versions, the device model and the report type.
 */
using MisaFen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class InitialLoadTimer : LORNETIASingleton<InitialLoadTimer>
{
    public class LoadTimerInfo
    {
        public LoadTimerInfo(int _num, string _phase_completed, float _phase_time, float _total_time)
        {
            num = _num;
            phase_completed = _phase_completed;
            phase_time = _phase_time;
            total_time = _total_time;

            // Progress stays 0 when no downloader UI exists. The scene is captured at the moment
            // the entry is created.
            if (Singleton<WPAssetBundleDownloaderUI>.HasInstance)
            {
                progressBar = Singleton<WPAssetBundleDownloaderUI>.Instance.currentProgress;
            }
            scene = MisaFen.LORNETIASingleton<SceneFlowManager>.Instance.GetCurrentScene().ToString();
        }

        public int num;//id
        public string phase_completed;
        public float phase_time;
        public float total_time;
        public float progressBar;
        public string scene;
    }

    public List<LoadTimerInfo>   loadTimeInfos   = new List<LoadTimerInfo>();

    private int                 startupTotalCount   = 0;

    public void StoreLoadtimeLocal(string _phase_completed, float _phase_time, float _total_time, bool _sendInternally, LoadTimerReportType reportType = LoadTimerReportType.Initial)
    {
        // The entry takes the counter before it is incremented, so the first entry is numbered 0.
        LoadTimerInfo info = new LoadTimerInfo(startupTotalCount, _phase_completed, _phase_time, _total_time);
        loadTimeInfos.Add(info);

        if (_sendInternally == true)
        {
            //send the log ASAP after process is completed
            SendLogToS3(reportType);
        }
        startupTotalCount++;
    }


    public void ResetDict()
    {
        loadTimeInfos.Clear();
        startupTotalCount = 0;
    }

    public void SendLogToS3(LoadTimerReportType reportType = LoadTimerReportType.Initial)
    {
        // One header row, then one tab-separated row per entry in the order the entries were
        // stored.
        string outputS3 = "LineNo\tPhaseCompleted\tScene\tPhaseTime\tTotalTime\tProgressBar\n";

        foreach (var dataInfos in loadTimeInfos)
        {
            outputS3 += dataInfos.num + "\t" + dataInfos.phase_completed + "\t" + dataInfos.scene + "\t" + dataInfos.phase_time + "\t" + dataInfos.total_time + "\t" + dataInfos.progressBar + "\n";
        }

        StartCoroutine(SendLogToS3Co(outputS3, reportType));
    }

    public IEnumerator SendLogToS3Co(string _log, LoadTimerReportType reportType = LoadTimerReportType.Initial)
    {
        string fileName = GetFileName(reportType);


        byte[] logByte = System.Text.Encoding.UTF8.GetBytes(_log);
        // Create a WWWForm object containing file data
        WWWForm form = new WWWForm();
        form.AddField("action", "level upload");
        form.AddField("uploaded_file", _log);
        form.AddBinaryData("uploaded_file", logByte, fileName, "text/xml");

        UnityWebRequest www = UnityWebRequest.Post("http://203.0.113.5:9980/upload.php", form);
        yield return www.SendWebRequest();

        // This runs after the request completes, whatever its result. Any entries stored while the
        // upload was in flight are cleared as well.
        ResetDict();
    }

    private string GetDeviceType()
    {
        string t_deviceType = "Editor";
        t_deviceType = SystemInfo.deviceModel;

        return t_deviceType;
    }

    private string GetFileName(LoadTimerReportType reportType)
    {
        string deviceType = GetDeviceType();
        string clientVersionString = SessionManager.GetClientVersionString();
        string codeVersionString = string.Empty;
        string assetVersionString = string.Empty;
        LORNETIAAssetBundleManager.Instance.GetClientReleaseVersion(out codeVersionString, out assetVersionString);
        string projectName = Application.productName;
        int subdomain1 = SQSettings.SERVER_URL.IndexOf("http://") + "http://".Length;
        int subdomain2 = SQSettings.SERVER_URL.IndexOf(".");
        string tester = SQSettings.SERVER_URL.Substring(subdomain1, subdomain2 - subdomain1);

        System.DateTime currTime = System.DateTime.Now;
        // Year, month and day are not padded, but hour and minute are padded to two digits. At
        // 9:05 the time part is "(0905)".
        string dateStr =
            currTime.Year.ToString() + "_" +
            currTime.Month.ToString() + "_" +
            currTime.Day.ToString() + "(" +
            currTime.Hour.ToString("D2") +
            currTime.Minute.ToString("D2") + ")";

        string fileName = projectName + "_" + dateStr + "_"
            + tester + "_" //tester name
            + assetVersionString + "_"
            + codeVersionString + "_"
            + deviceType;

        // Report types other than these three get no suffix, so the file name has no extension.
        if (reportType == LoadTimerReportType.Initial)
        {
            fileName += "_loadTime.txt";
        }
        else if (reportType == LoadTimerReportType.BattleLoad)
        {
            fileName += "_batteLoadTime.txt";
        }
        else if (reportType == LoadTimerReportType.FPS)
        {
            fileName += "_FPS.txt";
        }

        return fileName;
    }
}
