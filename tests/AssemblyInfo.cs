using Xunit;

// The Photoshop stand-in is one process-wide application, as Photoshop is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
