/*
 * Numbered URL strategy choices; Default is zero, so an unset value means Default.
 */
namespace com.adjust.sdk {
    using System;

    [Serializable]
    public enum AdjustUrlStrategy {
        Default = 0,
        DataResidencyEU = 1,
        DataResidencyTK = 2,
        DataResidencyUS = 3,
        India = 4,
        China = 5,
    };
}
