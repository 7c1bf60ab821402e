namespace jalnenia
{
    /// <summary>
    /// Where the Twitch sign-in stands; the device-code polling goes on until NotConnected or
    /// Connected.
    /// </summary>
    public enum TwitchIntegrationStatus
    {
        NotConnected,
        Connected,
        RequestedUserCode,
        AuthorizationPending,
        InvalidDeviceCode
    }
}
