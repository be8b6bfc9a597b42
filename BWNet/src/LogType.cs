namespace BWNet
{
    /// <summary>
    /// Simple enum for logging purposes
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// The members have no explicit values, so they are numbered 0 to 3 in the order they are
        /// declared.
        /// </summary>
        log_debug,
        log_error,
        log_warning,
        log_information
    }
}
