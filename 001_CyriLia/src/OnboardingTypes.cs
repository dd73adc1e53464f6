namespace CyriLia
{
    /// <summary>
    /// The presenter's finish, as the device's extended model id gives it.
    /// </summary>
    public enum DeviceColor
    {
        AppleSilver,
        Gold,
        Slate
    }

    public enum ReceiverColor
    {
        Black
    }

    /// <summary>
    /// The presenter's three buttons as the tour knows them.
    /// </summary>
    public enum BosphorusButton
    {
        Next,
        Back,
        Cursor
    }

    /// <summary>
    /// The tour's ping to the manager and the manager's answer that it is ready.
    /// </summary>
    public enum PingType
    {
        PING_TOUR_REQUEST = 1,
        PING_TOUR_READY = 2
    }

    internal delegate void OnboardingStateChangedHandler(OnboardingState oldState, OnboardingState newState);

    internal delegate void OnboardingErrorHandler(OnboardingState state, OnboardingError error);
}
