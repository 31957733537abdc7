using Xunit;

// The parts keep their state in singletons (IODataBuffer.Instance, IPRSpaceManager.Instance, ...),
// so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
