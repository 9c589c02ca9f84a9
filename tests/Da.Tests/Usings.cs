global using Xunit;

// The program builds its timelines in shared buffers (TimelineEntries) on its one UI thread:
// the tests run one at a time as it does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
