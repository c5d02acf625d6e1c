// The game's singletons, the engine's scene and PlayerPrefs are static: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
