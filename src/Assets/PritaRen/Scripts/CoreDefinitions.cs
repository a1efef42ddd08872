/// <summary>
/// Small enums for joystick mode, allowed input axes and reasons for leaving a game.
/// </summary>
public enum JoystickType { Fixed, Floating, Dynamic }
public enum AxisOptions { Both, Horizontal, Vertical }
public enum CauseLeaveGame { None, ShowAds }
