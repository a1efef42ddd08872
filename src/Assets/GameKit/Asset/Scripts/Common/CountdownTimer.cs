using System;
using UnityEngine;

[Serializable]
public class CountdownTimer
{
    private float totalTimeInSeconds;
    private float startRealtime;
    private DateTime startDateTime;

    private bool isPaused;
    private float pausedAtRealtime;

    /// <summary>
    /// Bắt đầu đếm ngược.
    /// </summary>
    public void Start(float timeInMinutes)
    {
        totalTimeInSeconds = timeInMinutes * 60;
        startRealtime = Time.realtimeSinceStartup;
        startDateTime = DateTime.Now;
        isPaused = false;
    }

    /// <summary>
    /// Dừng tạm thời đếm ngược.
    /// </summary>
    public void Pause()
    {
        if (!isPaused)
        {
            pausedAtRealtime = Time.realtimeSinceStartup;
            isPaused = true;
        }
    }

    /// <summary>
    /// Tiếp tục đếm ngược sau khi Pause.
    /// </summary>
    public void Resume()
    {
        if (isPaused)
        {
            float pausedDuration = Time.realtimeSinceStartup - pausedAtRealtime;
            startRealtime += pausedDuration;
            startDateTime = startDateTime.AddSeconds(pausedDuration);
            isPaused = false;
        }
    }

    public void AddTime(float seconds)
    {
        totalTimeInSeconds += seconds;
    }

    /// <summary>
    /// Lấy thời gian còn lại.
    /// </summary>
    public TimeSpan GetTimeLeft()
    {
        if (isPaused)
        {
            float elapsedBeforePause = pausedAtRealtime - startRealtime;
            return TimeSpan.FromSeconds(Mathf.Max(0, totalTimeInSeconds - elapsedBeforePause));
        }
        else
        {
            float elapsed = Time.realtimeSinceStartup - startRealtime;
            return TimeSpan.FromSeconds(Mathf.Max(0, totalTimeInSeconds - elapsed));
        }
    }

    /// <summary>
    /// Kiểm tra hết giờ chưa.
    /// </summary>
    public bool IsTimeUp()
    {
        return GetTimeLeft().TotalSeconds <= 0;
    }

    /// <summary>
    /// Lưu trạng thái timer (vào PlayerPrefs).
    /// </summary>
    public void Save(string key)
    {
        PlayerPrefs.SetString(key + "_start", startDateTime.ToBinary().ToString());
        PlayerPrefs.SetFloat(key + "_duration", totalTimeInSeconds);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Nạp trạng thái timer (từ PlayerPrefs).
    /// </summary>
    public void Load(string key)
    {
        if (PlayerPrefs.HasKey(key + "_start"))
        {
            startDateTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key + "_start")));
            totalTimeInSeconds = PlayerPrefs.GetFloat(key + "_duration");
            ResumeFromPause();
        }
    }

    /// <summary>
    /// Tính toán lại startRealtime dựa trên thời gian thực tế đã trôi qua.
    /// </summary>
    public void ResumeFromPause()
    {
        TimeSpan elapsedSinceStart = DateTime.Now - startDateTime;
        float elapsedRealtime = (float)elapsedSinceStart.TotalSeconds;
        startRealtime = Time.realtimeSinceStartup - elapsedRealtime;
        isPaused = false;
    }

    /// <summary>
    /// Nếu muốn check trạng thái Pause.
    /// </summary>
    public bool IsPaused()
    {
        return isPaused;
    }
}
