using Xunit;

// One engine and one stand-in phone serve the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
