namespace PrivoTra.Web {
    /// <summary>
    /// Defines pictures which are displayed in buttons.
    /// </summary>
    public enum ButtonInfoImage {
        /// <summary>
        /// A next picture of a next button.
        /// </summary>
        Next,
        /// <summary>
        /// A previous picture of a previous button.
        /// </summary>
        Previous,
    }
}
