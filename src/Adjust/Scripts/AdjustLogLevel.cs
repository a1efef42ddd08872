/*
 * Severity levels numbered 1 to 7; the default value zero matches no member.
 */
namespace com.adjust.sdk {
    using System;

    [Serializable]
    public enum AdjustLogLevel {
        Verbose = 1,
        Debug = 2,
        Info = 3,
        Warn = 4,
        Error = 5,
        Assert = 6,
        Suppress = 7
    };
}
