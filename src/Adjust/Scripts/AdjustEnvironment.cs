/*
 * Serializable choice between the Sandbox and Production environments, numbered 0 and 1.
 */
namespace com.adjust.sdk {
    using System;

    [Serializable]
    public enum AdjustEnvironment { Sandbox, Production };
}
