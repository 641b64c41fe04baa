// Empty stand-ins for SDK namespaces that src/ only imports with `using` (no types from them are used).
namespace PathologicalGames { }
namespace SA.Common.Models { }
