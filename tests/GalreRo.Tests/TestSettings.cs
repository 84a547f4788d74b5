using Xunit;

// The Revit stand-in has one session per process (ExternalEvent raises with it), and the add-in
// keeps its handlers in static members, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
