using Xunit;

// The test classes share one user.config (under Mono the settings and the device database are
// the same file), the comm lock and the database singletons, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
