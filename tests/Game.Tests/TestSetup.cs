using Xunit;

// The engine stand-in keeps one scene, clock and prefs store per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
