/*
 * Runs a worker of type T as a Windows service: starting creates a fresh T and calls its Start,
 * stopping calls its Stop, and system shutdown goes through the same stop path. The _running flag
 * turns a repeated start or stop into a no-op. StartService and StopService let a foreground host
 * drive the same lifecycle. Stopping goes either directly to OnStop or through a service
 * controller for the static MainServiceName, which must be set before a non-debugging stop.
 */
using System.ServiceProcess;
using VideoOS.Mobile.Portable.Interfaces;
using VideoOS.Mobile.Windows.Log;

namespace VideoOS.Mobile.Server.Utilities
{
    public class MainService<T>  : ServiceBase where T : class, IControl, new()
    {
        /// <summary>
        /// Static per closed generic type, so it is shared by all MainService&lt;T&gt; instances
        /// with the same T.
        /// </summary>
        public static string MainServiceName { get; set; }

        private bool _running;
        private bool _starting;
        private bool ShuttingDown ;

        private T _worker;

        public bool Running
        {
            get { return _running; }
            set { _running = value; }
        }

        public bool Starting
        {
            get { return _starting; }
            set { _starting = value; }
        }

        public void StartService()
        {
            try
            {
                // Calls OnStart directly with null arguments. If the worker's Start throws, the
                // error is logged rather than rethrown, and _starting stays true while _running
                // stays false.
                OnStart(null);
            }
            catch (System.Exception ex)
            {
                Log.Error("MainService.StartService", ex.Message);
            }
        }
        public void StopService(bool debugging)
        {
            try
            {
                // When not debugging, the stop request goes through the service controller, and
                // only if the service reports CanStop. When debugging, OnStop is called directly.
                if (!debugging)
                {
                    using (ServiceController serviceController = new ServiceController(MainServiceName))
                    {
                        if (serviceController.CanStop)
                        {
                            serviceController.Stop();
                        }
                    }
                }
                else
                {
                    OnStop();
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("MainService.StopService", ex.Message);
            }
        }

        protected override void OnStart(string[] args)
        {
            // _running is set only after the worker's Start returns, so a second start while
            // running does nothing.
            if (_running)
            {
                return;
            }
            Log.Info("Server", "Service is starting");

            _starting = true;

            // Each start constructs a new worker, replacing any earlier instance.
            _worker = new T();
            _worker.Start();

            _starting = false;

            Log.Info("Server", "Service is started");
            _running = true;
        }

        protected override void OnStop()
        {
            // If the worker's Stop throws, the error is logged and _running stays true, so a later
            // stop tries again.
            if (!_running)
            {
                return;
            }
            ShuttingDown = true;

            try
            {
                if (_worker != null)
                {
                    _worker.Stop();
                }
                Log.Info("Server", "Service is stopping");

                _running = false;
            }
            catch (System.Exception ex)
            {
                Log.Error("ServiceStop", ex.Message);
            }

        }

        protected override void OnShutdown()
        {
            // Shutdown reuses the stop path before calling the base handler.
            OnStop();
            base.OnShutdown();
        }
    }
}
