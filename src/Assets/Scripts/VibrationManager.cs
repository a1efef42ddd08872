/*
 * Triggers haptic presets through Lofelt NiceVibrations when the saved vibrate setting is on. Most
 * methods play one preset per call; LightVibrationContinuous rate-limits with a 0.1 s cooldown,
 * and VibrationLong ignores calls for 0.1 s after each pulse using the isVibrateLong flag.
 */
using Lofelt.NiceVibrations;
using DG.Tweening;
using UnityEngine;

public class VibrationManager : Singleton<VibrationManager>
{
    public bool isVibrateLong; // hard fix prevent call many time

    private float lastVibrationTime;

    void OnEnable()
    {
        // Re-enabling clears the flag so VibrationLong cannot stay blocked from an earlier pulse.
        isVibrateLong = false;
    }

    public void LightVibration()
    {
        if (DataSaveManager.configSetting.isVibrate)
        {
            HapticPatterns.PlayPreset(HapticPatterns.PresetType.LightImpact);
        }
    }
    
    /// <summary>
    /// Minimum gap between pulses, e.g. calls every 0.02 s give at most one pulse per 0.1 s.
    /// </summary>
    private float vibrationCooldown = 0.1f; // thời gian delay giữa hai lần rung

    public void LightVibrationContinuous()
    {
        // lastVibrationTime moves only when a pulse plays, so ignored calls do not push the next
        // one back.
        if (DataSaveManager.configSetting.isVibrate && Time.time - lastVibrationTime >= vibrationCooldown)
        {
            HapticPatterns.PlayPreset(HapticPatterns.PresetType.LightImpact);
            lastVibrationTime = Time.time;
        }
    }

    public void MediumVibration()
    {
        if (DataSaveManager.configSetting.isVibrate)
        {
            HapticPatterns.PlayPreset(HapticPatterns.PresetType.MediumImpact);
        }
    }

    public void HeavyVibration()
    {
        if (DataSaveManager.configSetting.isVibrate)
        {
            HapticPatterns.PlayPreset(HapticPatterns.PresetType.HeavyImpact);
        }
    }

    public void WarningVibration()
    {
        if (DataSaveManager.configSetting.isVibrate)
        {
            HapticPatterns.PlayPreset(HapticPatterns.PresetType.Warning);
        }
    }

    public void VibrationLong()
    {
        // The flag blocks further calls until the delayed callback clears it 0.1 s later.
        if (DataSaveManager.configSetting.isVibrate && !isVibrateLong)
        {
            isVibrateLong = true;
            HapticPatterns.PlayPreset(HapticPatterns.PresetType.LightImpact);

            DOVirtual.DelayedCall(0.1f, () =>
            {
                isVibrateLong = false;
            });
        }
    }
}
