using Xunit;

// The engine stand-in and the SDK keep static state (objects, prefs, singletons): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
