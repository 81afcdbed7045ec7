using System;


namespace BannerDisplay.Client
{

    /// <summary>
    /// Holds one process-wide show/hide flag, shown by default, and raises DisplayChanged with a
    /// null sender on every assignment, even when the value is unchanged.
    /// </summary>
    public static class CDisplay
    {
        private static bool display = true;

        public static event EventHandler DisplayChanged;

        private static void OnDisplayChanged(EventArgs e)
        {
            if (DisplayChanged != null)
            {
                DisplayChanged(null, e);
            }
        }

        public static bool Display
        {
            get { return display; }
            set
            {
                display = value;
                OnDisplayChanged(EventArgs.Empty);
            }
        }
    }
}
