// Stand-in for Lofelt's Nice Vibrations: the presets played are kept in HapticPatterns.PlayedPresets, for tests.
using System.Collections.Generic;
using UnityEngine;

namespace Lofelt.NiceVibrations
{
    public static class HapticPatterns
    {
        public enum PresetType { Warning, LightImpact, MediumImpact, HeavyImpact, None }

        public static readonly List<PresetType> PlayedPresets = new List<PresetType>();

        static HapticPatterns() { LibraryFrames.OnReset(PlayedPresets.Clear); }

        public static void PlayPreset(PresetType presetType)
        {
            if (presetType != PresetType.None) PlayedPresets.Add(presetType);
        }
    }
}
