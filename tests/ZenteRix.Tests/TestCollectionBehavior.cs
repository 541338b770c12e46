using Xunit;

// The tests run one class at a time: many wait on sockets, recorders and work queues within fixed timeouts, and run side
// by side the blocking ones starve the thread pool that the others' answers need.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
