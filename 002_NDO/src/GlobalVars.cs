namespace NDO
{
    /// <summary>
    /// Flags shared by the whole panel.
    /// </summary>
    public static class GlobalVars
    {
        /// <summary>
        /// Set when a ping to Photoshop has timed out; PhotoshopCustomFunctions.App then asks the
        /// unanswering Photoshop to close once and clears it.
        /// </summary>
        public static bool pingPhotoshopTimeout = false;
    }
}
