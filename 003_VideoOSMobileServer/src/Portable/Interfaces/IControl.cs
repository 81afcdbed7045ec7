namespace VideoOS.Mobile.Portable.Interfaces
{
    /// <summary>
    /// A worker that a service starts and stops.
    /// </summary>
    public interface IControl
    {
        void Start();

        void Stop();
    }
}
