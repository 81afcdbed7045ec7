using Xunit;

// The parts keep static state (the log, the WebSocket factory, the platform stand-in).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
