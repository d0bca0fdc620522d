// Stand-in for libraries that the game only names in `using` (PoolManager: PathologicalGames; Mad Level Manager: Mad.Utility, MadLevelManager): the namespaces exist, nothing more.
namespace PathologicalGames { public static class Namespace { } }
namespace Mad.Utility { public static class Namespace { } }
namespace MadLevelManager { public static class Namespace { } }
