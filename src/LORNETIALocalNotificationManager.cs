using MisaFen;

public class LORNETIALocalNotificationManager<T> : LORNETIASingleton<T> where T : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Clears anything left over from a previous session at startup.
    /// </summary>
    protected virtual void Start()
    {
        CancelLocalNotifications();
    }

    /**
     * Schedule the local notifications upon application paused event. 
     * Cancel the local notifications when application is back.
     * This is best solution for local notifications.
     */
    protected virtual void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            ScheduleLocalNotifications();
        }
        else
        {
            CancelLocalNotifications();
        }
    }

    /**
     * Subclasses should overwrite this method to provide different local notification strategy.
     * Note this method should be call for every session to se if there are any local notifications message
     * to be queued.
     */
    public virtual void ScheduleLocalNotifications()
    {
        // The base version only clears; subclasses add their own scheduling after it.
        CancelLocalNotifications();
    }

    /**
    * Subclasses should overwrite this method to provide different local notification cleaning strategy.
    * Note this method should be called at OnApplicationPause with paused = false.
    */
    public virtual void CancelLocalNotifications()
    {
        // Only Android notifications are cancelled here.
        Prime31.EtceteraAndroid.cancelAllNotifications();
    }

    /**
     * Schedules a local notification showing the message secondsFromNow seconds from now.
     * Note: the caller is responsible to pass the valid secondsFromNow(seconds), message(string) and buttonText(string). 
     */
    public virtual void ScheduleLocalNotification(int secondsFromNow, string message, string buttonText = null)
    {
        // buttonText is ignored by this implementation.
        Prime31.EtceteraAndroid.scheduleNotification(secondsFromNow, message, null, null, null, -1);
    }
}
