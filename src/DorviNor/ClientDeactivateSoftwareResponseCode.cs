namespace DorviNor
{
    /// <summary>
    ///  Enmuerates all valid ClientDeactivateSoftwareRequest responses.
    /// </summary>
    public enum ClientDeactivateSoftwareResponseCode
    {
        /// <summary>
        ///  Indicates a successful ClientDeactivateSoftwareRequest.
        /// </summary>
        Ok,

        /// <summary>
        ///  Indicates that the client version is not currently activated on this system.
        /// </summary>
        NotActivated,

        /// <summary>
        ///  Indicates that the client version could not be deactivated on this system due to a problem outside of the control of a valid client.
        /// </summary>
        CannotDeactivate,
    }
}
