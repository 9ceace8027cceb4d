using Xunit;

// The stand-ins' data folder (SAGE300_STUB_DATA) and N49Session are process-wide: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
